namespace Zenmetor.AssetBundles
{
    /// <summary>
    /// One bundle of the index with its size and how its download went.
    /// </summary>
    public class AssetBundleInfo
    {
        public long Size;

        public DownloadManager.Info downloadInfo;
    }
}
