using System;
using GalviRiaCLI;

namespace TalviTra.IM
{
    /// <summary>
    /// The program's IM calls, carried by the engine's IM (VenueIM).
    /// </summary>
    public static class IMHelper
    {
        /// <summary>
        /// Starts the engine's IM; the app id and configuration are the engine's own, so both are
        /// unused. Returns 0.
        /// </summary>
        public static int TIMInit(long sdkAppId, string jsonConfig)
        {
            VenueIM.Instance.InitSDK();
            return 0;
        }

        /// <summary>
        /// Each message received is handed to callback.
        /// </summary>
        public static void TIMAddRecvNewMsgCallback(TIMRecvNewMsgCallback callback)
        {
            if (callback != null)
            {
                VenueIM.Instance.onReceiveMessage += message => callback(message, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Logs identifier in to the IM; callback gets the engine's answer once. The engine's IM
        /// signs users in by identifier, so userSig is not passed on.
        /// </summary>
        public static int TIMLogin(string identifier, string userSig, TIMCommCallback callback)
        {
            OnIMLoginEvent answered = null;
            answered = code =>
            {
                VenueIM.Instance.onIMLogin -= answered;
                callback?.Invoke(code, code == 0 ? "OK" : "IM login failed", "", IntPtr.Zero);
            };
            VenueIM.Instance.onIMLogin += answered;
            VenueIM.Instance.Login(identifier, identifier);
            return 0;
        }
    }
}
