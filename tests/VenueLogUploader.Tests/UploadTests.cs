/*
 * Tests for the log uploader against an HTTP service on port 18931, started by a class fixture.
 * The service stores uploads in a folder with a fresh GUID name, and the fixture deletes that
 * folder afterwards. Each test writes a temp log, uploads it through Main or the streamed or plain
 * post, and compares the stored bytes, named by the reply's "file" field, with the original. It
 * then checks that the log's handle was released.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VenueLogUploader.Tests
{
    public class LogServiceFixture : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "venuelogs-" + Guid.NewGuid().ToString("N"));
        readonly HttpListener listener;
        public LogServiceFixture() { listener = VenueServices.Program.Start(18931, Folder); }
        public void Dispose() { listener.Stop(); Directory.Delete(Folder, true); }
    }

    public class UploadTests : IClassFixture<LogServiceFixture>
    {
        readonly LogServiceFixture service;
        public UploadTests(LogServiceFixture service) { this.service = service; }

        static string WriteLog(int size)
        {
            string path = Path.GetTempFileName();
            // Each byte is i * 7 truncated, so for example i = 37 gives 259, stored as 3. The
            // content varies, so a misordered or short upload shows up.
            File.WriteAllBytes(path, Enumerable.Range(0, size).Select(i => (byte)(i * 7)).ToArray());
            return path;
        }

        byte[] Stored(string reply)
        {
            return File.ReadAllBytes(Path.Combine(service.Folder, (string)JObject.Parse(reply)["file"]));
        }

        [Fact]
        public void MainUploadsTheFileAndPrintsTheReply()
        {
            string path = WriteLog(1000);
            var output = new StringWriter();
            TextWriter old = Console.Out;
            Console.SetOut(output);
            try
            {
                // The argument array is wrapped in object[] so that it reaches Main as its single
                // parameter. The cast assumes Main returns int.
                int code = (int)typeof(HttpPostClient).Assembly.EntryPoint.Invoke(null, new object[] { new[] { path } });
                Assert.Equal(0, code);
            }
            finally { Console.SetOut(old); }
            string reply = output.ToString().Trim();
            Assert.Equal("windows", (string)JObject.Parse(reply)["device"]);
            Assert.Equal(File.ReadAllBytes(path), Stored(reply));
            Released(path);
        }

        /// <summary>The upload lets go of the log, so the client can write it again.</summary>
        static void Released(string path)
        {
            // Opening with FileShare.None throws if the uploader still holds any handle on the
            // file.
            new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void MainWithoutArgumentFails()
        {
            Assert.Equal(1, (int)typeof(HttpPostClient).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
        }

        [Fact]
        public void StreamedUploadStoresTheWholeFile()
        {
            // 300 * 1024 is 307200 bytes, and the reply's "bytes" count must match it exactly.
            string path = WriteLog(300 * 1024);
            string reply = HttpPostClient.PostLogFileStreamed(path);
            Assert.Equal(300 * 1024, (int)JObject.Parse(reply)["bytes"]);
            Assert.Equal(File.ReadAllBytes(path), Stored(reply));
            Released(path);
        }

        [Fact]
        public void EmptyFileIsNotUploaded()
        {
            int before = Directory.GetFiles(service.Folder).Length;
            string path = WriteLog(0);
            // An empty log returns an empty reply, and no new file appears in the folder.
            Assert.Equal("", HttpPostClient.PostLogFile(path));
            Assert.Equal(before, Directory.GetFiles(service.Folder).Length);
            Released(path);
        }
    }
}
