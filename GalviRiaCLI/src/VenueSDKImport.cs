/*
 * Declares the managed side of a native library: Cdecl entry points in VenueSDKImport, blittable
 * structs that mirror native records, and unmanaged delegate types the library calls back through.
 * Text crosses the boundary as a raw pointer plus a byte length, in struct fields and in ref
 * IntPtr/ref int pairs. initialize is the exception and takes managed strings directly. The
 * numbered comments give the setup order: initialize first, then device enumeration, then name and
 * resolution queries, then selecting a device and resolution. Event handlers are installed through
 * the Register functions, each taking one of the delegate types declared at the end of the class.
 */
using System;
using System.Runtime.InteropServices;

namespace GalviRiaCLI
{
    /// <summary>
    /// Two 4-byte ints in declared order, 8 bytes in total. A struct without a StructLayout
    /// attribute gets sequential layout, so the field order here is the layout order.
    /// </summary>
    public struct SizeAPI
    {
        public int width;
        public int height;
    }

    /// <summary>
    /// The members take the default values Window = 0 and Screen = 1. connectScreenShare and
    /// switchScreenSource send these values as their type argument.
    /// </summary>
    enum VenueDesktopCaptureTypeAPI
    {
        Window,
        Screen
    };

    /// <summary>
    /// With natural alignment the Int64 must start at offset 8. So id takes bytes 0-3, four padding
    /// bytes follow, title takes 8-15 and title_len 16-19, and trailing padding brings the size to
    /// 24. Reordering the fields changes these offsets.
    /// </summary>
    struct VenueDesktopCaptureSourceAPI
    {
        public int id;
        public System.Int64 title;     //these members are char*, but c# does not support string as a struct member, so we pass strings though ptrs. 
        public int title_len;
    };

    /// <summary>
    /// Declares its members in the same order as VenueDesktopCaptureTypeAPI, so both give Window =
    /// 0 and Screen = 1 and a numeric cast maps one onto the other. This enum is public, while the
    /// API enum has no modifier and is internal.
    /// </summary>
    public enum VenueDesktopCaptureTypeCLI
    {
        Window,
        Screen
    };

    /// <summary>
    /// Same shape and 24-byte layout as VenueDesktopCaptureSourceAPI: an int, then a pointer to the
    /// name's bytes at offset 8, then name_len with their byte count.
    /// </summary>
    struct VenueSceneLayoutTypeAPI
    {
        public int type;
        public System.Int64 name;
        public int name_len;
    };

    /// <summary>
    /// The three pointers come first and their lengths follow in the same order. So sessionId_len
    /// describes sessionId, mediaType_len describes mediaType and nickname_len describes nickname.
    /// Keep both groups in step when adding or removing a string field.
    /// </summary>
    struct VenueUserHubAPI
    {
        public System.Int64 sessionId;
        public System.Int64 mediaType;
        public System.Int64 nickname;

        public int sessionId_len;
        public int mediaType_len;
        public int nickname_len;

        /// <summary>
        /// Flags are declared int rather than bool, so each is a plain 4-byte field and the struct
        /// stays blittable.
        /// </summary>
        public int videoEnable;
        public int audioEnable;

        public double x;   //0-1
        public double y;
        public double w;
        public double h;

        public int isAnchor;  //for layout

        public int isScreenShare; //for attendee status

        public int enableDrag;

        public int isSelf;  //for compatible

        public double width; //canvas size
        public double height;
    }

    /// <summary>
    /// With natural alignment, code, enable and self fill bytes 0-11. Four padding bytes move
    /// message to offset 16, id sits at 24, message_len at 32 and id_len at 36, for 40 bytes in
    /// total.
    /// </summary>
    struct VenueEventArgsAPI
    {
        public int code;
        public int enable;
        public int self;
        public System.Int64 message;
        public System.Int64 id;
        public int message_len;
        public int id_len;
    }

    class VenueSDKImport
    {
        /// <summary>
        /// Every DllImport in the class names this one constant, so changing it moves all entry
        /// points to another file at once.
        /// </summary>
        private const string dllpathfile = ".\\galviria.dll";

        //////////////////////////////////////
        //device methods
        //////////////////////////////////////
        //don't use this method
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public static extern void initVenueAPI();

        //1. do initialize at first
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void initialize(IntPtr hwnd, string appKey, string appSecret);

        //2. call this api to enumerate device
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void initDevices();

        //3. call this api to enumerate audio device
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void initAudioDevices();

