// STAND-IN for the log service: takes the multipart upload on /saveFile (a "device" field and
// the file part "files") and stores the file's bytes under the folder it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace VenueServices
{
    public class LogService
    {
        readonly string folder;
        int count;

        public LogService(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        /// <summary>Stores the uploaded file; returns the HTTP status and the JSON reply.</summary>
        public int SaveFile(HttpListenerRequest request, out string reply)
        {
            Match m = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)\"?");
            byte[] body;
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string device = null, fileName = null;
            byte[] file = null;
            if (m.Success)
            {
                foreach (var part in SplitParts(body, Encoding.ASCII.GetBytes("--" + m.Groups[1].Value)))
                {
                    string name = Regex.Match(part.Key, "name=\"?([^\";\r\n]+)\"?").Groups[1].Value;
                    Match fn = Regex.Match(part.Key, "filename=\"?([^\";\r\n]+)\"?");
                    if (name == "device") device = Encoding.UTF8.GetString(part.Value);
                    else if (name == "files" && fn.Success) { fileName = Path.GetFileName(fn.Groups[1].Value); file = part.Value; }
                }
            }
            if (file == null)
            {
                reply = "{\"error\":\"no file part 'files'\"}";
                return 400;
            }
            string stored = string.Format("{0}_{1:yyyyMMddHHmmss}_{2}_{3}", device ?? "unknown", DateTime.Now, ++count, fileName);
            File.WriteAllBytes(Path.Combine(folder, stored), file);
            reply = string.Format("{{\"device\":\"{0}\",\"file\":\"{1}\",\"bytes\":{2}}}", device, stored, file.Length);
            return 200;
        }

        /// <summary>Splits a multipart body into (headers, content) pairs.</summary>
        static IEnumerable<KeyValuePair<string, byte[]>> SplitParts(byte[] body, byte[] boundary)
        {
            int start = IndexOf(body, boundary, 0);
            while (start >= 0)
            {
                int headersStart = start + boundary.Length + 2;           // past the boundary's CRLF
                int next = IndexOf(body, boundary, headersStart);
                int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headersStart);
                if (next < 0 || headersEnd < 0 || headersEnd > next) yield break;
                int contentStart = headersEnd + 4, contentEnd = next - 2;  // the CRLF before the boundary
                byte[] content = new byte[Math.Max(0, contentEnd - contentStart)];
                Array.Copy(body, contentStart, content, 0, content.Length);
                yield return new KeyValuePair<string, byte[]>(Encoding.UTF8.GetString(body, headersStart, headersEnd - headersStart), content);
                start = next;
            }
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }
}
