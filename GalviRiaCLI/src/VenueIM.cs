/*
 * Wraps a native chat library behind one shared VenueIM object. Outgoing calls turn .NET strings
 * into zero-terminated UTF-8 buffers that live only for the duration of each native call. Incoming
 * native events land in private callback methods, which decode the UTF-8 pointers back into
 * strings and pass them to the public delegate fields. InitSDK has to run first, because it is the
 * only caller of RegisterDllCallbacks, so no onX field can fire before it. The callback delegates
 * handed to native code are held in instance fields of the static singleton, which keeps them
 * reachable while native code may still call them.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GalviRiaCLI
{
    //delegate callback for eventhandler
    public delegate void OnIMLoginEvent(int errorCode);
    public delegate void OnIMJoinRoomEvent(bool success);
    public delegate void OnReceiveMessageEvent(string message);
    public delegate void OnGetRoomMessagesEvent(List<string> msgList);
    public delegate void OnMemberJoinEvent(string nickname);

    public class VenueIM
    {
        //functions:
        public static VenueIM Instance { get { return m_instance; } }

        public void InitSDK()
        {
            VenueIMImport.IM_InitSDK();
            // Calling InitSDK again registers fresh delegates and replaces the ones held in the
            // fields.
            RegisterDllCallbacks();
        }

        public void Login(string userid, string nickname)
        {
            IntPtr userid_ptr = GetPtrFromSystemString(userid);   //must free mem
            IntPtr nickname_ptr = GetPtrFromSystemString(nickname);
            VenueIMImport.IM_Login(userid_ptr, nickname_ptr);
            // The buffers are released only after IM_Login returns, so they are valid for the
            // whole native call and not beyond it.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(userid_ptr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(nickname_ptr);
        }
        public void JoinRoom(string roomid)
        {
            IntPtr roomid_ptr = GetPtrFromSystemString(roomid);
            VenueIMImport.IM_JoinRoom(roomid_ptr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(roomid_ptr);
        }
        public void LeaveRoom()
        {
            VenueIMImport.IM_LeaveRoom();
        }

        public void GetRoomMessages(int count)
        {
            VenueIMImport.IM_GetRoomMessages(count);
        }

        public bool SendTextMessage(string message, bool online_message)
        {
            IntPtr message_ptr = GetPtrFromSystemString(message);
            // The native result goes through Convert.ToBoolean, so for a numeric result any
            // non-zero value counts as success.
            bool success = Convert.ToBoolean(VenueIMImport.IM_SendTextMessage(message_ptr, online_message));
            System.Runtime.InteropServices.Marshal.FreeHGlobal(message_ptr);
            return success;
        }

        /// <summary>
        /// This copies the UTF-8 bytes the native side wrote, so they come through unchanged. It
        /// stops at the first zero byte.
        /// </summary>
        private static System.String GetUtf8StringFromPtr(IntPtr ptr)
        {
            // NULL-terminator
            int utf8len = 0;
            // For the bytes 'h', 'i', 0 the loop ends with utf8len = 2, and the overload then
            // decodes just those two bytes. ptr must point at a zero-terminated buffer.
            while (System.Runtime.InteropServices.Marshal.ReadByte(ptr, utf8len) != 0)
            {
                utf8len++;
            }
            return GetUtf8StringFromPtr(ptr, utf8len);
        }

        /// <summary>
        /// len counts bytes: exactly len bytes are copied and decoded as UTF-8.
        /// </summary>
        private static System.String GetUtf8StringFromPtr(IntPtr ptr, int len)
        {
            // Copy to a byte array
            byte[] utf8Bytes = new byte[len];
            // A len of zero yields an empty array and an empty string. A negative len fails when
            // the array is allocated.
            System.Runtime.InteropServices.Marshal.Copy(ptr, utf8Bytes, 0, len);
            // utf8
            return System.Text.Encoding.UTF8.GetString(utf8Bytes, 0, len);
        }

        private static IntPtr GetPtrFromSystemString(string str)
        {
            IntPtr ret = IntPtr.Zero;
            // Example: "héllo" encodes to 6 bytes because é takes two, so 7 bytes are allocated
            // and offset 6 gets the terminator. The caller owns the buffer and must release it
            // with Marshal.FreeHGlobal, as Login, JoinRoom and SendTextMessage do. A null str
            // throws here, before any allocation.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);

            ret = System.Runtime.InteropServices.Marshal.AllocHGlobal(bytes.Length + 1); //Allocate a byte
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, ret, bytes.Length);
            System.Runtime.InteropServices.Marshal.WriteByte(ret, bytes.Length, 0);  //write to position of byte
            return ret;
        }

        /// <summary>
        /// Created by the static field initializer, so every use of Instance reaches this one
        /// object and its delegate fields.
        /// </summary>
        private static VenueIM m_instance = new VenueIM();

        /// <summary>
        /// Assigning a field with = replaces any earlier handler, while += chains several. A field
        /// stays null until a handler is set, and the callbacks below skip null fields.
        /// </summary>
        public OnIMLoginEvent onIMLogin;
        public OnIMJoinRoomEvent onIMJoinRoom;
        public OnReceiveMessageEvent onReceiveMessage;
        public OnGetRoomMessagesEvent onGetRoomMessages;
        public OnMemberJoinEvent onMemberJoin;

        void OnIMLoginCallback(int errorCode)
        {
            if(onIMLogin != null)
            {
                onIMLogin(errorCode);
            }
        }
        void OnIMJoinRoomCallback(bool success)
        {
            if (onIMJoinRoom != null)
            {
                onIMJoinRoom(success);
            }
        }
        void OnReceiveMessageCallback(IntPtr message, int len)
        {
            if(onReceiveMessage != null)
            {
                // The native side supplies a byte length, so exactly len bytes are decoded instead
                // of scanning for a terminator.
                onReceiveMessage(GetUtf8StringFromPtr(message, len));
            }
        }
        void OnGetRoomMessagesCallback(int count, IntPtr msgList)
        {
            if (onGetRoomMessages != null)
            {
                // Decoding runs only when a handler is attached, so with no subscriber the native
                // array is never read.
                List<string> list = new List<string> ();
                // msgList holds count addresses, each read as an 8-byte Int64 and then treated as
                // a zero-terminated UTF-8 string. For count = 3 the Copy reads 24 bytes. count = 0
                // still delivers an empty list.
                System.Int64[] ptrValues = new System.Int64[count];
                System.Runtime.InteropServices.Marshal.Copy(msgList, ptrValues, 0, count);
                for (int i = 0; i < count; ++i)
                {
                    string message = GetUtf8StringFromPtr(new System.IntPtr(ptrValues[i]));
                    list.Add(message);
                }
                onGetRoomMessages(list);
            }
        }
        void OnMemberJoinCallback(IntPtr nickname, int len)
        {
            if (onMemberJoin != null)
            {
                onMemberJoin(GetUtf8StringFromPtr(nickname, len));
            }
        }

        //private data:
        VenueIMImport.OnIMLoginCallback imLoginCb;
        VenueIMImport.OnIMJoinRoomCallback imJoinroomCb;
        VenueIMImport.OnReceiveMessageCallback imrecvMsgCb;
        VenueIMImport.OnGetRoomMessagesCallback imGetRmMsgCb;
        VenueIMImport.OnMemberJoinCallback imMemberJoinCb;

        /// <summary>
        /// Each method group is stored in a field first, and that field is what gets registered.
        /// The delegate handed to native code therefore stays referenced by the singleton instead
        /// of being a temporary the collector could reclaim.
        /// </summary>
        void RegisterDllCallbacks()
        {
            imLoginCb = OnIMLoginCallback;
            VenueIMImport.RegisterOnIMLogin(imLoginCb);

            imJoinroomCb = OnIMJoinRoomCallback;
            VenueIMImport.RegisterOnIMJoinRoom(imJoinroomCb);

            imrecvMsgCb = OnReceiveMessageCallback;
            VenueIMImport.RegisterOnReceiveMessage(imrecvMsgCb);
            
            imGetRmMsgCb = OnGetRoomMessagesCallback;
            VenueIMImport.RegisterOnGetRoomMessages(imGetRmMsgCb);

            imMemberJoinCb = OnMemberJoinCallback;
            VenueIMImport.RegisterOnMemberJoin(imMemberJoinCb);
        }

    }
}
