// STAND-IN for the meeting web service's account routes (/user/...) and its IM id generator
// (/im/idGenerate). Users live in memory; a verification code is kept per phone number and
// printed on this program's console, which stands in for the SMS.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VenueServices
{
    public class MeetingService
    {
        readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
        readonly Dictionary<string, string> codes = new Dictionary<string, string>();
        readonly Random random = new Random();

        /// <summary>Answers the route the path ends with; null for a route it does not serve.</summary>
        public string Handle(string path, string body)
        {
            JObject req = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);
            string mobile = (string)req["mobile"];
            lock (passwords)
            {
                if (path.EndsWith("/user/login"))
                {
                    string username = (string)req["username"];
                    if (username == null || !passwords.ContainsKey(username) || passwords[username] != (string)req["password"])
                    {
                        return JsonConvert.SerializeObject(new { code = 1, msg = "用户名或密码错误" });
                    }
                    return JsonConvert.SerializeObject(new { code = 0, msg = "登录成功", data = new { username } });
                }
                if (path.EndsWith("/user/sendRegisterCode"))
                {
                    return passwords.ContainsKey(mobile ?? "") ? Answer("400", "该手机号已注册") : SendCode(mobile);
                }
                if (path.EndsWith("/user/sendMobileLoginCode") || path.EndsWith("/user/sendFindPwdCode"))
                {
                    return passwords.ContainsKey(mobile ?? "") ? SendCode(mobile) : Answer("404", "该手机号未注册");
                }
                if (path.EndsWith("/user/register") || path.EndsWith("/user/findPwd"))
                {
                    if (!UseCode(mobile, (string)req["code"]))
                    {
                        return Answer("400", "验证码错误");
                    }
                    passwords[mobile] = (string)req["password"];
                    return Answer("200", path.EndsWith("/user/register") ? "注册成功" : "密码已重置");
                }
                if (path.EndsWith("/user/mobileLogin"))
                {
                    return UseCode(mobile, (string)req["code"]) ? Answer("200", "登录成功") : Answer("400", "验证码错误");
                }
                if (path.EndsWith("/im/idGenerate"))
                {
                    string username = (string)req["username"];
                    if (username == null || !passwords.ContainsKey(username))
                    {
                        return Answer("404", "用户不存在");
                    }
                    return JsonConvert.SerializeObject(new { code = "200", message = "OK", data = "im_" + username });
                }
            }
            return null;
        }

        static string Answer(string code, string message)
        {
            return JsonConvert.SerializeObject(new { code, message });
        }

        string SendCode(string mobile)
        {
            if (string.IsNullOrEmpty(mobile))
            {
                return Answer("400", "请输入手机号");
            }
            string code = random.Next(100000, 1000000).ToString();
            codes[mobile] = code;
            Console.WriteLine("[SMS] " + mobile + ": " + code);
            return Answer("200", "验证码已发送");
        }

        /// <summary>A code is good for one use.</summary>
        bool UseCode(string mobile, string code)
        {
            if (mobile == null || !codes.ContainsKey(mobile) || codes[mobile] != code)
            {
                return false;
            }
            codes.Remove(mobile);
            return true;
        }
    }
}
