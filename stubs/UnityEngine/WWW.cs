// Stand-in for the Unity engine API used by the game's scripts (WWW downloads); not Unity's code.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Reads file:// URLs and plain paths (relative ones from Application.dataPath) at once; http:// and https://
    // on a background task. Usable as a coroutine yield. Every http request but to loopback goes through the proxy
    // the http_proxy variable names when it is sent, else the content server stand-in's default on this machine.
    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { Proxy = new LoopbackProxy() });
        sealed class LoopbackProxy : System.Net.IWebProxy
        {
            public System.Net.ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) { return new Uri(Environment.GetEnvironmentVariable("http_proxy") ?? "http://127.0.0.1:8082"); }
            public bool IsBypassed(Uri host) { return host.IsLoopback; }
        }
        readonly string m_url;
        byte[] data;
        string err;
        volatile bool done;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, byte[] postData)
        {
            m_url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Task.Run(() => Fetch(url, postData));
                return;
            }
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
            if (path.Contains("://")) err = "Unsupported URL " + url;
            else
                try { data = File.ReadAllBytes(Path.IsPathRooted(path) ? path : Path.Combine(Application.dataPath, path)); }
                catch (Exception e) { err = "Couldn't open file " + path + ": " + e.Message; }
            done = true;
        }

        async Task Fetch(string url, byte[] postData)
        {
            try
            {
                HttpResponseMessage r;
                if (postData == null) r = await client.GetAsync(url);
                else
                {
                    ByteArrayContent body = new ByteArrayContent(postData);
                    body.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    r = await client.PostAsync(url, body);
                }
                data = await r.Content.ReadAsByteArrayAsync();
                if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
            catch (Exception e) { err = e.InnerException != null ? e.InnerException.Message : e.Message; }
            done = true;
        }

        public string url { get { return m_url; } }
        public bool isDone { get { return done; } }
        public string error { get { return done ? err : null; } }
        public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
    }
}
