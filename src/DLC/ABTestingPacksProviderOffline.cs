using System.Collections.Generic;
using System.IO;
using Zenmetor.AOps;
using Zenmetor.AssetBundles;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.PackagesExtensions.AOps;

namespace DLC
{
    /// <summary>
    /// Offline the packs are the ones the reference lists, taken from the bundle cache on this
    /// device; a pack the super pack has no record of gets an empty one.
    /// </summary>
    public class ABTestingPacksProviderOffline : IAssetBundlePacksProvider
    {
        public IFunc<List<IAssetBundlePack>> GetAssetBundlePacks(SuperPack superPack)
        {
            var packs = new List<IAssetBundlePack>();
            foreach (var packRef in Env.play.reference.GetAll<PackRef>())
            {
                var record = superPack.Records.Find(r => r.Id == packRef.id) ?? new SuperPack.Record { Id = packRef.id };
                string url = new System.Uri(Path.Combine(DownloadManager.CachePath, packRef.id)).AbsoluteUri;
                packs.Add(new AssetBundlePack(new AssetBundlePackData(packRef.id, url, record)));
            }

            var result = new FutureFunc<List<IAssetBundlePack>>();
            result.Finish(packs);
            return result;
        }
    }
}
