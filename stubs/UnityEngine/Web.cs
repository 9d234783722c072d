// Stand-in of the Unity engine (not Unity's code): WWW and UnityWebRequest over real HTTP (and file://
// reads), done on a worker thread and polled by the coroutine that yields them. Only this machine is
// reached: another host's address, https://BUCKET.DOMAIN/PATH, is read from the object that the OSS
// replacement keeps in that bucket (persistentDataPath/oss/BUCKET/PATH) or fails as unresolved. Ping
// answers from the stand-in's device state and sends nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    static class Http
    {
        /// <summary>
        /// Redirects are not followed in this stub because AllowAutoRedirect is off, so a 3xx
        /// answer comes back with an error set. Unity's WWW follows redirects.
        /// </summary>
        internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>Fetches url (GET, or POST when a body is given); returns body, error, status and headers.</summary>
        internal static async Task<(byte[] body, string error, long code, Dictionary<string, string> headers)> Fetch(
            string url, string method, byte[] body, Dictionary<string, string> headers)
        {
            var h = new Dictionary<string, string>();
            try
            {
                if (url.StartsWith("file://") || (!url.Contains("://") && File.Exists(url)))
                {
                    var path = url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : url;
                    return File.Exists(path) ? (File.ReadAllBytes(path), null, 200L, h) : (new byte[0], "Couldn't open file " + path, 404L, h);
                }
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !uri.IsLoopback)
                {
                    var kept = uri == null ? null : Path.Combine(Application.persistentDataPath, "oss", uri.Host.Split('.')[0], Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
                    return kept != null && File.Exists(kept) ? (File.ReadAllBytes(kept), null, 200L, h) : (new byte[0], "Cannot resolve destination host: only this machine is reached", 0L, h);
                }
                var req = new HttpRequestMessage(new HttpMethod(method ?? (body != null ? "POST" : "GET")), url);
                if (body != null)
                {
                    req.Content = new ByteArrayContent(body);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var kv in headers)
                        if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(kv.Key);
                            req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                        }
                using var resp = await Client.SendAsync(req);
                var data = await resp.Content.ReadAsByteArrayAsync();
                foreach (var kv in resp.Headers.Concat(resp.Content.Headers)) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
                h["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                return (data, resp.IsSuccessStatusCode ? null : (int)resp.StatusCode + " " + resp.ReasonPhrase, (long)resp.StatusCode, h);
            }
            catch (Exception e)
            {
                return (new byte[0], e.InnerException?.Message ?? e.Message, 0L, h);
            }
        }
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "----stand-in-" + Guid.NewGuid().ToString("N");
        public void AddField(string fieldName, string value) => fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        bool Multipart => fields.Any(f => f.file != null);
        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = Multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"
        };
        public byte[] data
        {
            get
            {
                if (!Multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.data)))));
                var s = new MemoryStream();
                void W(string t) { var b = Encoding.UTF8.GetBytes(t); s.Write(b, 0, b.Length); }
                foreach (var f in fields)
                {
                    W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"");
                    if (f.file != null) W("; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime);
                    W("\r\n\r\n");
                    s.Write(f.data, 0, f.data.Length);
                    W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return s.ToArray();
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<(byte[] body, string error, long code, Dictionary<string, string> headers)> task;
        public string url { get; }
        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Task.Run(() => Http.Fetch(url, null, postData, headers));
        }
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Progress in this stub stays at 0 until completion and then becomes 1. In Unity it rises
        /// through the download.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error => isDone ? task.Result.error : null;
        public byte[] bytes => isDone ? task.Result.body : new byte[0];
        public int size => bytes.Length;
        public string text => isDone ? Encoding.UTF8.GetString(task.Result.body) : "";
        public Dictionary<string, string> responseHeaders => isDone ? task.Result.headers : new Dictionary<string, string>();
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
        /// <summary>
        /// Dispose does nothing in this stub, so an unfinished request keeps running. Unity's
        /// Dispose aborts the request and frees it.
        /// </summary>
        public void Dispose() { }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
        /// <summary>
        /// The encoding argument is ignored here and the text is always decoded as UTF-8. Unity
        /// decodes with the encoding it is given.
        /// </summary>
        public static string UnEscapeURL(string s, Encoding e) => UnEscapeURL(s);
    }

    /// <summary>Answers with the round-trip time that the device state gives (Ping.Answer) on a later frame than it is made,
    /// and sends nothing; -1, a time-out, never answers.</summary>
    public sealed class Ping
    {
        public static int Answer { get; set; } = 40;
        public Ping(string address) { ip = address; }
        public string ip { get; }
        readonly int frame = Time.frameCount;
        public bool isDone => Answer >= 0 && Time.frameCount > frame;
        public int time => Answer;
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Sends nothing; kept so that the program's `using UnityEngine.Networking` resolves.</summary>
    public class UnityWebRequest { }
}
