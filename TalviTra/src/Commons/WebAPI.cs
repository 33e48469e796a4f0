using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;

namespace TalviTra.Commons
{ 
    /// <summary>
    /// Each route is appended to host as is, so it must begin with "/".
    /// </summary>
    public class ApiParams
    {
        /// <summary>
        /// 域名
        /// </summary>
        public static readonly string host = ConfigurationManager.AppSettings["ApiHost"] ?? "https://api-1.meeting-service.example/app/v1";

        


        /// <summary>
        /// /user/login
        /// </summary>
        public const string login = "/user/login";



        /// <summary>
        /// /user/sendRegisterCode
        /// </summary>
        public const string sendRegisterCode = "/user/sendRegisterCode";

        /// <summary>
        /// /user/register
        /// </summary>
        public const string register = "/user/register";

        /// <summary>
        /// /user/sendFindPwdCode
        /// </summary>
        public const string sendFindPwdCode = "/user/sendFindPwdCode";

        /// <summary>
        /// /user/findPwd
        /// </summary>
        public const string findPwd = "/user/findPwd";

        /// <summary>
        /// /user/getAppVersion
        /// </summary>
        public const string getAppVersion = "/user/getAppVersion";

        /// <summary>
        /// /user/getInfo
        /// </summary>
        public const string getInfo = "/user/getInfo";


        /// <summary>
        /// /user/sendMobileLoginCode
        /// </summary>
        public const string sendMobileLoginCode = "/user/sendMobileLoginCode";

        /// <summary>
        /// /user/mobileLogin
        /// </summary>
        public const string mobileLogin = "/user/mobileLogin";

        /// <summary>
        /// /user/updatePassword
        /// </summary>
        public const string updatePassword = "/user/updatePassword";

        /// <summary>
        /// /user/getConsumeList
        /// </summary>
        public const string getConsumeList = "/user/getConsumeList";


        /// <summary>
        /// /user/updateNickName
        /// </summary>
        public const string updateNickName = "/user/updateNickName";


        /// <summary>
        /// /user/updateAvatar
        /// </summary>
        public const string updateAvatar = "/user/updateAvatar";

        /// <summary>
        /// /im/idGenerate
        /// </summary>
        public const string idGenerate = "/im/idGenerate";



    }

    public class WebRequestHelper
    {
        /// <summary>
        /// Makes a blocking POST of data as a UTF-8 JSON body and returns the raw response text.
        /// Network failures and error statuses surface as exceptions from GetResponse, and nothing
        /// here catches them.
        /// </summary>
        public static string PostJson(string route, string data)
        {
            string api = ApiParams.host + route;
            WebRequest request = WebRequest.Create(api);

            request.Method = "POST";
            byte[] byteArray = Encoding.UTF8.GetBytes(data);

            request.ContentType = "application/json";

            // Must be the byte count, not the character count. The nickname "昵称" is 2 characters
            // but 6 UTF-8 bytes.
            request.ContentLength = byteArray.Length;
            // The body must be fully written and the stream closed before GetResponse is called.
            Stream newStream = request.GetRequestStream();
            newStream.Write(byteArray, 0, byteArray.Length);
            newStream.Close();

            WebResponse response = request.GetResponse();
            // The cast holds for the http and https hosts.
            Console.WriteLine(((HttpWebResponse)response).StatusDescription);

            string strResult = "";

            // Get the stream containing content returned by the server.
            using (newStream = response.GetResponseStream())
            {
                // Open the stream using a StreamReader for easy access.
                StreamReader reader = new StreamReader(newStream);
                // Read the content.
                strResult = reader.ReadToEnd();
                // Display the content.
                Console.WriteLine(strResult);
            }
            // Close the response.
            response.Close();
            return strResult;
        }

        /// <summary>
        /// Nested JSON objects and arrays come back as JObject and JArray values, and numbers come
        /// back as long or double, so callers must convert them.
        /// </summary>
        public static Dictionary<string, object> PostJson(string route, Dictionary<string, object> data)
        {
            string str = WebRequestHelper.PostJson(route, JsonConvert.SerializeObject(data));
            // With None, a "$type" key in the response stays plain data and is not treated as a
            // type directive.
            return JsonConvert.DeserializeObject<Dictionary<string, object>>(str, new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.None
            });

        }

    }
}
