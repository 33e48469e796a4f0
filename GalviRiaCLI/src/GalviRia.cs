/*
 * Wraps the native SDK exposed through VenueSDKImport in one managed object whose constructor
 * calls initVenueAPI and then registers managed callbacks, while its public methods forward to the
 * matching import. String parameters are sent as NUL-terminated UTF-8 copies in unmanaged memory,
 * and strings coming back arrive as a pointer plus a byte length that is decoded as UTF-8.
 * Structures are copied in and out with Marshal, and arrays returned by the SDK are walked by
 * stepping a base pointer by the marshaled struct size. Native events land in private handlers
 * that decode their arguments and invoke the matching public delegate field when one is set.
 * Window and screen capture sources also get a thumbnail bitmap, taken with PrintWindow or a
 * screen copy.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using GalviRiaCLI;
using OsInfo;
using OsInfo.Extensions;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Media;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Size = System.Windows.Size;

namespace GalviRiaCLI
{
    /// <summary>
    /// Apart from the callback delegates and the public delegate fields below, instances keep no
    /// state of their own; every query goes to the SDK again on each call.
    /// </summary>
    public class GalviRia
    {
        #region Import other functions
        /// <summary>
        /// Flag bits for PrintWindow that GetScreenshot(IntPtr) ORs together. PW_CLIENTONLY limits
        /// the copy to the client area, which matches the client-rect size used for the bitmap.
        /// PW_RENDERFULLCONTENT is added on newer Windows, so the combined value is then 1 | 2 = 3.
        /// </summary>
        private const uint PW_CLIENTONLY = 1;
        private const uint PW_RENDERFULLCONTENT = 2;
        /// <summary>
        /// In client coordinates left and top are 0, so right and bottom give the client width and
        /// height; GetScreenshot ignores the bool result.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetClientRect")]
        internal static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// nFlags is declared as int, so GetScreenshot casts its uint flag set before the call.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "PrintWindow")]
        internal static extern bool PrintWindow(
    IntPtr hWnd,  // Window to copy,Handle to the window that will be copied. 
    IntPtr hdcBlt,       // HDC to print into,Handle to the device context. 
    int nFlags    // Optional flags,Specifies the drawing options. It can be one of the following values. 
    );

        // defined in winuser.h
        internal struct RECT
        {
            /// <summary>
            /// The field order must stay left, top, right, bottom to match the Win32 RECT; C#
            /// structs lay out sequentially by default, which is what lets GetClientRect fill them
            /// directly.
            /// </summary>
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        #endregion
 
        #region convert
        /// <summary>
        /// The integer width and height widen to the doubles of the WPF Size without loss.
        /// </summary>
        private static Size convertFromAPI(SizeAPI size)
        {
            return new Size(size.width, size.height);
        }
        /// <summary>
        /// The (int) casts truncate toward zero, so a Size of 1280.7 x 720.2 is sent as 1280 x 720.
        /// </summary>
        private static SizeAPI convertToAPI(Size size)
        {
            return new SizeAPI() { width = (int)size.Width, height = (int)size.Height };
        }
        /// <summary>
        /// Each string field is copied out using its paired _len byte count, and each integer flag
        /// becomes true for any nonzero value and false only for 0.
        /// </summary>
        private static VenueUserHubCLI convertFromAPI(VenueUserHubAPI stApi)
        {
            return new VenueUserHubCLI()
            {
                sessionId = GetUtf8StringFromPtr(new IntPtr(stApi.sessionId), stApi.sessionId_len),
                mediaType = GetUtf8StringFromPtr(new IntPtr(stApi.mediaType), stApi.mediaType_len),
                nickname = GetUtf8StringFromPtr(new IntPtr(stApi.nickname), stApi.nickname_len),
                videoEnable = Convert.ToBoolean(stApi.videoEnable),
                audioEnable = Convert.ToBoolean(stApi.audioEnable),
                isAnchor = Convert.ToBoolean(stApi.isAnchor),
                isScreenShare = Convert.ToBoolean(stApi.isScreenShare),
                enableDrag = Convert.ToBoolean(stApi.enableDrag),
                x = stApi.x,
                y = stApi.y,
                w = stApi.w,
                h = stApi.h
            };
        }
        /// <summary>
        /// Each of the three strings gets its own unmanaged UTF-8 copy from GetPtrFromSystemString,
        /// and its address is stored as a 64-bit integer whatever the process bitness. A null
        /// string in any of them makes UTF8.GetBytes throw. The bools become 1 or 0.
        /// </summary>
        private static VenueUserHubAPI convertToAPI(VenueUserHubCLI userHub)
        {

            return new VenueUserHubAPI()
            {
                sessionId = GetPtrFromSystemString(userHub.sessionId).ToInt64(),
                mediaType = GetPtrFromSystemString(userHub.mediaType).ToInt64(),
                nickname = GetPtrFromSystemString(userHub.nickname).ToInt64(),
                videoEnable = Convert.ToInt32(userHub.videoEnable),
                audioEnable = Convert.ToInt32(userHub.audioEnable),
                isAnchor = Convert.ToInt32(userHub.isAnchor),
                isScreenShare = Convert.ToInt32(userHub.isScreenShare),
                enableDrag = Convert.ToInt32(userHub.enableDrag),
                x = userHub.x,
                y = userHub.y,
                w = userHub.w,
                h = userHub.h
            };

        }
        /// <summary>
        /// id stays a raw IntPtr because its meaning depends on the list: getWindowSourceList
        /// passes it to GetScreenshot as a window handle, and getScreenSourceList uses it as a
        /// screen index.
        /// </summary>
        private static VenueDesktopCaptureSourceCLI convertFromAPI(VenueDesktopCaptureSourceAPI stApi)
        {
            return new VenueDesktopCaptureSourceCLI()
            {
                id = new IntPtr(stApi.id),
                title = GetUtf8StringFromPtr(new IntPtr(stApi.title), stApi.title_len)
            };
        }
        /// <summary>
        /// type is copied as is, and name is decoded from its pointer and byte length.
        /// </summary>
        private static VenueSceneLayoutTypeCLI convertFromAPI(VenueSceneLayoutTypeAPI stApi)
        {
            return new VenueSceneLayoutTypeCLI()
            {
                type = stApi.type,
                name = GetUtf8StringFromPtr(new IntPtr(stApi.name), stApi.name_len)
            };
        }
        /// <summary>
        /// code is copied unchanged, enable and self become true for any nonzero value, and message
        /// and id are decoded from their pointer and byte-length pairs.
        /// </summary>
        private static VenueEventArgsCLI convertFromAPI(VenueEventArgsAPI stApi)
        {
            return new VenueEventArgsCLI()
            {
                code = stApi.code,
                enable = Convert.ToBoolean(stApi.enable),
                self = Convert.ToBoolean(stApi.self),
                message = GetUtf8StringFromPtr(new IntPtr(stApi.message), stApi.message_len),
                id = GetUtf8StringFromPtr(new IntPtr(stApi.id), stApi.id_len)
            };
        }
        /// <summary>
        /// Copies the len bytes of the native buffer and decodes them as UTF-8, so len counts
        /// UTF-8 bytes in the native buffer, not characters.
        /// </summary>
        private static string GetUtf8StringFromPtr(IntPtr ptr, int len)
        {
            // A negative len makes this allocation throw before any native memory is read.
            byte[] ret = new byte[len];
            Marshal.Copy(ptr, ret, 0, len);
            return Encoding.UTF8.GetString(ret, 0, len);//返回UTF-8编码
        }
        /// <summary>
        /// Produces a NUL-terminated UTF-8 copy in HGlobal memory; the callers here release it with
        /// Marshal.FreeHGlobal. For example, "é" encodes to 2 bytes, so 3 bytes are allocated and
        /// offset 2 holds the terminator.
        /// </summary>
        private static IntPtr GetPtrFromSystemString(string str)
        {
            IntPtr ptr = IntPtr.Zero;
            // A null str throws here, before anything is allocated.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
            // The extra byte holds the terminator, because the UTF-8 byte array carries no
            // trailing zero of its own.
            ptr = Marshal.AllocHGlobal(data.Length + 1);
            Marshal.Copy(data, 0, ptr, data.Length);
            Marshal.WriteByte(ptr, data.Length, 0x00);

            return ptr;
        }
        #endregion

        #region Singleton
        /// <summary>
        /// The static initializer creates the object the first time the type is used, so the SDK
        /// initialization and callback registration in the constructor happen at that point.
        /// </summary>
        private static GalviRia m_instance = new GalviRia();
        public static GalviRia Instance
        {
            get
            {
                return m_instance;
            }
        }
        /// <summary>
        /// initVenueAPI runs before RegisterDllCallbacks, so the API is set up before any callback
        /// is handed over. The constructor is public, and every extra instance repeats both calls.
        /// </summary>
        public GalviRia()
        {
            VenueSDKImport.initVenueAPI();
            RegisterDllCallbacks();
        } 
        #endregion

       
        /// <summary>
        /// Unlike the other string-taking methods, this one hands appKey and appSecret to the
        /// import as managed strings, so their marshaling follows that import's declaration and not
        /// GetPtrFromSystemString.
        /// </summary>
        public void initialize(IntPtr hwnd, string appKey, string appSecret)
        {
            VenueSDKImport.initialize(hwnd, appKey, appSecret);
        }
        public void initDevices()
        {
            VenueSDKImport.initDevices();
        }
        public void initAudioDevices()
        {
            VenueSDKImport.initAudioDevices();
        }
        /// <summary>
        /// Asks for the count first, then fetches each name by index as a pointer and byte length
        /// and copies it into a managed string, so the list order matches the SDK's indexes.
        /// </summary>
        public List<string> getDeviceNames()
        {
            int count = VenueSDKImport.getDeviceNamesCount();
            List<string> stringList = new List<string>();
            for (int i = 0; i < count; ++i)
            {
                IntPtr device_name = IntPtr.Zero;
                int len = 0;
                VenueSDKImport.getDeviceName(i, ref device_name, ref len);
                stringList.Add(GetUtf8StringFromPtr(device_name, len));
            }
            return stringList;
        }

        /// <summary>
        /// The device name copy is freed as soon as the call returns, because only buffer and len
        /// are read afterwards. len counts SizeAPI elements, not bytes.
        /// </summary>
        public List<Size> getDeviceSupportedResolution(string devicename)
        {
            IntPtr buffer = IntPtr.Zero;
            int len = 0;
            IntPtr tmp_devicename = GetPtrFromSystemString(devicename);
            VenueSDKImport.getDeviceSupportedResolution(tmp_devicename, ref len, ref buffer);
            Marshal.FreeHGlobal(tmp_devicename);
            List<Size> sizeList = new List<Size>();
            for (int i = 0; i < len; ++i)
            {
                // Element i starts i struct-sizes past buffer, so with an 8-byte struct element 2
                // would be read from buffer + 16.
                SizeAPI stApi = (SizeAPI)Marshal.PtrToStructure(buffer + i * Marshal.SizeOf(typeof(SizeAPI)), typeof(SizeAPI));
                sizeList.Add(convertFromAPI(stApi));
            }
            return sizeList;
        }

        /// <summary>
        /// The UTF-8 copy of the name is freed right after the native call, so the SDK has to
        /// finish with that pointer within the call.
        /// </summary>
        public void setCurrentDevice(string device_name)
        {
            IntPtr tmp_device_name = GetPtrFromSystemString(device_name);
            VenueSDKImport.setCurrentDevice(tmp_device_name);
            Marshal.FreeHGlobal(tmp_device_name);
        }

        /// <summary>
        /// The struct is marshaled into fresh HGlobal memory, and the finally block frees it even
        /// if the native call throws.
        /// </summary>
        public void setCurrentResolution(Size size)
        {
            SizeAPI stApi = convertToAPI(size);
            IntPtr STApiPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SizeAPI)));
            try
            {
                // fDeleteOld is false because freshly allocated memory holds no earlier structure
                // whose contents would need releasing.
                Marshal.StructureToPtr(stApi, STApiPtr, false);
                VenueSDKImport.setCurrentResolution(STApiPtr);
            }
            finally
            {
                Marshal.FreeHGlobal(STApiPtr);
                // Clearing the local after freeing has no effect outside this method.
                STApiPtr = IntPtr.Zero;
            }
        }

        public void switchCamera()
        {
            VenueSDKImport.switchCamera();
        }

        /// <summary>
        /// len counts VenueUserHubAPI elements, each read at its struct-size offset and converted,
        /// with nicknames and ids decoded from UTF-8 and flags turned into bools.
        /// </summary>
        public List<VenueUserHubCLI> getCurrentLocations()
        {
            IntPtr buffer = IntPtr.Zero;
            int len = 0;
            VenueSDKImport.getCurrentLocations(ref len, ref buffer);
            List<VenueUserHubCLI> userhubList = new List<VenueUserHubCLI>();
            for (int i = 0; i < len; ++i)
            {
                VenueUserHubAPI stApi = (VenueUserHubAPI)Marshal.PtrToStructure(buffer + i * Marshal.SizeOf(typeof(VenueUserHubAPI)), typeof(VenueUserHubAPI));
                userhubList.Add(convertFromAPI(stApi));
            }
            return userhubList;
        }
        /// <summary>
        /// Uses the same pointer-stepping walk as getCurrentLocations, producing one type and name
        /// pair per element.
        /// </summary>
        public List<VenueSceneLayoutTypeCLI> getLayoutTypes()
        {
            IntPtr buffer = IntPtr.Zero;
            int len = 0;
            VenueSDKImport.getLayoutTypes(ref len, ref buffer);
            List<VenueSceneLayoutTypeCLI> sceneLayoutList = new List<VenueSceneLayoutTypeCLI>();
            for (int i = 0; i < len; ++i)
            {
                VenueSceneLayoutTypeAPI stApi = (VenueSceneLayoutTypeAPI)Marshal.PtrToStructure(buffer + i * Marshal.SizeOf(typeof(VenueSceneLayoutTypeAPI)), typeof(VenueSceneLayoutTypeAPI));
                sceneLayoutList.Add(convertFromAPI(stApi));
            }
            return sceneLayoutList;
        }
        public int getCurrentLayout()
        {
            return VenueSDKImport.getCurrentLayout();

        }
        public void changeLayout(int type)
        {
            VenueSDKImport.changeLayout(type);
        }
        /// <summary>
        /// Follows the same count-then-index pattern as getDeviceNames, applied to audio inputs.
        /// </summary>
        public List<string> getAudioInputNames()
        {
            int count = VenueSDKImport.getAudioInputNamesCount();
            List<string> stringList = new List<string>();
            for (int i = 0; i < count; ++i)
            {
                IntPtr device_name = IntPtr.Zero;
                int len = 0;
                VenueSDKImport.getAudioInputName(i, ref device_name, ref len);
                stringList.Add(GetUtf8StringFromPtr(device_name, len));
            }
            return stringList;
        }
        /// <summary>
        /// Follows the same count-then-index pattern as getDeviceNames, applied to audio outputs.
        /// </summary>
        public List<string> getAudioOutputNames()
        {
            int count = VenueSDKImport.getAudioOutputNamesCount();
            List<string> stringList = new List<string>();
            for (int i = 0; i < count; ++i)
            {
                IntPtr device_name = IntPtr.Zero;
                int len = 0;
                VenueSDKImport.getAudioOutputName(i, ref device_name, ref len);
                stringList.Add(GetUtf8StringFromPtr(device_name, len));
            }
            return stringList;
        }
        public void setAudioInputIndex(ushort device_index)
        {
            VenueSDKImport.setAudioInputIndex(device_index);
        }
        public void setAudioInVolume(double volume)
        {
            VenueSDKImport.setAudioInVolume(volume);
        }
        public void setAudioOutputIndex(ushort device_index)
        {
            VenueSDKImport.setAudioOutputIndex(device_index);
        }
        public void setAudioOutVolume(double volume)
        {
            VenueSDKImport.setAudioOutVolume(volume);
        }
        /// <summary>
        /// Each entry is converted and given a window thumbnail inside its own try. An entry whose
        /// conversion or capture throws is left out without notice, so the list can be shorter than
        /// len.
        /// </summary>
        public List<VenueDesktopCaptureSourceCLI> getWindowSourceList()
        {
            IntPtr buffer = IntPtr.Zero;
            int len = 0;
            VenueSDKImport.getWindowSourceList(ref len, ref buffer);
            List<VenueDesktopCaptureSourceCLI> sourceList = new List<VenueDesktopCaptureSourceCLI>();
            for (int i = 0; i < len; ++i)
            {
                try
                {
                    VenueDesktopCaptureSourceCLI source = convertFromAPI((VenueDesktopCaptureSourceAPI)Marshal.PtrToStructure(buffer + i * Marshal.SizeOf(typeof(VenueDesktopCaptureSourceAPI)), typeof(VenueDesktopCaptureSourceAPI)));
                    // The id is treated as a window handle here, so the IntPtr overload of
                    // GetScreenshot is used.
                    source.screenshot = GetScreenshot(source.id);
                    sourceList.Add(source);
                }
                catch { }
            }
            return sourceList;
        }
        /// <summary>
        /// Works like getWindowSourceList, but the id is used as an index into Screen.AllScreens,
        /// and failing entries are dropped the same way.
        /// </summary>
        public List<VenueDesktopCaptureSourceCLI> getScreenSourceList()
        {
            IntPtr buffer = IntPtr.Zero;
            int len = 0;
            VenueSDKImport.getScreenSourceList(ref len, ref buffer);
            List<VenueDesktopCaptureSourceCLI> sourceList = new List<VenueDesktopCaptureSourceCLI>();
            for (int i = 0; i < len; ++i)
            {
                try
                {
                    VenueDesktopCaptureSourceCLI source = convertFromAPI((VenueDesktopCaptureSourceAPI)Marshal.PtrToStructure(buffer + i * Marshal.SizeOf(typeof(VenueDesktopCaptureSourceAPI)), typeof(VenueDesktopCaptureSourceAPI)));
                    // On a 64-bit process ToInt32 throws OverflowException for values outside the
                    // int range, and the catch below then drops that entry.
                    source.screenshot = GetScreenshot(source.id.ToInt32());
                    sourceList.Add(source);
                }
                catch { }
            }
            return sourceList;
        }
        /// <summary>
        /// The out parameters are set first because they are passed on by ref, which needs
        /// definitely assigned values. No pixels are copied: the caller gets the pointer and
        /// dimensions just as the SDK reports them.
        /// </summary>
        public void getRenderBuffer(out IntPtr buffer, out int width, out int height)
        {
            buffer = IntPtr.Zero;
            width = 0;
            height = 0;
            VenueSDKImport.getRenderBuffer(ref buffer, ref width, ref height);
        }
        /// <summary>
        /// Follows the same pattern as getRenderBuffer, applied to the preview frame.
        /// </summary>
        public void getPreviewBuffer(out IntPtr buffer, out int width, out int height)
        {
            buffer = IntPtr.Zero;
            width = 0;
            height = 0;
            VenueSDKImport.getPreviewBuffer(ref buffer, ref width, ref height);
        }
        public void startPreview(IntPtr msgWnd)
        {
            VenueSDKImport.startPreview(msgWnd);
        }
        public void stopPreview()
        {
            VenueSDKImport.stopPreview();
        }
        public void startAudioInPreview(IntPtr msgWnd)
        {
            VenueSDKImport.startAudioInPreview(msgWnd);
        }
        public void stopAudioInPreview()
        {
            VenueSDKImport.stopAudioInPreview();
        }
        public void startAudioOutPreview(IntPtr msgWnd)
        {
            VenueSDKImport.startAudioOutPreview(msgWnd);
        }
        public void stopAudioOutPreview()
        {
            VenueSDKImport.stopAudioOutPreview();
        }
        public void getAudioOutLevel()
        {
            VenueSDKImport.getAudioOutLevel();
        }
        /// <summary>
        /// The room id comes back as a pointer and byte length and is decoded like every other
        /// returned string.
        /// </summary>
        public string getCurrentRoomId()
        {
            IntPtr roomid = IntPtr.Zero;
            int len = 0;
            VenueSDKImport.getCurrentRoomId(ref roomid, ref len);
            return GetUtf8StringFromPtr(roomid, len);
        }
        /// <summary>
        /// Each string is copied to unmanaged UTF-8 for the call and freed once it returns. The two
        /// bools are passed unchanged.
        /// </summary>
        public void joinRoom(string roomid, string password, string username, bool enableAudio, bool enableVideo)
        {
            IntPtr tmp_roomid = GetPtrFromSystemString(roomid);
            IntPtr tmp_password = GetPtrFromSystemString(password);
            IntPtr tmp_username = GetPtrFromSystemString(username);
            VenueSDKImport.joinRoom(tmp_roomid, tmp_password, tmp_username, enableAudio, enableVideo);
            Marshal.FreeHGlobal(tmp_roomid);
            Marshal.FreeHGlobal(tmp_password);
            Marshal.FreeHGlobal(tmp_username);
        }
        public void connectMediaServer()
        {
            VenueSDKImport.connectMediaServer();
        }
        public void leaveRoom()
        {
            VenueSDKImport.leaveRoom();
        }
        /// <summary>
        /// The CLI enum is cast to the API enum by numeric value, so both enums must keep the same
        /// underlying values for each capture type.
        /// </summary>
        public void connectScreenShare(VenueDesktopCaptureTypeCLI type, IntPtr sourceId)
        {
            VenueSDKImport.connectScreenShare((VenueDesktopCaptureTypeAPI)type, sourceId);
        }
        public void switchScreenSource(VenueDesktopCaptureTypeCLI type, IntPtr sourceId)
        {
            VenueSDKImport.switchScreenSource((VenueDesktopCaptureTypeAPI)type, sourceId);
        }
        /// <summary>
        /// Any nonzero value returned by the SDK counts as connected.
        /// </summary>
        public bool isScreenConnected()
        {
            return Convert.ToBoolean(VenueSDKImport.isScreenConnected());
        }
        public void stopScreenShare()
        {
            VenueSDKImport.stopScreenShare();
        }
        public void startLive()
        {
            VenueSDKImport.startLive();
        }
        public void stopLive()
        {
            VenueSDKImport.stopLive();
        }
        /// <summary>
        /// The user is converted with convertToAPI, copied into HGlobal memory for the call, and
        /// that block is freed in finally. setUserLocation, kickUser and the per-user enable
        /// overloads follow the same steps.
        /// </summary>
        public void setMasterUser(VenueUserHubCLI user)
        {
            VenueUserHubAPI stApi = convertToAPI(user);
            IntPtr STApiPtr = Marshal.AllocHGlobal(Marshal.SizeOf(stApi));
            try
            {
                Marshal.StructureToPtr(stApi, STApiPtr, false);
                VenueSDKImport.setMasterUser(STApiPtr);
            }
            finally
            {
                Marshal.FreeHGlobal(STApiPtr);
                STApiPtr = IntPtr.Zero;
            }
        }
        public void setUserLocation(VenueUserHubCLI user)
        {
            VenueUserHubAPI stApi = convertToAPI(user);
            IntPtr STApiPtr = Marshal.AllocHGlobal(Marshal.SizeOf(stApi));
            try
            {
                Marshal.StructureToPtr(stApi, STApiPtr, false);
                VenueSDKImport.setUserLocation(STApiPtr);
            }
            finally
            {
                Marshal.FreeHGlobal(STApiPtr);
                STApiPtr = IntPtr.Zero;
            }
        }
        public void kickUser(VenueUserHubCLI user)
        {
            VenueUserHubAPI stApi = convertToAPI(user);
            IntPtr STApiPtr = Marshal.AllocHGlobal(Marshal.SizeOf(stApi));
            try
            {
                Marshal.StructureToPtr(stApi, STApiPtr, false);
                VenueSDKImport.kickUser(STApiPtr);
            }
            finally
            {
                Marshal.FreeHGlobal(STApiPtr);
                STApiPtr = IntPtr.Zero;
            }
        }
        /// <summary>
        /// The overload without a user goes to the SDK's self variant; the overload that takes a
        /// user marshals that user first.
        /// </summary>
        public void setVoiceEnable(bool enable)
        {
            VenueSDKImport.setVoiceEnableSelf(enable);
        }
        public void setVoiceEnable(VenueUserHubCLI user, bool enable)
        {
            VenueUserHubAPI stApi = convertToAPI(user);
            IntPtr STApiPtr = Marshal.AllocHGlobal(Marshal.SizeOf(stApi));
            try
            {
                Marshal.StructureToPtr(stApi, STApiPtr, false);
                VenueSDKImport.setVoiceEnable(STApiPtr, enable);
            }
            finally
            {
                Marshal.FreeHGlobal(STApiPtr);
                STApiPtr = IntPtr.Zero;
            }
        }
        /// <summary>
        /// As with setVoiceEnable, the overload without a user goes to the self variant.
        /// </summary>
        public void setVideoEnable(bool enable)
        {
            VenueSDKImport.setVideoEnableSelf(enable);
        }
        public void setVideoEnable(VenueUserHubCLI user, bool enable)
        {
            VenueUserHubAPI stApi = convertToAPI(user);
            IntPtr STApiPtr = Marshal.AllocHGlobal(Marshal.SizeOf(stApi));
            try
            {
                Marshal.StructureToPtr(stApi, STApiPtr, false);
                VenueSDKImport.setVideoEnable(STApiPtr, enable);
            }
            finally
            {
                Marshal.FreeHGlobal(STApiPtr);
                STApiPtr = IntPtr.Zero;
            }
        }
        public void setAllVoiceEnable(bool enable)
        {
            VenueSDKImport.setAllVoiceEnable(enable);
        }
        public void checkStartScreenShare()
        {
            VenueSDKImport.checkStartScreenShare();
        }
        /// <summary>
        /// Both strings come back in one call, each with its own byte length, and are decoded
        /// separately.
        /// </summary>
        public void getCurrentVersion(out string download, out string version)
        {
            IntPtr tmp_download = IntPtr.Zero;
            IntPtr tmp_version = IntPtr.Zero;
            int download_len = 0;
            int version_len = 0;
            VenueSDKImport.getCurrentVersion(ref tmp_download, ref download_len, ref tmp_version, ref version_len);
            download = GetUtf8StringFromPtr(tmp_download, download_len);
            version = GetUtf8StringFromPtr(tmp_version, version_len);
        }
        /// <summary>
        /// Follows the same pointer-plus-length decoding as getCurrentRoomId; getNickName,
        /// getRoomId, getUserId, getLiveStatus and getSessionId below work the same way.
        /// </summary>
        public string getRole()
        {
            IntPtr role = IntPtr.Zero;
            int len = 0;
            VenueSDKImport.getRole(ref role, ref len);
            return GetUtf8StringFromPtr(role, len);
        }
        public string getNickName()
        {
            IntPtr nickname = IntPtr.Zero;
            int len = 0;
            VenueSDKImport.getNickName(ref nickname, ref len);
            return GetUtf8StringFromPtr(nickname, len);
        }
        public string getRoomId()
        {
            IntPtr roomid = IntPtr.Zero;
            int len = 0;
            VenueSDKImport.getRoomId(ref roomid, ref len);
            return GetUtf8StringFromPtr(roomid, len);
        }
        public string getUserId()
        {
            IntPtr userid = IntPtr.Zero;
            int len = 0;
            VenueSDKImport.getUserId(ref userid, ref len);
            return GetUtf8StringFromPtr(userid, len);
        }
        public string getLiveStatus()
        {
            IntPtr live_status = IntPtr.Zero;
            int len = 0;
            VenueSDKImport.getLiveStatus(ref live_status, ref len);
            return GetUtf8StringFromPtr(live_status, len);
        }
        public string getSessionId()
        {
            IntPtr session_id = IntPtr.Zero;
            int len = 0;
            VenueSDKImport.getSessionId(ref session_id, ref len);
            return GetUtf8StringFromPtr(session_id, len);
        }
        /// <summary>
        /// The native message is decoded only when a handler is set, so no copy is made when
        /// nothing is subscribed.
        /// </summary>
        private void OnJoinRoomCallback(int errorCode, IntPtr message, int len)
        {
            if (onJoinRoom!=null)
            {
                string msg = GetUtf8StringFromPtr(message, len);
                onJoinRoom(errorCode, msg);
            }
        }
        /// <summary>
        /// Frame notifications carry no data; a subscriber reads the pixels separately, for example
        /// through getRenderBuffer.
        /// </summary>
        private void OnRenderFrameCallback()
        {
            if (onRenderFrame!=null)
            {
                onRenderFrame();
            }
        }
        private void OnPreviewFrameCallback()
        {
            if (onPreviewFrame != null)
            {
                onPreviewFrame();
            }
        }
        private void OnAudioPreviewIntenseCallback(int intensity)
        {
            if (onAudioInPreviewIntense!=null)
            {
                onAudioInPreviewIntense(intensity);
            }
        }
        private void OnUpdateLocationsCallback()
        {
            if (onUpdateLocations!=null)
            {
                onUpdateLocations();
            }
        }
        /// <summary>
        /// args points to a native VenueEventArgsAPI, which is copied with PtrToStructure and
        /// converted, decoding its message and id strings, before the handler runs.
        /// </summary>
        private void OnVideoEnableChangeCallback(IntPtr args)
        {
            if (onVideoEnableChange != null)
            {
                VenueEventArgsAPI stApi = (VenueEventArgsAPI)Marshal.PtrToStructure(args, typeof(VenueEventArgsAPI));
                onVideoEnableChange(convertFromAPI(stApi));
            }
        }
        private void OnAudioEnableChangeCallback(IntPtr args)
        {
            if (onAudioEnableChange != null)
            {
                VenueEventArgsAPI stApi = (VenueEventArgsAPI)Marshal.PtrToStructure(args, typeof(VenueEventArgsAPI));
                onAudioEnableChange(convertFromAPI(stApi));
            }
        }
        /// <summary>
        /// Decodes the message from its byte length only when onLogout is set.
        /// </summary>
        private void OnLogoutCallback(IntPtr message, int len)
        {
            if (onLogout != null)
            {
                string msg = GetUtf8StringFromPtr(message, len);
                onLogout(msg);
            }
        }
        /// <summary>
        /// canStart arrives already marshaled as a bool, and only the message needs decoding.
        /// </summary>
        private void OnCheckStartScreenShareCallback(bool canStart, IntPtr message, int len)
        {
            if (onCheckStartScreen!=null)
            {
                string msg = GetUtf8StringFromPtr(message, len);
                onCheckStartScreen(canStart, msg);
            }
        }
        private void OnWsDisconnectedCallback()
        {
            if (onWsDisconneted!=null)
            {
                onWsDisconneted();
            }
        }
        private void OnReconnectingCallback(int times,bool succeed)
        {
            if (onReconnecting!=null)
            {
                onReconnecting(times, succeed);
            }
        }
        private void OnAudioDeviceListInitedCallback()
        {
            if (onAudioDeviceListInited!=null)
            {
                onAudioDeviceListInited();
            }
        }
        /// <summary>
        /// Start and stop live reuse the media-enable delegate type, so their arguments arrive as
        /// the same VenueEventArgsAPI structure.
        /// </summary>
        private void OnStartLiveCallback(IntPtr args)
        {
            if (onStartLive!=null)
            {
                VenueEventArgsAPI stApi = (VenueEventArgsAPI)Marshal.PtrToStructure(args, typeof(VenueEventArgsAPI));
                onStartLive(convertFromAPI(stApi));
            }
        }
        private void OnStopLiveCallback(IntPtr args)
        {
            if (onStopLive!=null)
            {
                VenueEventArgsAPI stApi = (VenueEventArgsAPI)Marshal.PtrToStructure(args, typeof(VenueEventArgsAPI));
                onStopLive(convertFromAPI(stApi));
            }
        }
        private void OnGetAudioLevelCallback(int audiolevel)
        {
            if (onGetAudioLevel!=null)
            {
                onGetAudioLevel(audiolevel);
            }
        }
        /// <summary>
        /// Both values are passed through unchanged.
        /// </summary>
        private void OnLeaveRoomCallback(int localUserID, int errorCode)
        {
            if (onLeaveRoom != null)
            {
                onLeaveRoom(localUserID, errorCode);
            }
        }
        /// <summary>
        /// The stream id is decoded from its byte length, and the score is forwarded as is.
        /// </summary>
        private void OnProducerScoreChangeCallback(IntPtr streamId, int len, int score)
        {
            if (onProducerScoreChange != null)
            {
                onProducerScoreChange(GetUtf8StringFromPtr(streamId, len), score);
            }
        }
        private void OnConsumerScoreChangeCallback(IntPtr streamId, int len, int score)
        {
            if (onConsumerScoreChange != null)
            {
                onConsumerScoreChange(GetUtf8StringFromPtr(streamId, len), score);
            }
        }

        #region event delegates
        /// <summary>
        /// Native code holds only function pointers to these delegates. Storing them in fields
        /// keeps them reachable, so the garbage collector cannot collect them while the SDK may
        /// still call back.
        /// </summary>
        private VenueSDKImport.OnJoinRoomDllCallback joinRoomCb;
        private VenueSDKImport.OnRenderDllCallback renderframeCb;
        private VenueSDKImport.OnRenderDllCallback previewframeCb;
        private VenueSDKImport.OnAudioPreviewIntenseDllCallback onAudioPreviewIntenseCb;
        private VenueSDKImport.OnUpdateLocationsDllCallback onUpdateLocationsCb;
        private VenueSDKImport.OnMediaEnableChangeDllCallback onVideoEnableChangeCb;
        private VenueSDKImport.OnMediaEnableChangeDllCallback onAudioEnableChangeCb;
        private VenueSDKImport.OnLogoutDllCallback onLogoutCb;
        private VenueSDKImport.OnCheckStartScreenDllCallback onCheckStartScreenCb;
        private VenueSDKImport.OnWsDisconnetedDllCallback onWsDisconnetedCb;
        private VenueSDKImport.OnReconnectingDllCallback onReconnectingCb;
        private VenueSDKImport.OnAudioDeviceListInitedDllCallback onAudioDeviceListInitedCb;
        private VenueSDKImport.OnMediaEnableChangeDllCallback onStartLiveCb;
        private VenueSDKImport.OnMediaEnableChangeDllCallback onStopLiveCb;
        private VenueSDKImport.OnGetAudioLevelDllCallback onGetAudioLevelCb;
        private VenueSDKImport.OnLeaveRoomDllCallback onLeaveRoomCb;
        private VenueSDKImport.OnScoreChangeDllCallback onProducerScoreChangeCb;
        private VenueSDKImport.OnScoreChangeDllCallback onConsumerScoreChangeCb;
        #endregion
        /// <summary>
        /// Each delegate is assigned to its field before it is registered, so no registered
        /// callback ever exists without a live reference here.
        /// </summary>
        private void RegisterDllCallbacks()
        {
            joinRoomCb = new VenueSDKImport.OnJoinRoomDllCallback(OnJoinRoomCallback);
            VenueSDKImport.RegisterOnjoinRoom(joinRoomCb);
            renderframeCb = new VenueSDKImport.OnRenderDllCallback(OnRenderFrameCallback);
            VenueSDKImport.RegisterOnRenderFrame(renderframeCb);
            previewframeCb = new VenueSDKImport.OnRenderDllCallback(OnPreviewFrameCallback);
            VenueSDKImport.RegisterOnPreviewFrame(previewframeCb);
            onAudioPreviewIntenseCb = new VenueSDKImport.OnAudioPreviewIntenseDllCallback(OnAudioPreviewIntenseCallback);
            VenueSDKImport.RegisterOnAudioPreviewIntense(onAudioPreviewIntenseCb);
            onUpdateLocationsCb = new VenueSDKImport.OnUpdateLocationsDllCallback(OnUpdateLocationsCallback);
            VenueSDKImport.RegisterOnUpdateLocations(onUpdateLocationsCb);
            onVideoEnableChangeCb = new VenueSDKImport.OnMediaEnableChangeDllCallback(OnVideoEnableChangeCallback);
            VenueSDKImport.RegisterOnVideoEnableChange(onVideoEnableChangeCb);
            onAudioEnableChangeCb = new VenueSDKImport.OnMediaEnableChangeDllCallback(OnAudioEnableChangeCallback);
            VenueSDKImport.RegisterOnAudioEnableChange(onAudioEnableChangeCb);
            onLogoutCb = new VenueSDKImport.OnLogoutDllCallback(OnLogoutCallback);
            VenueSDKImport.RegisterOnLogout(onLogoutCb);
            onCheckStartScreenCb = new VenueSDKImport.OnCheckStartScreenDllCallback(OnCheckStartScreenShareCallback);
            VenueSDKImport.RegisterOnCheckStartScreen(onCheckStartScreenCb);
            onWsDisconnetedCb = new VenueSDKImport.OnWsDisconnetedDllCallback(OnWsDisconnectedCallback);
            VenueSDKImport.RegisterOnWsDisconneted(onWsDisconnetedCb);
            onReconnectingCb = new VenueSDKImport.OnReconnectingDllCallback(OnReconnectingCallback);
            VenueSDKImport.RegisterOnReconnecting(onReconnectingCb);
            onAudioDeviceListInitedCb = new VenueSDKImport.OnAudioDeviceListInitedDllCallback(OnAudioDeviceListInitedCallback);
            VenueSDKImport.RegisterOnAudioDeviceListInited(onAudioDeviceListInitedCb);
            onStartLiveCb = new VenueSDKImport.OnMediaEnableChangeDllCallback(OnStartLiveCallback);
            VenueSDKImport.RegisterOnStartLive(onStartLiveCb);
            onStopLiveCb = new VenueSDKImport.OnMediaEnableChangeDllCallback(OnStopLiveCallback);
            VenueSDKImport.RegisterOnStopLive(onStopLiveCb);
            onGetAudioLevelCb = new VenueSDKImport.OnGetAudioLevelDllCallback(OnGetAudioLevelCallback);
            VenueSDKImport.RegisterOnGetAudioLevel(onGetAudioLevelCb);
            onLeaveRoomCb = new VenueSDKImport.OnLeaveRoomDllCallback(OnLeaveRoomCallback);
            VenueSDKImport.RegisterOnLeaveRoom(onLeaveRoomCb);
            onProducerScoreChangeCb = new VenueSDKImport.OnScoreChangeDllCallback(OnProducerScoreChangeCallback);
            VenueSDKImport.RegisterOnProducerScoreChange(onProducerScoreChangeCb);
            onConsumerScoreChangeCb = new VenueSDKImport.OnScoreChangeDllCallback(OnConsumerScoreChangeCallback);
            VenueSDKImport.RegisterOnConsumerScoreChange(onConsumerScoreChangeCb);
        }

        #region Public delegates
        /// <summary>
        /// These are plain public fields, not events, so assigning one replaces any handler already
        /// set. A null field means that native event is ignored, which each On...Callback checks
        /// before doing any work.
        /// </summary>
        public OnJoinRoomEvent onJoinRoom;
        public OnRenderEvent onRenderFrame;
        public OnRenderEvent onPreviewFrame;
        public OnAudioPreviewIntenseEvent onAudioInPreviewIntense;
        public OnUpdateLocationsEvent onUpdateLocations;
        public OnMediaEnableChangeEvent onVideoEnableChange;
        public OnMediaEnableChangeEvent onAudioEnableChange;
        public OnLogoutEvent onLogout;
        public OnCheckStartScreenEvent onCheckStartScreen;
        public OnWsDisconnetedEvent onWsDisconneted;
        public OnAudioDeviceListInitedEvent onAudioDeviceListInited;
        public OnReconnectingEvent onReconnecting;
        public OnMediaEnableChangeEvent onStartLive;
        public OnMediaEnableChangeEvent onStopLive;
        public OnGetAudioLevelEvent onGetAudioLevel;
        public OnLeaveRoomEvent onLeaveRoom;
        public OnScoreChangeEvent onProducerScoreChange;
        public OnScoreChangeEvent onConsumerScoreChange;
        #endregion

        /// <summary>
        /// Sizes a premultiplied-ARGB bitmap to the window's client area and lets PrintWindow draw
        /// into it through the bitmap's device context.
        /// </summary>
        private Bitmap GetScreenshot(IntPtr hwnd)
        {
            RECT rect;
            GetClientRect(hwnd, out rect);
            // A client area of 800 x 600 gives an 800 x 600 bitmap. A zero-size area makes the
            // Bitmap constructor throw, and getWindowSourceList then drops the entry.
            Bitmap bmp = new Bitmap(rect.right - rect.left, rect.bottom - rect.top, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            using (Graphics gfxBmp = Graphics.FromImage(bmp))
            {
                // The HDC borrowed from Graphics has to be released in finally before the Graphics
                // is disposed and the bitmap is returned.
                IntPtr hdcBitmap = gfxBmp.GetHdc();
                uint nFlags = PW_CLIENTONLY;
                try
                {
                    // WindowsBlue is Windows 8.1, where PW_RENDERFULLCONTENT is available; on
                    // older systems only PW_CLIENTONLY is passed.
                    if (Environment.OSVersion.IsGreaterThanOrEqualTo(OsVersion.WindowsBlue))
                    {
                        nFlags = nFlags | PW_RENDERFULLCONTENT;
                    }
                    PrintWindow(hwnd, hdcBitmap, (int)nFlags);
                }
                finally
                {
                    gfxBmp.ReleaseHdc(hdcBitmap);
                }
            }
            return bmp;
        }

        /// <summary>
        /// Copies one monitor's full bounds into a new bitmap. It returns null for an index past
        /// the last screen or when creating or copying the bitmap throws.
        /// </summary>
        private Bitmap GetScreenshot(int screenIndex)
        {
            Screen[] screens = Screen.AllScreens;
            // Only the upper bound is checked; a negative index throws at the array access, which
            // getScreenSourceList catches.
            if (screenIndex >= screens.Length)
            {
                return null;
            }
            Screen screen = screens[screenIndex];
            int width = screen.Bounds.Width;
            int height = screen.Bounds.Height;
            Bitmap bmp = null;
            try
            {
                bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (Graphics gfxBmp = Graphics.FromImage(bmp))
                {
                    // The copy starts at the screen's own origin in virtual-desktop coordinates,
                    // so a monitor at X = 1920 is read from there into the bitmap's 0,0.
                    gfxBmp.CopyFromScreen(screen.Bounds.X, screen.Bounds.Y, 0, 0, new System.Drawing.Size(width, height), CopyPixelOperation.SourceCopy);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return bmp;
        }
    }
}
