// Stand-in for the Unity engine: WWW and WWWForm, doing real HTTP through HttpClient (HTTP_PROXY is honoured) and reading file:// URLs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// The request runs on a background task; a coroutine that yields it waits until isDone. POST when there is post data.
    /// Frames run faster than real time, so the first wait after the frame it was sent in gives the answer up to
    /// ten real seconds to come, as a server that answers within a frame at 60 fps would.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        static HttpClient client;
        static readonly object gate = new object();

        volatile bool done;
        readonly Task fetch;
        readonly int sentFrame = Time.frameCount;
        bool waited;
        byte[] _bytes = new byte[0];
        string _error;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var sent = headers == null ? null : new Dictionary<string, string>(headers);
            fetch = Task.Run(() => Fetch(postData, sent));
        }

        public string url { get; private set; }
        public override bool keepWaiting
        {
            get
            {
                if (!done && !waited && Time.frameCount > sentFrame) { waited = true; fetch.Wait(TimeSpan.FromSeconds(10)); }
                return !done;
            }
        }
        public string error { get { return done ? _error : null; } }
        public byte[] bytes { get { return done ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

        /// <summary>One client for every request; .NET's default proxy reads HTTP_PROXY (and NO_PROXY) when it is first used.</summary>
        static HttpClient Client
        {
            get { lock (gate) return client ?? (client = new HttpClient(new HttpClientHandler { UseProxy = true, Proxy = HttpClient.DefaultProxy })); }
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) { _bytes = await File.ReadAllBytesAsync(uri.LocalPath); return; }
                var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using (HttpResponseMessage response = await Client.SendAsync(request))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { _error = e.Message; }
            finally { done = true; }
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        /// <summary>A new dictionary on every read, as in Unity; callers may add their own headers to it.</summary>
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                var parts = new List<string>();
                foreach (var f in fields) parts.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value));
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }
    }
}