        //4. call this api to get device name list
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static int getDeviceNamesCount();
        /// <summary>
        /// Writes the address of one device name's bytes into name and their byte count into len.
        /// Step 4 pairs it with getDeviceNamesCount, so indices run from zero up to that count
        /// minus one.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getDeviceName(int index, ref IntPtr name, ref int len);

        //5. call this api to get resolution support by device
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getDeviceSupportedResolution(IntPtr device_name, ref int count, ref IntPtr pResArray);

        //6. call this api to set current device
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setCurrentDevice(IntPtr device_name);

        //7. call this api to set current resolution
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setCurrentResolution(IntPtr res);

        //8. whether switch device speedup
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void switchCamera();   //speedup

        //liveshow related:
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getCurrentLocations(ref int count, ref IntPtr pUserHubArray);

        /// <summary>
        /// count and layoutArray are both passed by reference, so a single call returns the element
        /// count and the array address together, like the other list getters.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getLayoutTypes(ref int count, ref IntPtr layoutArray);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static int getCurrentLayout();

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void changeLayout(int type);


        //methods for audio: input
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static int getAudioInputNamesCount();

        /// <summary>
        /// Same pointer-and-length output as getDeviceName, with indices bounded by
        /// getAudioInputNamesCount.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getAudioInputName(int index, ref IntPtr name, ref int len);

        /// <summary>
        /// The index is a UInt16, so an int index taken from the name count needs a cast, and only
        /// 0-65535 can be expressed.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setAudioInputIndex(UInt16 device_index);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setAudioInVolume(double volume);

        //methods for audio: output
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static int getAudioOutputNamesCount();
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getAudioOutputName(int index, ref IntPtr name, ref int len);

        /// <summary>
        /// Also UInt16, so an output device index above 65535 cannot be passed.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setAudioOutputIndex(UInt16 device_index);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setAudioOutVolume(double volume);

        ///////////////////////////////////////
        //screen share related methods
        //////////////////////////////////////
        /*use getWindowSourceList to enum windows,
        use getScreenSourceList to enum screens*/
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getWindowSourceList(ref int count, ref IntPtr sources);

        /// <summary>
        /// Returns its sources in the same count-and-array form as getWindowSourceList.
        /// connectScreenShare and switchScreenSource then take a capture type alongside a source
        /// id, and that type must match the list the source came from.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getScreenSourceList(ref int count, ref IntPtr sources);

        //render and preview buffers
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getRenderBuffer(ref IntPtr buffer, ref int width, ref int height);

        /// <summary>
        /// Same out-parameter shape as getRenderBuffer: one buffer address plus its width and
        /// height.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getPreviewBuffer(ref IntPtr buffer, ref int width, ref int height);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void startPreview(IntPtr msgWnd);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void stopPreview();

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void startAudioInPreview(IntPtr msgWnd);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void stopAudioInPreview();

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void startAudioOutPreview(IntPtr msgWnd);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void stopAudioOutPreview();

        /// <summary>
        /// Returns nothing. The only audio level value in this class arrives through the delegate
        /// registered with RegisterOnGetAudioLevel.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getAudioOutLevel();

        //room related methods
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getCurrentRoomId(ref IntPtr roomid, ref int len);

        /// <summary>
        /// The three string arguments are caller-built pointers. The bool parameters use default
        /// P/Invoke marshaling, a 4-byte value where non-zero means true. This applies to every
        /// bool parameter in the class.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void joinRoom(IntPtr roomid, IntPtr password, IntPtr username, bool enableAudio, bool enableVideo);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void connectMediaServer();

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void leaveRoom();

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void connectScreenShare(VenueDesktopCaptureTypeAPI type, IntPtr sourceId);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void switchScreenSource(VenueDesktopCaptureTypeAPI type, IntPtr sourceId);

        /// <summary>
        /// Returns int rather than bool, so callers compare the result against zero themselves.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static int isScreenConnected();

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void stopScreenShare();

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void startLive();

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void stopLive();

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setMasterUser(IntPtr user);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setUserLocation(IntPtr user);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void kickUser(IntPtr user);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setVoiceEnableSelf(bool enable);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setVoiceEnable(IntPtr user, bool enable);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setVideoEnableSelf(bool enable);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setVideoEnable(IntPtr user, bool enable);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void setAllVoiceEnable(bool enable);

        /////////////////////////////////
        //Other methods
        /////////////////////////////////
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void checkStartScreenShare();

