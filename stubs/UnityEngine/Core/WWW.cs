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

        public WWW(string url, WWWForm form) { _task = Fetch(url, form.data); }

        static async Task<byte[]> Fetch(string url, byte[] postData)
        {
            var uri = new Uri(url);
            if (uri.IsFile) return File.ReadAllBytes(uri.LocalPath);
            if (!uri.IsLoopback) throw new HttpRequestException("Cannot resolve destination host");
            var content = new ByteArrayContent(postData) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } };
            HttpResponseMessage response = await client.PostAsync(uri, content).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        public bool isDone { get { return _task.IsCompleted; } }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
