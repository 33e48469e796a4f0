// STAND-IN: serves, on 127.0.0.1, the outside web services the program talks to, so that it can
// run here: the log service that VenueLogUploader posts to (LogService.cs) and the meeting web
// service that TalviTra's account pages call (MeetingService.cs).
// Usage: VenueServices.exe <port> <folder>   (the folder receives the uploaded log files; the
// meeting service answers under any prefix, e.g. http://127.0.0.1:<port>/app/v1/user/login)
using System;
using System.Net;
using System.Text;

namespace VenueServices
{
    public class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: VenueServices <port> <folder>");
                return 1;
            }
            HttpListener listener = Start(int.Parse(args[0]), args[1]);
            Console.WriteLine("listening on " + string.Join(" ", listener.Prefixes));
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);   // until Ctrl+C
            return 0;
        }

        /// <summary>Starts serving on 127.0.0.1:port in the background and returns the listener.</summary>
        public static HttpListener Start(int port, string folder)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var services = Tuple.Create(listener, new LogService(folder), new MeetingService());
            listener.BeginGetContext(OnContext, services);
            return listener;
        }

        static void OnContext(IAsyncResult ar)
        {
            var state = (Tuple<HttpListener, LogService, MeetingService>)ar.AsyncState;
            HttpListenerContext context;
            try
            {
                context = state.Item1.EndGetContext(ar);
                state.Item1.BeginGetContext(OnContext, state);
            }
            catch (Exception) { return; }   // stopped
            int status = 404;
            string reply = "{\"error\":\"not found\"}";
            if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/saveFile")
            {
                status = state.Item2.SaveFile(context.Request, out reply);
            }
            else if (context.Request.HttpMethod == "POST")
            {
                string request = new System.IO.StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string answer = state.Item3.Handle(context.Request.Url.AbsolutePath, request);
                if (answer != null)
                {
                    status = 200;
                    reply = answer;
                }
            }
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
