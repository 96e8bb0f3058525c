// Stand-in for Unity's WWW and UnityEngine.Networking (UnityWebRequest, DownloadHandler): real HTTP via System.Net.Http.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // One finished exchange: status, body, headers, or the transport failure.
    internal sealed class HttpReply
    {
        public int Code; public string Reason, Failure, StatusLine;
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
    }

    internal static class Http
    {
        // One shared client; cookies are the scripts' business (they send and save "Cookie" themselves).
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, UseProxy = false })
        { Timeout = TimeSpan.FromSeconds(60) };

        internal static HttpRequestMessage Request(HttpMethod method, string url, byte[] body)
        {
            var req = new HttpRequestMessage(method, url);
            if (body != null)
            {
                req.Content = new ByteArrayContent(body);
                req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            return req;
        }

        // Headers go out as given, empty values included; content headers (Content-Type...) go on the body.
        internal static void SetHeader(HttpRequestMessage req, string name, string value)
        {
            value = value ?? "";
            if (req.Content != null && name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
            {
                req.Content.Headers.Remove(name);
                if (req.Content.Headers.TryAddWithoutValidation(name, value)) return;
            }
            req.Headers.Remove(name);
            req.Headers.TryAddWithoutValidation(name, value);
        }

        // Runs the request on the thread pool and hands the reply to done (on that thread). Counts in Host.OpenRequests.
        internal static void Start(Func<HttpRequestMessage> make, Action<HttpReply> done)
        {
            Interlocked.Increment(ref Host.OpenRequests);
            Task.Run(async () =>
            {
                var r = new HttpReply();
                try
                {
                    using (var req = make())
                    using (var resp = await client.SendAsync(req).ConfigureAwait(false))
                    {
                        r.Code = (int)resp.StatusCode;
                        r.Reason = resp.ReasonPhrase ?? "";
                        r.StatusLine = "HTTP/" + resp.Version.ToString(2) + " " + r.Code + " " + r.Reason;
                        r.Body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        foreach (var h in resp.Headers) r.Headers[h.Key.ToUpperInvariant()] = Last(h.Value);
                        foreach (var h in resp.Content.Headers) r.Headers[h.Key.ToUpperInvariant()] = Last(h.Value);
                    }
                }
                catch (Exception e)
                {
                    r.Failure = (e is TaskCanceledException) ? "Request timeout" : e.Message;
                }
                try { done(r); }
                finally { Interlocked.Decrement(ref Host.OpenRequests); }
            });
        }

        static string Last(IEnumerable<string> values) { string v = ""; foreach (var s in values) v = s; return v; }
    }

    // A web request a coroutine can yield: it resumes once the reply (or failure) is in.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile HttpReply reply;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Http.Start(() =>
            {
                var req = Http.Request(postData == null ? HttpMethod.Get : HttpMethod.Post, url, postData);
                if (headers != null) foreach (var kv in headers) Http.SetHeader(req, kv.Key, kv.Value);
                return req;
            }, r => reply = r);
        }

        public override bool keepWaiting { get { return reply == null; } }
        public bool isDone { get { return reply != null; } }
        public float progress { get { return reply != null ? 1f : 0f; } }
        public void Dispose() { } // the reply is managed memory: nothing native to release

        // null on a 2xx reply; else the status line ("404 Not Found") or the failure's message.
        public string error
        {
            get
            {
                var r = reply;
                if (r == null) return null;
                if (r.Failure != null) return r.Failure;
                return r.Code >= 200 && r.Code < 300 ? null : r.Code + " " + r.Reason;
            }
        }
        public byte[] bytes { get { var r = reply; return r != null ? r.Body : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        // Upper-cased names, plus "STATUS" with the status line as the engine gives it.
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var r = reply;
                var d = new Dictionary<string, string>();
                if (r == null || r.Failure != null) return d;
                d["STATUS"] = r.StatusLine;
                foreach (var kv in r.Headers) d[kv.Key] = kv.Value;
                return d;
            }
        }

        // Like the engine, each read makes a new texture: its size read from the PNG or JPEG header, 8x8 when the body is no image.
        public Texture2D texture
        {
            get
            {
                int w, h;
                if (!ImageSize(bytes, out w, out h)) { w = 8; h = 8; }
                return new Texture2D(w, h);
            }
        }

        internal static bool ImageSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                w = BE(b, 16, 4); h = BE(b, 20, 4);
                return true;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < b.Length)
            {
                if (b[i] != 0xFF) return false;
                byte m = b[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = BE(b, i + 5, 2); w = BE(b, i + 7, 2);
                    return true;
                }
                i += 2 + BE(b, i + 2, 2);
            }
            return false;
        }

        static int BE(byte[] b, int at, int n) { int v = 0; for (int k = 0; k < n; k++) v = (v << 8) | b[at + k]; return v; }

        // Form-url-encoding in UTF-8: spaces become '+'.
        public static string EscapeURL(string s)
        {
            return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+");
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal volatile byte[] bytes = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class UnityWebRequest
    {
        readonly object gate = new object();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        byte[] body;
        string failure;
        AsyncOperation op;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public static UnityWebRequest Put(string url, byte[] bodyData)
        {
            return new UnityWebRequest { url = url, method = "PUT", body = bodyData, downloadHandler = new DownloadHandler() };
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public AsyncOperation Send()
        {
            if (op != null) return op;
            op = new AsyncOperation();
            var hs = new Dictionary<string, string>(headers);
            Http.Start(() =>
            {
                var req = Http.Request(new HttpMethod(method), url, body);
                foreach (var kv in hs) Http.SetHeader(req, kv.Key, kv.Value);
                return req;
            }, r =>
            {
                lock (gate)
                {
                    failure = r.Failure;
                    if (downloadHandler != null) downloadHandler.bytes = r.Body;
                }
                op.isDone = true;
            });
            return op;
        }

        // Like 5.6: only a transport failure is an error; an HTTP 4xx/5xx is a reply.
        public bool isError { get { lock (gate) return failure != null; } }
        public string error { get { lock (gate) return failure; } }
    }
}
