/*
 * Loads a file's bytes through a coroutine and reports once to a callback. The bytes come from a
 * cached copy named after the first URL's hash code and the version, or else from each URL in turn
 * until one succeeds, with the result saved to the cache. A version of int.MinValue turns the
 * cache off for both reading and writing.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Zenmetor.AssetBundles
{
    /// <summary>
    /// Fetches a file from the first of its URLs, keeping a copy in the cache folder under its
    /// version. A cached copy of the same version is handed back without downloading.
    /// Only file URLs and this machine's http addresses are reachable.
    /// </summary>
    public static class DownloadManager
    {
        public class Info
        {
            public enum State { Downloading, Downloaded, Failed }

            public enum CacheStatus { NotCached, Cached, JustCached }

            public State state;

            public CacheStatus cacheStatus;

            public byte[] bytes;

            /// <summary>
            /// Decodes the bytes as UTF-8, and is null when nothing was loaded.
            /// </summary>
            public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
        }

        private static readonly HttpClient client = new HttpClient();

        public static int ThreadCount = 1;

        public static string CachePath
        {
            get { return Path.Combine(Application.persistentDataPath, "bundles"); }
        }

        public static void LoadFromCacheOrDownloadAsync(string[] urls, int version, Func<Info, bool> callback)
        {
            Env.coroutineStarter.StartCoroutine(Load(urls, version, callback));
        }

        private static IEnumerator Load(string[] urls, int version, Func<Info, bool> callback)
        {
            var info = new Info { state = Info.State.Downloading };
            // The name is the first URL's hash code as eight hex digits plus the version; for
            // example, version 3 gives a name ending in _3.
            string cached = Path.Combine(CachePath, string.Format("{0:x8}_{1}", urls[0].GetHashCode(), version));
            if (version != int.MinValue && File.Exists(cached))
            {
                info.bytes = File.ReadAllBytes(cached);
                info.cacheStatus = Info.CacheStatus.Cached;
                info.state = Info.State.Downloaded;
                callback(info);
                yield break;
            }
            foreach (string url in urls)
            {
                Task<byte[]> task = Fetch(url);
                // Polls the task on each resume of the coroutine, so the callback runs in the
                // coroutine rather than on the task's thread.
                while (!task.IsCompleted)
                {
                    yield return null;
                }
                if (task.Status != TaskStatus.RanToCompletion)
                {
                    // A faulted or cancelled fetch moves on to the next URL.
                    continue;
                }
                info.bytes = task.Result;
                info.state = Info.State.Downloaded;
                if (version != int.MinValue)
                {
                    Directory.CreateDirectory(CachePath);
                    File.WriteAllBytes(cached, info.bytes);
                    info.cacheStatus = Info.CacheStatus.JustCached;
                }
                callback(info);
                yield break;
            }
            // Every URL failed, but the callback is still called once, with Failed and no bytes.
            info.state = Info.State.Failed;
            callback(info);
        }

        private static async Task<byte[]> Fetch(string url)
        {
            var uri = new Uri(url);
            // Any exception here, including one from the Uri constructor or the file read, ends up
            // in the returned task because the method is async.
            if (uri.IsFile) return File.ReadAllBytes(uri.LocalPath);
            if (!uri.IsLoopback) throw new HttpRequestException("Cannot resolve destination host");
            // The continuation need not return to the caller's context, since Load only polls the
            // task.
            return await client.GetByteArrayAsync(uri).ConfigureAwait(false);
        }
    }
}
