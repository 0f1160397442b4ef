// Stand-in for the TelraRix analytics server: listens on a loopback port, accepts an event posted with the right
// project and key (the "Project" and "Key" headers), refuses one without them, and hands on each accepted event's JSON.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace TelraRixReceiver
{
    public sealed class Receiver : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string project;
        private readonly string key;
        private readonly Action<string> accepted;

        public Receiver(int port, string project, string key, Action<string> accepted)
        {
            this.project = project;
            this.key = key;
            this.accepted = accepted;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // closed
                var request = context.Request;
                string body = new StreamReader(request.InputStream, request.ContentEncoding).ReadToEnd();
                bool ok = request.HttpMethod == "POST" && request.Headers["Project"] == project && request.Headers["Key"] == key;
                if (ok) accepted(body);
                context.Response.StatusCode = ok ? 200 : 403;
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
