using System.Collections.Generic;

namespace Zenmetor.AssetBundles
{
    /// <summary>
    /// What one load of the bundle index came to: its state, where it came from and the bundles it lists.
    /// </summary>
    public class IndexInfo
    {
        public enum Error { None, NotFound, DownloadFailed, DiskOutOfFreeSpace }

        public enum State { Loading, Succeeded, Failed }

        public enum Source { Cache, Network }

        public State state;

        public Source source;

        public List<AssetBundleInfo> assetBundleInfo;

        public string BuildTag;

        public string PreviouslyCachedContentHash;

        public string ContentHash;
    }
}
