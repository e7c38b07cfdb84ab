// Stands in for the Unity engine (UnityEngine): see README.md.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Reads file:// URLs, and http(s) ones only on this machine (loopback); any other host is not reachable.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> _task;

        public WWW(string url) { _task = Fetch(url, null); }

        public WWW(string url, WWWForm form) { _task = Fetch(url, form.data); }

        static async Task<byte[]> Fetch(string url, byte[] postData)
        {
            var uri = new Uri(url);
            if (uri.IsFile) return File.ReadAllBytes(uri.LocalPath);
            if (!uri.IsLoopback) throw new HttpRequestException("Cannot resolve destination host");
            if (postData == null) return await client.GetByteArrayAsync(uri).ConfigureAwait(false);
            var content = new ByteArrayContent(postData) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } };
            HttpResponseMessage response = await client.PostAsync(uri, content).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        public bool isDone { get { return _task.IsCompleted; } }

        // Null while loading and after a success; the reason once the request failed.
        public string error { get { return _task.IsFaulted ? _task.Exception.GetBaseException().Message : null; } }

        // A new texture of the image loaded (the stand-in decodes no image).
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (_task.IsCompletedSuccessfully) t.LoadImage(_task.Result);
                return t;
            }
        }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
