/*
 * Declares P/Invoke entry points into a native library for starting the SDK, logging in, joining
 * and leaving a room, fetching room history and sending text. It also declares the Cdecl delegate
 * types that the Register functions hand to the library as callbacks. Plain field-only classes
 * alongside hold user, capture-source, layout and event data for the rest of the program.
 */
using System.Runtime.InteropServices;
using System.Drawing;

namespace GalviRiaCLI
{
    internal class VenueIMImport
	{
		/// <summary>
		/// The library is not loaded when the class is first used. Its first call loads it, and
		/// only then is this relative path resolved.
		/// </summary>
		private const string dllpathfile = ".\\galviria.dll";

		[DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
		public static extern void IM_InitSDK();

		/// <summary>
		/// Both arguments are raw pointers, so this declaration does no string conversion. The
		/// caller must place the strings in unmanaged memory, for example with the Marshal string
		/// helpers.
		/// </summary>
		[DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
		public static extern void IM_Login(System.IntPtr userid, System.IntPtr nickname);

		[DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
		public static extern void IM_JoinRoom(System.IntPtr roomid);

		[DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
		public static extern void IM_LeaveRoom();

		[DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
		public static extern void IM_GetRoomMessages(int count);

		/// <summary>
		/// By default, online_message is marshaled as a 4-byte Win32 BOOL. The int result is
		/// returned unchanged.
		/// </summary>
		[DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
		public static extern int IM_SendTextMessage(System.IntPtr message, bool online_message);

		/// <summary>
		/// The function pointer made from a delegate does not keep that delegate alive. The caller
		/// must hold a reference to it for as long as the library may call it, or the garbage
		/// collector can reclaim it.
		/// </summary>
		[DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
		public static extern void RegisterOnIMLogin(OnIMLoginCallback func_callback);

		[DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
		public static extern void RegisterOnIMJoinRoom(OnIMJoinRoomCallback func_callback);

		[DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
		public static extern void RegisterOnReceiveMessage(OnReceiveMessageCallback func_callback);

		[DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
		public static extern void RegisterOnGetRoomMessages(OnGetRoomMessagesCallback func_callback);

		[DllImport(dllpathfile, CallingConvention = CallingConvention.Cdecl)]
		public static extern void RegisterOnMemberJoin(OnMemberJoinCallback func_callback);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnIMLoginCallback(int errorCode);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnIMJoinRoomCallback(bool success);

		/// <summary>
		/// The message comes as a raw pointer with a separate len, so the handler must decode it
		/// into a string.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnReceiveMessageCallback(System.IntPtr message, int len);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnGetRoomMessagesCallback(int count, System.IntPtr msgList);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnMemberJoinCallback(System.IntPtr nickname, int len);
	}

	public class VenueUserHubCLI
    {
		public string sessionId;
		public string mediaType;
		public string nickname;
		public bool videoEnable;
		public bool audioEnable;
		public double x;
		public double y;
		public double w;
		public double h;
		public bool isAnchor;
		public bool isScreenShare;
		public bool enableDrag;
		public bool isSelf;
		public double width;
		public double height;
	}

	public class VenueDesktopCaptureSourceCLI
    {
		public System.IntPtr id;
		public string title;
		/// <summary>
		/// Bitmap implements IDisposable, so whoever holds this object is responsible for disposing
		/// it.
		/// </summary>
		public Bitmap screenshot;
    }

	public class VenueSceneLayoutTypeCLI
	{
		public int type;
		public string name;
	}

	public class VenueEventArgsCLI
	{
		public int code;
		public bool enable;
		public bool self;
		public string message;
		public string id;
	}

}
