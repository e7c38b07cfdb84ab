/*
 * Contracts for downloadable asset-bundle packs: a pack loads from the network or from cache,
 * reports progress, status and error, and signals the result through OnSuccess or OnFail.
 * Providers return the packs of a SuperPack and register or read downloaded super packs.
 */
using System;
using System.Collections.Generic;

namespace DLC
{
    public interface IAssetBundlePack
    {
        event Action OnSuccess;

        /// <summary>
        /// OnFail carries the same error type that the error property exposes.
        /// </summary>
        event Action<Zenmetor.AssetBundles.IndexInfo.Error> OnFail;

        void LoadFromCache(string onlineHash);

        void Load();

        void Unload();

        void Reset();

        Zenmetor.StringInterning.InternedString id { get; }

        IAssetBundlePackData data { get; }

        AssetBundlePack.Status status { get; }

        Zenmetor.AssetBundles.IndexInfo.Error error { get; }

        bool isLoadingFromCache { get; }

        float loadingProgress { get; }
    }

    public interface IAssetBundlePackData
    {
        Zenmetor.StringInterning.InternedString id { get; }

        string url { get; }

        SuperPack.Record superPackRecord { get; }
    }

    public interface IAssetBundlePacksProvider
    {
        Zenmetor.AOps.IFunc<List<IAssetBundlePack>> GetAssetBundlePacks(SuperPack superPack);
    }

    public interface ISuperPacksProvider
    {
        void RegisterSuperPacksForDownloading(Zenmetor.ABTesting.ABTestingResolution resolution);

        SuperPack ReadDownloadedSuperPack();
    }
}