        /// <summary>
        /// Returns two independent pointer/length pairs in one call. Each length belongs to the
        /// pointer just before it.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getCurrentVersion(ref IntPtr download, ref int download_len, ref IntPtr version, ref int version_len);

        ////////////////////////////*Get methods

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getRole(ref IntPtr role, ref int len);

        /// <summary>
        /// Like getRole, each getter here hands back text as a pointer and a byte count, so
        /// decoding must use the length rather than look for a terminator.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getNickName(ref IntPtr nickname, ref int len);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getRoomId(ref IntPtr roomid, ref int len);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getUserId(ref IntPtr userid, ref int len);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getLiveStatus(ref IntPtr liveStatus, ref int len);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void getSessionId(ref IntPtr sessionId, ref int len);

        //////////////////////////
        //EventHandler Register
        //functions:
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnjoinRoom(OnJoinRoomDllCallback func_callback);
        /// <summary>
        /// Native code keeps only the function pointer, so the delegate passed to any Register call
        /// has to stay referenced on the managed side for as long as it may be invoked.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnRenderFrame(OnRenderDllCallback func_callback);
        /// <summary>
        /// Preview frames use the same argument-less delegate type as render frames. The frame data
        /// itself is exposed only through getRenderBuffer and getPreviewBuffer.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnPreviewFrame(OnRenderDllCallback func_callback);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnAudioPreviewIntense(OnAudioPreviewIntenseDllCallback func_callback);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnUpdateLocations(OnUpdateLocationsDllCallback func_callback);

        /// <summary>
        /// Video and audio enable changes share one delegate type, so a single handler shape serves
        /// both. Which event fired is known only from the register call that installed the handler.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnVideoEnableChange(OnMediaEnableChangeDllCallback func_callback);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnAudioEnableChange(OnMediaEnableChangeDllCallback func_callback);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnLogout(OnLogoutDllCallback func_callback);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnCheckStartScreen(OnCheckStartScreenDllCallback func_callback);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnWsDisconneted(OnWsDisconnetedDllCallback func_callback);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnReconnecting(OnReconnectingDllCallback func_callback);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnAudioDeviceListInited(OnAudioDeviceListInitedDllCallback func_callback);

        /// <summary>
        /// Live start and stop also reuse the media-enable delegate type, so their handlers receive
        /// the same single pointer argument.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnStartLive(OnMediaEnableChangeDllCallback func_callback);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnStopLive(OnMediaEnableChangeDllCallback func_callback);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnGetAudioLevel(OnGetAudioLevelDllCallback func_callback);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnLeaveRoom(OnLeaveRoomDllCallback func_callback);

        /// <summary>
        /// Producer and consumer score changes share OnScoreChangeDllCallback, so one handler shape
        /// receives both kinds.
        /// </summary>
        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnProducerScoreChange(OnScoreChangeDllCallback func_callback);

        [DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
        public extern static void RegisterOnConsumerScoreChange(OnScoreChangeDllCallback func_callback);

        ///delegates:
        //delegate calldback function:
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnJoinRoomDllCallback(int errorCode, IntPtr message, int len);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnRenderDllCallback();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnAudioPreviewIntenseDllCallback(int intensity);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnUpdateLocationsDllCallback();

        /// <summary>
        /// args is one pointer to a record rather than separate values, so the handler must read
        /// each field out of native memory.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnMediaEnableChangeDllCallback(IntPtr args);  //VenueEventArgsCLi is a struct

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnLogoutDllCallback(IntPtr message, int len);

        /// <summary>
        /// canStart follows the default 4-byte bool marshaling, and message with len carries the
        /// text that accompanies the decision.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnCheckStartScreenDllCallback(bool canStart, IntPtr message, int len);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnWsDisconnetedDllCallback();

        /// <summary>
        /// succeed uses the same 4-byte bool marshaling, and times is passed through as a plain
        /// int.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnReconnectingDllCallback(int times, bool succeed);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnAudioDeviceListInitedDllCallback();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnGetAudioLevelDllCallback(int audiolevel);

        /// <summary>
        /// The parameters match OnLeaveRoomEvent exactly, so this callback needs no string
        /// decoding.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnLeaveRoomDllCallback(int localUserID, int errorCode);

        /// <summary>
        /// OnScoreChangeEvent has no length parameter, so a string has to be built from streamId
        /// and len before the score can be passed on with it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnScoreChangeDllCallback(IntPtr streamId, int len, int score);

    }
}
