using Newtonsoft.Json;

namespace TalviTra.Commons
{
    /// <summary>
    /// The meeting web service's calls that answer in typed form.
    /// </summary>
    public interface IVenueClient
    {
        VenueResp<string> IdGenerate(module.IMModule.IdGenerateReq req);
    }

    /// <summary>
    /// A service answer: its code ("200" is success), message and data.
    /// </summary>
    public class VenueResp<T>
    {
        public string code { get; set; }
        public string message { get; set; }
        public T data { get; set; }
    }

    /// <summary>
    /// Gives the client of the service that the configuration names (ApiParams.host).
    /// </summary>
    public static class APIFactory<T> where T : class
    {
        public static T GetAPIFromConfig()
        {
            return new VenueClient() as T;
        }
    }

    internal class VenueClient : IVenueClient
    {
        public VenueResp<string> IdGenerate(module.IMModule.IdGenerateReq req)
        {
            return JsonConvert.DeserializeObject<VenueResp<string>>(WebRequestHelper.PostJson(ApiParams.idGenerate, JsonConvert.SerializeObject(req)));
        }
    }
}
