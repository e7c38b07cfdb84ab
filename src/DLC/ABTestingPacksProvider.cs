using System.Collections.Generic;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3.PackagesExtensions.AOps;
using Zenmetor.DynamicContentPipeline;

namespace DLC
{
    /// <summary>
    /// The packs of the super pack that the A/B test resolution gave, each fetched from
    /// base/platform/buildTag/AssetBundles/id under the content address.
    /// </summary>
    public class ABTestingPacksProvider : IAssetBundlePacksProvider
    {
        public IFunc<List<IAssetBundlePack>> GetAssetBundlePacks(SuperPack superPack)
        {
            var packs = new List<IAssetBundlePack>();
            foreach (var record in superPack.Records)
            {
                string url = ContentLayout.Concat(Env.props.GetStartupUrl(), ContentLayout.platformDirectory, ContentLayout.buildTagDirectory, "AssetBundles", record.Id);
                packs.Add(new AssetBundlePack(new AssetBundlePackData(record.Id, url, record)));
            }

            var result = new FutureFunc<List<IAssetBundlePack>>();
            result.Finish(packs);
            return result;
        }
    }
}
