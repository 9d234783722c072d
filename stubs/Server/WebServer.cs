// Stand-in of the game's web server (not its code): HTTP on loopback, one handler per address that the
// client builds; each answer is computed from the store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace StandIn
{
    public class WebRequest
    {
        public string Path;
        /// <summary>The query string and a form body, merged.</summary>
        public Dictionary<string, string> Args = new Dictionary<string, string>();
        public byte[] Body;
        public string this[string key] => Args.TryGetValue(key, out var v) ? v : null;
        public int Int(string key, int fallback = 0) => int.TryParse(this[key], out var v) ? v : fallback;
    }

    public class WebServer
    {
        readonly Dictionary<string, Func<WebRequest, object>> routes = new Dictionary<string, Func<WebRequest, object>>();
        readonly object dispatchLock;
        HttpListener listener;
        public int Port { get; private set; }
        public Action<string> Log = Console.WriteLine;

        public WebServer(object dispatchLock) { this.dispatchLock = dispatchLock; }

        /// <summary>A handler returns a string (sent as UTF-8 JSON or text), bytes, or null for 404.</summary>
        public void On(string path, Func<WebRequest, object> handler) => routes[path] = handler;

        public void Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Stop() => listener?.Close();

        void Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => { try { Answer(ctx); } catch (Exception) { } });
            }
        }

        static void Parse(string text, Dictionary<string, string> into)
        {
            foreach (var pair in text.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                into[k] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            var req = new WebRequest { Path = ctx.Request.Url.AbsolutePath };
            Parse(ctx.Request.Url.Query, req.Args);
            using (var ms = new MemoryStream()) { ctx.Request.InputStream.CopyTo(ms); req.Body = ms.ToArray(); }
            if ((ctx.Request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded")) Parse(Encoding.UTF8.GetString(req.Body), req.Args);
            object result = null;
            try
            {
                if (routes.TryGetValue(req.Path, out var handler)) lock (dispatchLock) result = handler(req);
                else Log("no web handler for " + req.Path);
            }
            catch (Exception e) { Log("error in " + req.Path + ": " + e); ctx.Response.StatusCode = 500; }
            byte[] data = result is byte[] b ? b : result is string s ? Encoding.UTF8.GetBytes(s) : null;
            if (data == null && ctx.Response.StatusCode == 200) ctx.Response.StatusCode = 404;
            data ??= new byte[0];
            if (result is string) ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = data.Length;
            try { ctx.Response.OutputStream.Write(data, 0, data.Length); ctx.Response.Close(); } catch (Exception) { }
        }
    }
}
