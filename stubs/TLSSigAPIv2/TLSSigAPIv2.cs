// STAND-IN for the IM login signature library (not served by NuGet): signs a user's identifier
// for an app with the app's secret key. The signature is an HMAC-SHA256 over the signed fields;
// the fields and the signature are sent together as URL-safe base64 JSON.
using System;
using System.Security.Cryptography;
using System.Text;

public class TLSSigAPIv2
{
    private readonly int sdkappid;
    private readonly string key;

    public TLSSigAPIv2(int sdkappid, string key)
    {
        this.sdkappid = sdkappid;
        this.key = key;
    }

    /// <summary>A signature for identifier, valid for expire seconds from now.</summary>
    public string GenSig(string identifier, int expire)
    {
        long time = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string fields = "identifier:" + identifier + "\nsdkappid:" + sdkappid + "\ntime:" + time + "\nexpire:" + expire + "\n";
        string sig;
        using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
        {
            sig = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(fields)));
        }
        string json = string.Format("{{\"identifier\":\"{0}\",\"sdkappid\":{1},\"time\":{2},\"expire\":{3},\"sig\":\"{4}\"}}",
            identifier.Replace("\\", "\\\\").Replace("\"", "\\\""), sdkappid, time, expire, sig);
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
