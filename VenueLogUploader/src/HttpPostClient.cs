/*
 * Uploads a file to a configured HTTP endpoint as a multipart form and returns the response body
 * as text. The form carries a fixed "device" field and the file content under "files", named
 * logfile.txt. One method reads the whole file into memory first; the other streams it. Both block
 * on the async calls.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Net.Http;
using System.Configuration;

namespace VenueLogUploader
{
    class HttpPostClient
    {
        /// <summary>
        /// The appSettings value is used when that key exists; the built-in address only when it is
        /// absent.
        /// </summary>
        static readonly string url = ConfigurationManager.AppSettings["LogServiceUrl"] ?? "http://applog.example/saveFile";

        public static String PostLogFile(String filePath)
        {
            using (HttpClient client = new HttpClient())
            using (MultipartFormDataContent form = new MultipartFormDataContent())
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                form.Add(new StringContent("windows"), "device");

                byte[] buffer = new byte[fs.Length];
                int actualLen = fs.Read(buffer, 0, (int)(fs.Length));

                // An empty file, or a read returning no bytes, sends no request and yields an
                // empty string.
                if (actualLen == 0) { return ""; }

                form.Add(new ByteArrayContent(buffer), "files", "logfile.txt");
                // .Result blocks the caller until the response body is read. The status code is
                // not inspected, so any body the server returns comes back the same way.
                return client.PostAsync(url, form).Result.Content.ReadAsStringAsync().Result;
            }
        }

        public static String PostLogFileStreamed(String filePath)
        {
            using (HttpClient client = new HttpClient())
            using (MultipartFormDataContent form = new MultipartFormDataContent())
            {
                form.Add(new StringContent("windows"), "device");

                FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                // The stream is read while the request is sent, so the file is never held whole in
                // memory; disposing the form disposes its stream content and the file with it.
                form.Add(new StreamContent(fs), "files", "logfile.txt");
                // Unlike PostLogFile, an empty file is still posted here.
                return client.PostAsync(url, form).Result.Content.ReadAsStringAsync().Result;
            }
        }
    }
}
