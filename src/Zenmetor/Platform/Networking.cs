/*
 * Downloads files over HTTP to local paths in the background and lets callers poll each download
 * through a numeric id. DownloadFileToPath checks its arguments and hands off to the private
 * platformDownload class. That class records a DownloadInfo in a locked dictionary and issues the
 * request from a thread-pool work item, then chains ResponseCallback and repeated ReadCallback
 * calls that stream the body into a temporary file before moving it onto the target path. The
 * public getters read progress, size, state, error text and response headers from that shared
 * record, and connectionStatus maps Unity's reachability value.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;

namespace Zenmetor.Platform
{
    public static class Networking
    {
        /// <summary>
        /// Values run from 0 to 4 in declaration order; connectionStatus below only produces
        /// Offline, WWAN or WiFi.
        /// </summary>
        [Flags]
        public enum InternetConnectionStatus
        {
            // We have no idea what the status is.
            Unknown = 0,

            // No internet connectivity
            Offline,

            // We're using the carrier's network (e.g. 3G, GPRS, etc)
            WWAN,

            // We're using WiFi to connect to the internet.
            WiFi,

            // The platform cannot tell.
            Unsupported
        };
        
        /// <summary>
        /// Starting with an empty delegate means the event can be raised without a null check.
        /// </summary>
        public static event Action<InternetConnectionStatus> onConnectionStatusChanged = delegate {};

        /// <summary>
        /// Keeps all download records in memory for this process only, so ids from an earlier run
        /// resolve to NotExist.
        /// </summary>
        private static class platformDownload
        {
            // Download details
            private class DownloadInfo
            {
                public uint id;                         // id of the file
                public HttpWebRequest request;          // HTTP request
                public string url;                      // file url
                /// <summary>
                /// Count of bytes written to the temporary file so far; ReadCallback is the only
                /// place that adds to it.
                /// </summary>
                public long bytesRead;                  // size of data already downloaded
                public string filePath;                 // local file path
                public string error;                    // any error text
                public bool compressed;                 // is the data compressed
                public WebHeaderCollection header;      // HTTP response header
                // Platform independent 
                public Stream netStream;               // stream to the network file
                public FileStream fileStream;          // stream to the local file.
                /// <summary>
                /// PlatformDownloadFileToPath sets Running before issuing the request, and the
                /// callbacks set Completed on success and on failure alike, so error stays null
                /// only for a successful download.
                /// </summary>
                public DownloadState state = DownloadState.NotExist;
                /// <summary>
                /// Stays -1 until the response arrives, and HttpWebResponse.ContentLength is itself
                /// -1 when the server sends no length.
                /// </summary>
                public long contentSize = -1;
                /// <summary>
                /// Reused by every read of this download; only one read is outstanding at a time
                /// because the next BeginRead starts after the previous EndRead.
                /// </summary>
                public byte[] buffer = new byte[BUFFER_SIZE];
            }

            // Thread safe dictionary
            private class ThreadSafeDictionary<TKey, TValue>
            {
                private readonly object _lock = new object();
                private readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();

                /// <summary>
                /// The getter throws KeyNotFoundException for a missing key, which is why callers
                /// test ContainsKey before indexing.
                /// </summary>
                public TValue this[TKey key]
                {
                    get
                    {
                        lock(_lock)
                        {
                            return _dictionary[key];
                        }
                    }
                    set
                    {
                        lock (_lock)
                        {
                            _dictionary[key] = value;
                        }
                    }
                }

                /// <summary>
                /// Allows foreach over the key/value pairs; the lock is held only while the
                /// enumerator is created.
                /// </summary>
                public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
                {
                    lock (_lock)
                    {
                        return _dictionary.GetEnumerator();                        
                    }
                }

                /// <summary>
                /// Returns the dictionary's live key view rather than a copy.
                /// </summary>
                public Dictionary<TKey,TValue>.KeyCollection Keys
                {
                    get
                    {
                        lock (_lock)
                        {
                            return _dictionary.Keys;
                        }
                    }
                }

                public bool ContainsKey(TKey key)
                {
                    lock (_lock)
                    {
                        return _dictionary.ContainsKey(key);
                    }
                }

                public bool Remove(TKey key)
                {
                    lock (_lock)
                    {
                        return _dictionary.Remove(key);
                    }
                }
            }

            /// <summary>
            /// Each BeginRead asks for at most this many bytes, so progress advances in steps of at
            /// most 1448.
            /// </summary>
            private const int BUFFER_SIZE = 1448;
            /// <summary>
            /// Pre-incremented before use, so the first id issued is 1 and 0 is never returned.
            /// </summary>
            private static uint _downloadIdentifier = 0;

            // Dictionary of current session downloads.  
            private static readonly ThreadSafeDictionary<uint,DownloadInfo> _files = new ThreadSafeDictionary<uint, DownloadInfo>();

            /// <summary>
            /// Runs when the response arrives: records length, encoding and headers, opens the
            /// network stream and a temporary file named path.id.tmp (for id 3 and path save.dat,
            /// save.dat.3.tmp), then starts the first read. Any exception here, including the
            /// WebException that EndGetResponse throws for an error status, marks the download
            /// Completed with the message.
            /// </summary>
            private static void ResponseCallback(IAsyncResult result)
            {
                // Response
                DownloadInfo info = (DownloadInfo)result.AsyncState;
                try
                {
                    HttpWebResponse response = (HttpWebResponse)info.request.EndGetResponse(result);
                    info.contentSize = response.ContentLength;
                    // Upper-casing makes "gzip" and "GZIP" both match.
                    info.compressed = response.ContentEncoding.ToUpperInvariant() == "GZIP";
                    info.netStream = response.GetResponseStream();
                    info.fileStream = new FileStream(info.filePath + "." + info.id + ".tmp",
                        FileMode.Create,FileAccess.Write);
                    info.header = response.Headers;
                    info.netStream.BeginRead(info.buffer, 0, BUFFER_SIZE, ReadCallback, info);
                }
                catch (Exception e)
                {
                    info.state = DownloadState.Completed;
                    info.error = e.Message;                
                }
            }

            /// <summary>
            /// Handles each finished read. A positive count is appended to the temporary file and
            /// the next read is started with the same buffer. Zero means end of stream: both
            /// streams are closed, any file already at the target path is deleted, the temporary
            /// file is moved into place, and only then is state set to Completed, so a poller never
            /// sees Completed before the file exists.
            /// </summary>
            private static void ReadCallback(IAsyncResult result)
            {
                DownloadInfo info = (DownloadInfo)result.AsyncState;
                try
                {
                    Stream read = info.netStream;
                    int bytes = read.EndRead(result);
                    if (bytes > 0)
                    {
                        info.fileStream.Write(info.buffer, 0, bytes);
                        info.bytesRead += bytes;
                        read.BeginRead(info.buffer, 0, BUFFER_SIZE, ReadCallback, info);
                    }
                    else
                    {
                        read.Close();
                        info.fileStream.Close();
                        // File.Move throws when the destination exists, so an older copy must be
                        // deleted first.
                        if (File.Exists(info.filePath))
                        {
                            File.Delete(info.filePath);
                        }
                        string tempFile = info.filePath + "." + info.id + ".tmp";
                        File.Move(tempFile, info.filePath);
                        info.state = DownloadState.Completed;
                    }
                }
                catch (Exception e)
                {
                    info.state = DownloadState.Completed;
                    info.error = e.Message;                
                    // Cleanup errors are swallowed so the error recorded above is the one the
                    // caller sees.
                    try
                    {
                        info.fileStream.Close();
                        File.Delete(info.filePath + "." + info.id + ".tmp");
                        info.netStream.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            /// <summary>
            /// A null url or path acts as a wildcard; for example a url with a null path returns
            /// every download of that url to any path. Matching is exact string equality, and
            /// entries of every state are included until they are removed.
            /// </summary>
            public static uint[] CurrentSessionDownloads(string url, string path)
            {
                // All downloads
                if (url == null && path == null)
                {
                    uint[] allIds = new uint[_files.Keys.Count];
                    _files.Keys.CopyTo(allIds, 0);
                    return allIds;
                }
                List<uint> ids = new List<uint>();
                foreach (KeyValuePair<uint, DownloadInfo> pair in _files)
                {
                    if (url != null && pair.Value.url != url)
                        continue;
                    if (path != null && pair.Value.filePath != path)
                        continue;
                    ids.Add(pair.Key);
                }
                return ids.ToArray();
            }

            /// <summary>
            /// Aborts the request if it is Running or Suspended, then drops the record. Afterwards
            /// the getters report NotExist, 0, -1 or null for this id.
            /// </summary>
            public static bool RemoveCurrentSessionDownload(uint id)
            {
                bool removed = false;
                if (_files.ContainsKey(id))
                {
                    if (_files[id].state == DownloadState.Running || _files[id].state == DownloadState.Suspended)
                        _files[id].request.Abort();
                    removed = _files.Remove(id);
                }
                return removed;
            }

            public static DownloadState DownloadStateForFile(uint id)
            {
                return _files.ContainsKey(id) ? _files[id].state : DownloadState.NotExist;
            }

            /// <summary>
            /// Returns null both for an unknown id and for a download that finished without error.
            /// </summary>
            public static string DownloadErrorForFile(uint id)
            {
                return _files.ContainsKey(id) ? _files[id].error : null;
            }

            /// <summary>
            /// header is null until the response arrives; the resulting exception from Get is
            /// caught and turned into null, as is any other failure. A field that is absent also
            /// yields null.
            /// </summary>
            public static string DownloadHeaderFieldForFile(uint id, string field)
            {
                WebHeaderCollection header;
                if (_files.ContainsKey(id))
                {
                    header = _files[id].header;
                    try
                    {
                        return header.Get(field);
                    }
                    catch (Exception )
                    {
                        return null;
                    }
                }
                return null;
            }

            /// <summary>
            /// The record is stored under its id before any field is filled, so the id is queryable
            /// at once. The id is returned even when setup fails, so callers must check state and
            /// error rather than expect an exception.
            /// </summary>
            public static uint PlatformDownloadFileToPath(string url, string path)
            {
                DownloadInfo info = new DownloadInfo();
                ++_downloadIdentifier;
                _files[_downloadIdentifier] = info;
                try
                {
                    info.id = _downloadIdentifier;
                    info.filePath = path;
                    info.state = DownloadState.Running;
                    info.url = url;
                    info.request = (HttpWebRequest)WebRequest.Create(url);
                    // Revalidate lets a cached copy be used only after the server confirms it is
                    // current.
                    info.request.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.Revalidate);
                    // The response stream yields decompressed bytes, so the saved file holds the
                    // decoded content.
                    info.request.AutomaticDecompression = DecompressionMethods.GZip; 
                    info.request.Method = "GET";
                    // BeginGetResponse/EndGetResponse should be asyncronous, but in certain situations (DNS lookup failure, no connectivity)
                    // they block (e.g. Android 4.1.x)  To get around this issue, we'll just throw them up on the thread pool periodically, which
                    // unfortunately means we have one thread for each in-flight download (less the number allocated to DNS, SSL, etc, etc).
                    System.Threading.ThreadPool.QueueUserWorkItem(delegate(System.Object o)
                    {
                        try
                        {
                            info.request.BeginGetResponse(ResponseCallback, info);
                        }
                        catch (Exception e)
                        {
                            info.state = DownloadState.Completed;
                            info.error = e.Message;
                        }
                    },null);
                }
                catch (Exception e)
                {
                    info.state = DownloadState.Completed;
                    info.error = e.Message;
                }
                return _downloadIdentifier;
            }

            /// <summary>
            /// Unknown ids report 0 bytes.
            /// </summary>
            public static long PlatformGetDownloadProgressForFile(uint id)
            {
                return _files.ContainsKey(id) ? _files[id].bytesRead : 0;
            }

            /// <summary>
            /// Returns -1 for an unknown id or before the response has arrived.
            /// </summary>
            public static long PlatformGetDownloadSizeForFile(uint id)
            {
                return _files.ContainsKey(id) ? _files[id].contentSize : -1;
            }

            /// <summary>
            /// Aborts without removing the record; the state and error afterwards are whatever the
            /// callbacks record when the aborted request fails.
            /// </summary>
            public static void PlatformCancelDownloadingFile(uint id)
            {
                if (_files.ContainsKey(id) && _files[id].request != null)
                    _files[id].request.Abort();
            }
        }

        /// <summary>
        /// The shown code only ever sets NotExist, Running and Completed.
        /// </summary>
        [Flags]
        public enum DownloadState
        {
            /// Not downloading and not complete
            NotExist = -1,
            /// Currently downloading
            Running = 0,
            /// Download paused
            Suspended = 1,
            /// In the process of canceling back to not downloaded
            Canceling = 2,
            /// Download already done and file is available
            Completed = 3
        }

        /// <summary>
        /// Rejects null or empty arguments with ArgumentException; otherwise returns the new
        /// download's id.
        /// </summary>
        public static uint DownloadFileToPath(string url, string path)
        {
            if (string.IsNullOrEmpty(url))
            {
				throw new ArgumentException("URL cannot be null or empty");
            }
            if (string.IsNullOrEmpty(path))
            {                
				throw new ArgumentException("Path cannot be null or empty");
            }
            return platformDownload.PlatformDownloadFileToPath(url, path);
        }

        /// <summary>
        /// Includes finished downloads until RemoveDownload is called for them.
        /// </summary>
        public static uint[] GetAllActiveDownloadIdentifiers()
        {
            return platformDownload.CurrentSessionDownloads(null, null);
        }

        /// <summary>
        /// Either argument may be null to match any value.
        /// </summary>
        public static uint[] GetActiveDownloadIdentifiersFor(string url, string path)
        {
            return platformDownload.CurrentSessionDownloads(url, path);
        }

        public static bool RemoveDownload(uint id)
        {
            return platformDownload.RemoveCurrentSessionDownload(id);
        }

        public static long GetDownloadProgressForFile(uint id)
        {
            return platformDownload.PlatformGetDownloadProgressForFile(id);
        }

        public static long GetDownloadSizeForFile(uint id)
        {
            return platformDownload.PlatformGetDownloadSizeForFile(id);
        }

        public static DownloadState GetDownloadStateForFile(uint id)
        {
            return platformDownload.DownloadStateForFile(id);
        }

        public static string GetDownloadErrorForFile(uint id)
        {
            return platformDownload.DownloadErrorForFile(id);
        }

        public static string GetDownloadHeaderFieldForFile(uint id, string fieldName)
        {
            return platformDownload.DownloadHeaderFieldForFile(id, fieldName);
        }

        public static void CancelDownloadingFile(uint id)
        {
            platformDownload.PlatformCancelDownloadingFile(id);
        }

        /// <summary>
        /// Evaluated on every read; NotReachable and any unlisted value map to Offline, so Unknown
        /// and Unsupported are never returned.
        /// </summary>
        public static InternetConnectionStatus connectionStatus
        {
            get
            {
                switch (UnityEngine.Application.internetReachability)
                {
                    case UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork:
                        return InternetConnectionStatus.WWAN;
                    case UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork:
                        return InternetConnectionStatus.WiFi;
                    default:
                        return InternetConnectionStatus.Offline;
                }
            }
        }
    }
}
