// Stand-in for the cloud analysis service: an HTTP server on 127.0.0.1 that answers POST /v3.
// Run: mono AnalysisService.exe [port]   (port 8085 when none is given)
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AnalysisService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            Start(port);
            Console.WriteLine($"Analysis service stand-in listening on http://127.0.0.1:{port}/v3");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts serving on a background thread; stop it with the listener's Stop.</summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
            return listener;
        }

        static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                JObject reply;
                if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath.TrimEnd('/') == "/v3")
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        reply = Service.Handle(reader.ReadToEnd());
                else
                {
                    context.Response.StatusCode = 404;
                    reply = Service.Reply(1, "Only POST /v3 is served.", new JArray());
                }
                Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath}: status {reply["response"]["status"]} {reply["response"]["msg"]}");
                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString());
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
