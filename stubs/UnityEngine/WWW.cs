// Stand-in for Unity's WWW: a real HTTP GET on a Task (proxy from the environment variables, 5 s timeout).
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        readonly Task task;
        byte[] data;
        string err;
        Texture2D tex;

        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(() => Get(url));
        }

        async Task Get(string url)
        {
            try
            {
                Uri uri = new Uri(url);
                IWebProxy proxy = EnvProxy(uri);
                using (var client = new HttpClient(new HttpClientHandler { Proxy = proxy, UseProxy = proxy != null }) { Timeout = TimeSpan.FromSeconds(5) })
                using (HttpResponseMessage r = await client.GetAsync(uri))
                {
                    data = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e) { err = e.Message; }
        }

        // Read at each request, so a change of http_proxy/https_proxy/no_proxy applies to the next download.
        static IWebProxy EnvProxy(Uri uri)
        {
            string p = Env(uri.Scheme == "https" ? "https_proxy" : "http_proxy");
            if (string.IsNullOrEmpty(p)) return null;
            foreach (string entry in (Env("no_proxy") ?? "").Split(','))
            {
                string h = entry.Trim().TrimStart('.');
                if (h == "*" || h.Length > 0 && (uri.Host == h || uri.Host.EndsWith("." + h))) return null;
            }
            return new WebProxy(p.Contains("://") ? p : "http://" + p);
        }

        static string Env(string name)
        {
            return Environment.GetEnvironmentVariable(name) ?? Environment.GetEnvironmentVariable(name.ToUpperInvariant());
        }

        internal void Wait() { task.Wait(); }

        public string url { get; }
        public bool isDone { get { return task.IsCompleted; } }
        // null on success; the message on failure or a non-2xx status.
        public string error { get { Wait(); return err; } }
        public byte[] bytes { get { Wait(); return data ?? new byte[0]; } }
        public string text { get { Wait(); return data == null ? "" : Encoding.UTF8.GetString(data); } }
        // A Texture2D when the bytes are a PNG or JPEG, else null.
        public Texture2D texture { get { Wait(); return tex ??= Texture2D.Decode(data); } }
        public void Dispose() { }
    }
}
