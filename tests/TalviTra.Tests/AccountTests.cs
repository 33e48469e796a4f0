/*
 * Account tests that run against an HTTP service started in this process by a class fixture, on
 * port 18932 with its data under the temp folder, and stopped when the class finishes. Requests go
 * as JSON dictionaries through WebRequestHelper.PostJson or through the typed client from
 * APIFactory. The service prints each verification code to the console, so SendCode captures
 * Console.Out around the request and reads the code back. Register chains that code into a
 * registration. The tests share one service, so each one uses its own mobile number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using TalviTra.Commons;
using Xunit;

namespace TalviTra.Tests
{
    public class MeetingServiceFixture : IDisposable
    {
        readonly HttpListener listener = VenueServices.Program.Start(18932, Path.Combine(Path.GetTempPath(), "venue-tests"));
        public void Dispose() { listener.Stop(); }
    }

    /// <summary>The account pages' calls, through WebRequestHelper and the API client, on the stand-in.</summary>
    public class AccountTests : IClassFixture<MeetingServiceFixture>
    {
        /// <summary>
        /// Pairs alternate key and value, so Post(r, "mobile", "1", "code", "2") sends {mobile:
        /// "1", code: "2"}. An odd count throws at pairs[i + 1], a non-string key fails the cast,
        /// and a repeated key keeps its last value.
        /// </summary>
        static Dictionary<string, object> Post(string route, params object[] pairs)
        {
            var data = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                data[(string)pairs[i]] = pairs[i + 1];
            }
            return WebRequestHelper.PostJson(route, data);
        }

        /// <summary>Asks for a code and reads it from the stand-in's console, as from the SMS.</summary>
        static string SendCode(string route, string mobile)
        {
            var console = new StringWriter();
            TextWriter old = Console.Out;
            // The code is printed while the request runs, so the writer has to be swapped in
            // before the post. The finally restores it even when the assertion fails.
            Console.SetOut(console);
            try
            {
                Assert.Equal("200", Post(route, "mobile", mobile)["code"].ToString());
            }
            finally { Console.SetOut(old); }
            // When no line matches, Groups[1].Value is empty and the caller posts an empty code.
            return Regex.Match(console.ToString(), @"\[SMS\] " + mobile + @": (\d+)").Groups[1].Value;
        }

        static string Register(string mobile, string password)
        {
            string code = SendCode(ApiParams.sendRegisterCode, mobile);
            return Post(ApiParams.register, "mobile", mobile, "code", code, "password", password)["code"].ToString();
        }

        [Fact]
        public void RegisterThenSignInByPasswordAndBySmsCode()
        {
            Assert.Equal("200", Register("13800000001", "pw1"));
            // Login reports success as a numeric 0, while registration and the code routes report
            // the string "200".
            var r = Post(ApiParams.login, "username", "13800000001", "password", "pw1");
            Assert.Equal(0, Convert.ToInt32(r["code"]));
            // The data field arrives as a JObject, so it is converted to TokenKeepResp to read the
            // username.
            Assert.Equal("13800000001", ((Newtonsoft.Json.Linq.JObject)r["data"]).ToObject<module.UserAuth.TokenKeepResp>().username);
            string code = SendCode(ApiParams.sendMobileLoginCode, "13800000001");
            Assert.Equal("200", Post(ApiParams.mobileLogin, "mobile", "13800000001", "code", code)["code"].ToString());
        }

        [Fact]
        public void WrongCodeAndWrongPasswordAreRefused()
        {
            // A code is requested first, so the refusal comes from the wrong code rather than from
            // having none.
            SendCode(ApiParams.sendRegisterCode, "13800000002");
            var r = Post(ApiParams.register, "mobile", "13800000002", "code", "000000", "password", "pw");
            Assert.Equal("400", r["code"].ToString());
            // Registration puts its error text under "message", and login puts it under "msg".
            Assert.Equal("验证码错误", r["message"]);
            Assert.Equal("200", Register("13800000003", "pw3"));
            r = Post(ApiParams.login, "username", "13800000003", "password", "wrong");
            Assert.NotEqual(0, Convert.ToInt32(r["code"]));
            Assert.Equal("用户名或密码错误", r["msg"]);
        }

        [Fact]
        public void RecoveredPasswordSignsIn()
        {
            Assert.Equal("200", Register("13800000004", "old"));
            string code = SendCode(ApiParams.sendFindPwdCode, "13800000004");
            Assert.Equal("200", Post(ApiParams.findPwd, "mobile", "13800000004", "code", code, "password", "new")["code"].ToString());
            // After recovery the old password no longer signs in.
            Assert.NotEqual(0, Convert.ToInt32(Post(ApiParams.login, "username", "13800000004", "password", "old")["code"]));
            Assert.Equal(0, Convert.ToInt32(Post(ApiParams.login, "username", "13800000004", "password", "new")["code"]));
        }

        [Fact]
        public void IdGenerateAnswersForTheSignedInUser()
        {
            Assert.Equal("200", Register("13800000005", "pw5"));
            var api = APIFactory<IVenueClient>.GetAPIFromConfig();
            var idr = api.IdGenerate(new module.IMModule.IdGenerateReq { username = "13800000005" });
            // The generated id is the username prefixed with "im_". An unknown user yields null
            // data instead of an error.
            Assert.Equal("im_13800000005", idr.data);
            Assert.Null(api.IdGenerate(new module.IMModule.IdGenerateReq { username = "nobody" }).data);
        }
    }
}
