/*
 * Tracks one pack's state while it is checked against the cache or downloaded. LoadFromCache only
 * compares the hash file written by an earlier download with the online hash. Load asks
 * DownloadManager to fetch the pack's URL and, on success, writes the record's hash to that file.
 * Both methods report through OnSuccess or OnFail and leave status, error and loadingProgress for
 * callers to read.
 */
using System;
using System.IO;
using Zenmetor.AssetBundles;
using Zenmetor.StringInterning;

namespace DLC
{
    /// <summary>
    /// One downloadable pack: fetched from its URL by the DownloadManager, or taken from the cache
    /// when the cached copy's hash is the online one.
    /// </summary>
    public class AssetBundlePack : IAssetBundlePack
    {
        public enum Status { Unknown, NotPresent, NotDownloaded, NotExists, NotFound, Outdated, Loading, UpToDate, Unloaded, Released }

        public event Action OnSuccess;

        public event Action<IndexInfo.Error> OnFail;

        private readonly IAssetBundlePackData _data;
        private Status _status = Status.Unknown;
        private IndexInfo.Error _error = IndexInfo.Error.None;
        private bool _isLoadingFromCache;
        private float _loadingProgress;

        public AssetBundlePack(IAssetBundlePackData data)
        {
            _data = data;
        }

        private string HashPath
        {
            // There is one hash file per pack id, beside DownloadManager's cached files. Load
            // writes it and LoadFromCache reads it.
            get { return Path.Combine(DownloadManager.CachePath, _data.id + ".hash"); }
        }

        private string Hash
        {
            // Null when the pack has no super pack record.
            get { return _data.superPackRecord == null ? null : _data.superPackRecord.Hash; }
        }

        public void LoadFromCache(string onlineHash)
        {
            if (!File.Exists(HashPath))
            {
                _status = Status.NotFound;
                Fail(IndexInfo.Error.NotFound);
                return;
            }
            _isLoadingFromCache = true;
            _loadingProgress = 1f;
            // A present hash file counts as success either way, and callers tell a current copy
            // from a stale one by status.
            _status = File.ReadAllText(HashPath) == onlineHash ? Status.UpToDate : Status.Outdated;
            if (OnSuccess != null) OnSuccess();
        }

        public void Load()
        {
            _isLoadingFromCache = false;
            _status = Status.Loading;
            _loadingProgress = 0f;
            // int.MinValue tells DownloadManager to neither read nor write its versioned cache
            // file, so this always fetches.
            DownloadManager.LoadFromCacheOrDownloadAsync(new[] { _data.url }, int.MinValue, info =>
            {
                if (info.state != DownloadManager.Info.State.Downloaded)
                {
                    _status = Status.NotDownloaded;
                    Fail(IndexInfo.Error.DownloadFailed);
                    return false;
                }
                Directory.CreateDirectory(DownloadManager.CachePath);
                // Without a super pack record the file gets empty text, so a later LoadFromCache
                // reports Outdated for any non-empty online hash.
                File.WriteAllText(HashPath, Hash ?? string.Empty);
                _loadingProgress = 1f;
                _status = Status.UpToDate;
                if (OnSuccess != null) OnSuccess();
                return true;
            });
        }

        public void Unload()
        {
            // Only a loaded pack, whether current or stale, becomes Unloaded; any other status is
            // kept.
            if (_status == Status.UpToDate || _status == Status.Outdated)
            {
                _status = Status.Unloaded;
            }
        }

        public void Reset()
        {
            // isLoadingFromCache is left as it was.
            _status = Status.Unknown;
            _error = IndexInfo.Error.None;
            _loadingProgress = 0f;
        }

        private void Fail(IndexInfo.Error error)
        {
            _error = error;
            if (OnFail != null) OnFail(error);
        }

        public InternedString id { get { return _data.id; } }

        public IAssetBundlePackData data { get { return _data; } }

        public Status status { get { return _status; } }

        public IndexInfo.Error error { get { return _error; } }

        public bool isLoadingFromCache { get { return _isLoadingFromCache; } }

        public float loadingProgress { get { return _loadingProgress; } }
    }
}
