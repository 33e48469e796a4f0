namespace TalviTra.module.UserAuth
{
    /// <summary>
    /// What the sign-in answer says about the user.
    /// </summary>
    public class TokenKeepResp
    {
        public string username { get; set; }
    }
}

namespace TalviTra.module.IMModule
{
    /// <summary>
    /// Asks the service for the IM identifier of a user.
    /// </summary>
    public class IdGenerateReq
    {
        public string username { get; set; }
    }
}
