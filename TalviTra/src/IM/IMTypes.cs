namespace TalviTra.IM
{
    /// <summary>
    /// Empty type with no members; it adds no state or behavior.
    /// </summary>
    class IMTypes
    {
    }
}

namespace TalviTra.IM
{
    /// <summary>
    /// The answer to an IM call: its code (0 is success), a description, its JSON result and the
    /// caller's data.
    /// </summary>
    public delegate void TIMCommCallback(int code, string desc, string json_params, System.IntPtr user_data);

    /// <summary>
    /// New messages, as received, and the caller's data.
    /// </summary>
    public delegate void TIMRecvNewMsgCallback(string json_msg_array, System.IntPtr user_data);
}
