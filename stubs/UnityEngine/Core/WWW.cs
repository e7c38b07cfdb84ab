// Stands in for the Unity engine (UnityEngine): see README.md.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Reads file:// URLs, and http(s) ones only on this machine (loopback); any other host is not reachable.
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> _task;

        public WWW(string url) : this(url, (byte[])null) { }

        public WWW(string url, WWWForm form) : this(url, form.data) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            _task = Fetch(url, postData);
        }

        static async Task<byte[]> Fetch(string url, byte[] postData)
        {
            var uri = new Uri(url);
            if (uri.IsFile) return File.ReadAllBytes(uri.LocalPath);
            if (!uri.IsLoopback) throw new HttpRequestException("Cannot resolve destination host");
            HttpResponseMessage response;
            if (postData == null)
                response = await client.GetAsync(uri).ConfigureAwait(false);
            else
                response = await client.PostAsync(uri, new ByteArrayContent(postData)
                {
                    Headers = { { "Content-Type", "application/x-www-form-urlencoded" } }
                }).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        public string url { get; private set; }

        public bool isDone { get { return _task.IsCompleted; } }

        public string error
        {
            get { return _task.IsFaulted ? _task.Exception.GetBaseException().Message : null; }
        }

        public byte[] bytes { get { return isDone && !_task.IsFaulted ? _task.Result : new byte[0]; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public void Dispose() { }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
