using Zenmetor.StringInterning;

namespace DLC
{
    /// <summary>
    /// What a pack is: its id, where it is fetched from and its record in the super pack.
    /// </summary>
    public class AssetBundlePackData : IAssetBundlePackData
    {
        public AssetBundlePackData(InternedString id, string url, SuperPack.Record superPackRecord)
        {
            this.id = id;
            this.url = url;
            this.superPackRecord = superPackRecord;
        }

        public InternedString id { get; private set; }

        public string url { get; private set; }

        public SuperPack.Record superPackRecord { get; private set; }
    }
}
