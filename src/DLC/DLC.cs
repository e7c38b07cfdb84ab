/*
 * Keeps a table of asset bundle packs keyed by id, loads them from cache or remote with retries,
 * and decides when loaded packs are unloaded. Init runs a coroutine that gets the pack list from a
 * provider for the current super pack. It reuses old pack objects whose status is known and whose
 * URL is unchanged, restores the list of downloaded ids from PlayerPrefs, and builds the sets used
 * for unloading. Init must finish before Load or any lookup, since those read the table. Load
 * attaches success and failure handlers to each pack, saves each new download back to PlayerPrefs,
 * and files the pack into the temporary or the ordinary loaded list, while listeners queued by
 * LoadAndInstantiate fire once per pack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor;
using Zenmetor.AssetBundles;
using Zenmetor.AOps;
using Zenmetor.Crittercism;
using Zenmetor.StringInterning;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.PackagesExtensions;
using UnityEngine;

namespace DLC
{
    public partial class DLC
    {
        /// <summary>
        /// Keys read from the reference config: the thread count for the download manager, the
        /// retry budget for disk-space failures, and the cap on ordinary loaded packs.
        /// </summary>
        private const string DOWNLOADING_THREAD_COUNT_PARAM = "downloading_thread_count";
        private const string DOWNLOADING_TRIES_COUNT_PARAM = "downloading_tries_count";
        /// <summary>
        /// PlayerPrefs key holding downloaded pack ids, each followed by the ';' separator as
        /// SaveAlreadyDownloadedPack writes them.
        /// </summary>
        public const string PACKS_KEY = "already_downloaded_packs";
        private const char PACKS_SEPARATOR = ';';
        private const string MAX_LOADED_PACKS_KEY = "max_loaded_packs_count";

        /// <summary>
        /// Pack table keyed by id. It is null until Init's coroutine runs and after Reset, and it
        /// is rebuilt by every Init and every CheckStatusForUnknown.
        /// </summary>
        private Dictionary<string, IAssetBundlePack> _packs;
        /// <summary>
        /// Ids known to be on disk: restored from PlayerPrefs, joined by packs from the binary, and
        /// extended by each pack that loads successfully.
        /// </summary>
        private List<InternedString> _downloaded = new List<InternedString>();
		
		/// <summary>
		/// Holds one combined delegate per pack id, built by AddPackLoadedListener;
		/// NotifyPackLoaded invokes it and then removes it, so each listener runs at most once.
		/// </summary>
		private Dictionary<string, Action> _onPackLoadedEvents = new Dictionary<string, Action>();

        /// <summary>
        /// Packs loaded with temporarily set. They are released only by
        /// UnloadTemporarilyLoadedPacks and do not count against the cap.
        /// </summary>
        private List<IAssetBundlePack> _temporarilyLoadedPacks = new List<IAssetBundlePack>();
        /// <summary>
        /// Packs loaded normally, each added once. TryUnloadPacks trims this list toward
        /// _maxLoadedPacksCount.
        /// </summary>
        private List<IAssetBundlePack> _loadedPacks = new List<IAssetBundlePack>();
        /// <summary>
        /// Weapon pack ids that are not mandatory, rebuilt at the end of every Init.
        /// </summary>
        private HashSet<InternedString> _autoUnloadablePacks = new HashSet<InternedString>();
        /// <summary>
        /// Pack ids flagged in config as unloadable after load, minus the mandatory ones.
        /// </summary>
        private HashSet<InternedString> _unloadableAfterLoadPacks = new HashSet<InternedString>();

        private int _maxLoadedPacksCount;

        /// <summary>
        /// Passed to the provider in Init and used for scene lookups; a value set by SetSuperPack
        /// takes effect for the pack list on the next Init.
        /// </summary>
        private SuperPack _superPack = SuperPack.Empty;

        /// <summary>
        /// Raised with the error code when a pack fails for good, after the cache fallback and the
        /// disk-space retries are used up.
        /// </summary>
        public event Action<IndexInfo.Error> OnError;

        public IEnumerable<InternedString> DownloadedPacks
        {
            get
            {
                return _downloaded;
            }
        }

        public bool InitialPackReady
        {
            get
            {
                return _downloaded != null && _downloaded.Count > 0;
            }
        }


        /// <summary>
        /// Wraps InitCoroutine in an operation. onFinish runs whether or not the coroutine threw,
        /// after a thrown exception is logged as fatal, so the callback alone does not tell success
        /// from failure.
        /// </summary>
        public void Init(IAssetBundlePacksProvider packsProvider, Action onFinish)
        {
            var op = UnityOperations.FromRoutine(InitCoroutine(packsProvider), Env.coroutineStarter);
            op.finished += () =>
            {
                if (op.exception != null)
                {
                    Logger.FatalFormat("{0}", op.exception);
                }
                onFinish.InvokeEvent();
            };            
        }

        private IEnumerator InitCoroutine(IAssetBundlePacksProvider packsProvider)
        {
            DownloadManager.ThreadCount = Env.play.reference.GetInt(DOWNLOADING_THREAD_COUNT_PARAM);

            // Snapshot of the previous table, so pack objects that already carry state can be
            // reused after the table is replaced below.
            Dictionary<string, IAssetBundlePack> oldPacks = _packs == null ?
                new Dictionary<string, IAssetBundlePack>() :
                    new Dictionary<string, IAssetBundlePack>(_packs);
            List<IAssetBundlePack> packsList = new List<IAssetBundlePack>();

            // The provider is asynchronous: its result is captured in Finally, and the coroutine
            // polls once per frame until the operation reports finished.
            var operation = packsProvider.GetAssetBundlePacks(_superPack);
            operation.Finally(func => packsList = func.result);
            while (!operation.isFinished)
            {
                yield return null;
            }

            _packs = new Dictionary<string, IAssetBundlePack>();

            if (_packs.Count > 0)
            {
                ADebug.Log("KTW: AssetBundles URL: need to fix");
            }
            // Takes the text after the last '_' in the reference URL, up to the next '/'. With
            // "x_c7/ref", config becomes "c7" and the tag "c c7". If there is no '/' after the
            // last '_', the whole text after it is used.
            var config = Env.ids.abTestingReferenceURL.Substring(Env.ids.abTestingReferenceURL.LastIndexOf('_') + 1);
            if (config.IndexOf('/') >= 0)
            {
                config = config.Remove(config.IndexOf('/'));
            }
            if (config != null)
            {
                Env.configTag = "c " + config;
            }

            ADebug.Log("KTW: Config URL: " + Env.ids.abTestingReferenceURL);
            
            int ind = 0;
            // An old pack object is kept only when its status is not Unknown and its URL equals
            // the new entry's URL. Otherwise the new object replaces it, so a changed URL brings
            // in a fresh pack.
            foreach (IAssetBundlePack pack in packsList)
            {
                if (oldPacks.ContainsKey(pack.id) &&
                    oldPacks[pack.id].status != AssetBundlePack.Status.Unknown &&
                    string.Equals(oldPacks[pack.id].data.url, pack.data.url))
                {
                    _packs[pack.id] = oldPacks[pack.id];
                }
                else
                {
                    _packs[pack.id] = pack;
                }

                // Yields a frame after every 100 packs to spread a long list over frames; for 250
                // packs it yields after the 100th and the 200th.
                ind++;
                if (ind % 100 == 0)
                {
                    yield return null;
                }
            }

            // If reading the stored list throws, the error is reported as a handled exception and
            // the list starts empty, so Init still completes.
            try {
                _downloaded = GetAlreadyDownloadedPacks();
            } catch (Exception e) {
                Crittercism.LogHandledException(e);
                _downloaded = new List<InternedString>();
            }
            _downloaded.AddRange(Services.DLCFlow.GetAllPacksFromBinary());
            // A cap of 15 is used when the config key is absent.
            _maxLoadedPacksCount = Env.play.reference.GetIntOrDefault(MAX_LOADED_PACKS_KEY, 15);

            yield return null;
            // Both unload sets are rebuilt from config with mandatory packs removed, so the
            // automatic unloads never touch a mandatory pack.
            CollectAutoUnloadablePacks();

            CollectUnloadableAfterLoadPacks();
        }

        public void SetSuperPack(SuperPack super_pack)
        {
            _superPack = super_pack;
        }

        /// <summary>
        /// Replaces each pack in Unknown status with a new AssetBundlePack built from the same data
        /// and keeps the others as they are, then calls the action synchronously. A null table
        /// becomes an empty one.
        /// </summary>
        public void CheckStatusForUnknown(Action onCompleteAction)
        {
            var oldPacks = _packs == null ?
                new Dictionary<string, IAssetBundlePack>() :
                    new Dictionary<string, IAssetBundlePack>(_packs);
            _packs = new Dictionary<string, IAssetBundlePack>();
            foreach (var pack in oldPacks.Values)
            {
                if (pack.status == AssetBundlePack.Status.Unknown)
                {
                    _packs[pack.id] = new AssetBundlePack(pack.data);
                }
                else
                {
                    _packs[pack.id] = pack;
                }
            }

            onCompleteAction.InvokeEvent();
        }

        /// <summary>
        /// Returns a future that ends with the instantiated object or an exception. When the pack
        /// is up to date the asset is instantiated at once; otherwise the loader is queued as a
        /// listener, and Load starts unless the pack is already Loading, so concurrent calls share
        /// one download.
        /// </summary>
        public IFunc<GameObject> LoadAndInstantiate(InternedString packId, string assetPath)
        {
            var result = new Zenmetor.ContractKiller3.PackagesExtensions.AOps.FutureFunc<GameObject>();
            if (!Env.props.UseAssetBundles || InternedString.IsNullOrEmpty(packId))
            {
                // Delay is used to simulate download and unpack assetbundles. We need imitate it without ifs.
                var wait = new Zenmetor.ContractKiller3.AOps.WaitForSecondsOperation(UnityEngine.Random.Range(1.0f, 3.0f));
                return wait.Do(_ => result.Finish(Utils.LoadAndInstantiate(assetPath))).ChainWithResult(_ => result);
            }
            try
            {
                var onPackLoaded = new Action(() =>
                {
                    // The future may already be finished with an exception when the listener
                    // fires, for example after cancellation; then only a log entry is written and
                    // nothing is instantiated.
                    if (result.isFinished && result.exception != null)
                    {
                        if (!(result.exception is OperationCanceledException))
                        {
                            Logger.FatalFormat("LoadAndInstantiate {0} {1}", packId, result.exception);
                        }
                        else
                        {
                            Logger.WarnFormat("LoadAndInstantiate skip {0} {1}. Operation is cancelled.", packId, assetPath);
                        }
                    }
                    else
                    {
                        var go = Utils.LoadAndInstantiate(assetPath);
                        // A null instance means the asset path is not in the pack; that becomes a
                        // FileNotFoundException on the future instead of a null result.
                        if (go == null)
                        {
                            var fileNotFound = new System.IO.FileNotFoundException(string.Format("File {0} not found in pack {1}", assetPath, packId));
                            Logger.ErrorFormat("LoadAndInstantiate {0} {1} {2}", packId, assetPath, fileNotFound);
                            result.Finish(fileNotFound);
                        }
                        else
                        {
                            result.Finish(go);
                        }
                    }
                });

                var pack = GetPackById(packId);
                if (pack.status == AssetBundlePack.Status.UpToDate)
                {
                    onPackLoaded();
                    return result;
                }

                // These listeners also fire after a final load failure, and in that case
                // instantiation is still attempted.
                AddPackLoadedListener(packId, onPackLoaded);

                if (pack.status != AssetBundlePack.Status.Loading)
                {
                    Load(packId, null);
                }
            }
            catch (Exception e)
            {
                // Any exception while looking up the pack or starting the load finishes the future
                // with that exception; a missing id gives a null pack here, which throws on the
                // status read.
                result.Finish(e);
            }

            return result;
        }

        /// <summary>
        /// needTryCache makes this one pack try the cache first even when it is not in the
        /// downloaded list.
        /// </summary>
        public void Load(InternedString packId, Action onCompleteAction = null, bool unloadAfterLoad = false, bool temporarily = false, bool needTryCache = false)
        {
            Load(new[] { packId }, onCompleteAction, unloadAfterLoad, temporarily, needTryCache ? new[] { packId } : null);
        }

        /// <summary>
        /// Loads each known pack in packIds and calls onCompleteAction once, after the last
        /// success. Unknown ids are dropped; if none remain, the action and any listeners for the
        /// given ids fire at once. A pack that fails for good never counts down, so the action is
        /// not called for that batch, but that pack's listeners are still notified.
        /// </summary>
        public void Load(IEnumerable<InternedString> packIds, Action onCompleteAction, bool unloadAfterLoad = false, bool temporarily = false, IEnumerable<InternedString> packIdsNeedTryCache = null)
        {
            var packsToLoad = GetPacksByIds(packIds);
            var packsLeft = packsToLoad.Count();
            if (packsLeft == 0)
            {
                onCompleteAction.InvokeEvent();
                NotifyPacksLoaded(packIds);
                return;
            }

            foreach (var pack in packsToLoad)
            {
                // Cache first when the pack was downloaded before or the caller asked for it. An
                // id found in the PlayerPrefs list therefore starts with LoadFromCache, using the
                // hash from the super pack record.
                var tryCacheFirst = DownloadedPacks.Contains(pack.id) || (packIdsNeedTryCache != null && packIdsNeedTryCache.Contains(pack.id));
                
                Action onSuccess = null;
                Action<IndexInfo.Error> onFail = null;
                // Retry budget for disk-space failures, separate for each pack. With the default
                // of 2, the third such failure is final.
                var attemptsCountDiskOutOfFreeSpace = Env.play.reference.GetIntOrDefault(DOWNLOADING_TRIES_COUNT_PARAM, 2);

                Env.crittercism.LeaveBreadcrumb(string.Format("dlc_load:{0}", pack.id));

                onSuccess = () =>
                {
                    // A cache hit whose content is Outdated is dropped and a remote load starts.
                    // The handlers stay attached, so the same closures handle that result, now
                    // with tryCacheFirst false.
                    if (tryCacheFirst && pack.status == AssetBundlePack.Status.Outdated)
                    {
                        pack.Unload();
                        tryCacheFirst = false;
                        pack.Load();
                        Logger.WarnFormat("Cache {0} is outdated. Remote will be loaded.", pack.id);
                    }
                    else 
                    {
                        Env.crittercism.LeaveBreadcrumb(string.Format("dlc_loaded:{0}", pack.id));

                        // Only an id not seen before is persisted; SaveAlreadyDownloadedPack
                        // rewrites the whole list and skips ids that are no longer in the table.
                        if (_downloaded != null && !_downloaded.Contains(pack.id))
                        {
                            _downloaded.Add(pack.id);
                            SaveAlreadyDownloadedPack();
                        }

                        // Each pack goes to exactly one place: it is unloaded at once, kept in the
                        // temporary list, or added once to the ordinary list. unloadAfterLoad wins
                        // over temporarily.
                        if (unloadAfterLoad)
                        {
                            pack.Unload();
                        }
                        else if (temporarily)
                        {
                            _temporarilyLoadedPacks.Add(pack);
                        }
                        else if (!_loadedPacks.Contains(pack))
                        {
                            _loadedPacks.Add(pack);
                        }

                        // The handlers detach themselves, so a later Load of the same pack does
                        // not run this pair again.
                        pack.OnSuccess -= onSuccess;
                        pack.OnFail -= onFail;

                        // packsLeft is shared through the closure by every handler of this call;
                        // with three packs, the third success brings it to zero and completes the
                        // batch.
                        packsLeft -= 1;
                        if (packsLeft == 0)
                        {
                            onCompleteAction.InvokeEvent();
                        }

                        NotifyPackLoaded(pack.id);
                    }
                };

                onFail = e =>
                {
                    // A cache miss falls back to a remote load once, without spending the
                    // disk-space budget.
                    if (tryCacheFirst)
                    {
                        Env.crittercism.LeaveBreadcrumb(string.Format("dlc_not_in_cache:{0}", pack.id));
                        tryCacheFirst = false;
                        pack.Load();
                        Logger.WarnFormat("Pack {0} is not found in cache cache. Remote will be loaded.", pack.id);
                    }
                    else
                    {
                        // A DiskOutOfFreeSpace error retries the remote load while the budget
                        // lasts; any other error, or an empty budget, is final.
                        if (e == IndexInfo.Error.DiskOutOfFreeSpace && attemptsCountDiskOutOfFreeSpace > 0)
                        {
                            Env.crittercism.LeaveBreadcrumb(string.Format("dlc_load_fail_disk_space:{0}", pack.id));
                            attemptsCountDiskOutOfFreeSpace--;
                            pack.Load();
                            Logger.WarnFormat("Pack {0} load fail by disk space error. Try to download again...", pack.id);
                        }
                        else
                        {
                            Env.crittercism.LeaveBreadcrumb(string.Format("dlc_load_fail:{0}", pack.id));

                            pack.OnSuccess -= onSuccess;
                            pack.OnFail -= onFail;

                            Logger.ErrorFormat("Pack '{0}' failed to load: {1}", pack.id, e);
                            // A final failure raises OnError and still notifies listeners, so
                            // LoadAndInstantiate callers get their listener run.
                            OnBundlePackOperationFailed(e);
                            NotifyPackLoaded(pack.id);
                        }
                    }
                };

                // The handlers are attached before the load starts, so a completion raised during
                // the Load call is still handled.
                pack.OnSuccess += onSuccess;
                pack.OnFail += onFail;

                if (tryCacheFirst)
                {
                    pack.LoadFromCache(pack.data.superPackRecord.Hash);
                } else
                {
                    pack.Load();
                }
            }
        }

        /// <summary>
        /// Unloads the pack and drops it from the ordinary list only; the temporary list keeps its
        /// entry.
        /// </summary>
        private void Unload(IAssetBundlePack pack)
        {
            if (pack != null)
            {
                pack.Unload();
                _loadedPacks.Remove(pack);
            }
        }

        /// <summary>
        /// Mandatory packs are never unloaded here, and only packs in the ordinary loaded list are
        /// affected.
        /// </summary>
        public void TryUnloadPack(InternedString packId)
        {
            IEnumerable<InternedString> mandatoryPacks = Services.DLCFlow.GetMandatoryPacksToLoad();
            if (mandatoryPacks.Contains(packId))
            {
                return;
            }

            var pack = _loadedPacks.FirstOrDefault(p => p.id == packId);
            if (pack != null)
            {
                Unload(pack);
            }
        }

        /// <summary>
        /// Unloads auto-unloadable packs in list order, earliest added first, until the count is at
        /// or below the cap or none are left. With a cap of 15 and 17 loaded packs, the first two
        /// weapon packs in the list are unloaded.
        /// </summary>
        public void TryUnloadPacks()
        {
            while (_loadedPacks.Count > _maxLoadedPacksCount)
            {
                var pack = _loadedPacks.FirstOrDefault(p => _autoUnloadablePacks.Contains(p.id));
                
                if (pack == null)
                {
                    break;
                }

                Unload(pack);
            }
        }

        public void TryUnloadUnusedPacks()
        {
            // Walks backward because Unload removes items from _loadedPacks; walking forward would
            // skip the item after each removal.
            for (int i = _loadedPacks.Count - 1; i >= 0; i--)
            {
                var pack = _loadedPacks[i];

                if (_unloadableAfterLoadPacks.Contains(pack.id))
                {
                    Unload(pack);
                }
            }
        }

        private IAssetBundlePack GetPackById(InternedString packId)
        {
            IAssetBundlePack ret;
            if (_packs.TryGetValue(packId, out ret))
            {
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Ids with no pack in the table are left out, and a pack asked for twice comes once.
        /// </summary>
        private List<IAssetBundlePack> GetPacksByIds(IEnumerable<InternedString> packIds)
        {
            return packIds.Select(GetPackById).Where(p => p != null).Distinct().ToList();
        }

        public AssetBundlePack.Status GetPackStatus(InternedString packId)
        {
            // Precondition: the id must be in the table, since a missing id gives a null pack
            // here.
            var pack = GetPackById(packId);
            return pack.status;
        }

        public IndexInfo.Error GetPackErrorState(InternedString packId)
        {
            var pack = GetPackById(packId);
            return pack.error;
        }

        public void UnloadTemporarilyLoadedPacks()
        {
            foreach (var pack in _temporarilyLoadedPacks)
            {
                pack.Unload();
            }
            _temporarilyLoadedPacks.Clear();
        }

        /// <summary>
        /// Returns the first Loading pack in dictionary enumeration order, or null when nothing is
        /// loading.
        /// </summary>
        public InternedString GetCurrentlyLoadingPack()
        {
            foreach (var pack in _packs.Values)
            {
                if (pack.status == AssetBundlePack.Status.Loading)
                {
                    return pack.id;
                }
            }
            return null;
        }

        /// <summary>
        /// Averages the progress of the packs now Loading. Two packs at 0.2 and 0.6 give 0.4, and
        /// no loading packs give 0.
        /// </summary>
        public float GetLoadingProgress()
        {
            float progress = 0;
            int packCount = 0;

            foreach (var pack in _packs.Values)
            {
                if (pack.status != AssetBundlePack.Status.Loading)
                {
                    continue;
                }

                progress += GetLoadingProgress(pack.id);
                packCount += 1;
            }
            if (packCount != 0)
            {
                progress /= packCount;
            }
            return Mathf.Clamp(progress, 0.0f, 1.0f);
        }

        public float GetLoadingProgress(InternedString packId)
        {
            var pack = GetPackById(packId);
            float progress = pack.loadingProgress;
            // NaN progress counts as zero, so the clamp and the averages above stay numeric.
            if (float.IsNaN(progress))
            {
                progress = 0.0f;
            }
            return Mathf.Clamp(progress, 0.0f, 1.0f);
        }

        public bool IsLoadingFromCache(InternedString packId)
        {
            var pack = GetPackById(packId);
            return pack.isLoadingFromCache;
        }

        /// <summary>
        /// Looks up through the super pack rather than the pack table; the result is null when no
        /// record holds the scene.
        /// </summary>
        public InternedString GetPackIdWithScene(InternedString scene)
        {
            var record = _superPack.GetPackRecordWithScene(scene);
            return record == null ? null : record.Id;
        }

        public List<InternedString> GetBasePacksForPack(InternedString packId)
        {
            var pack = GetPackById(packId);
            return pack.data.superPackRecord.BasePacks;
        }

        public int GetPackSize(InternedString packId)
        {
            var pack = GetPackById(packId);
            return pack.data.superPackRecord.Size;
        }

        private void OnBundlePackOperationFailed(IndexInfo.Error error)
        {
            if (OnError != null)
            {
                OnError(error);
            }
        }

        /// <summary>
        /// Delegates are immutable, so the combined delegate must be written back into the
        /// dictionary after adding the listener.
        /// </summary>
        private void AddPackLoadedListener(InternedString packId, Action listener)
        {
            if (listener == null)
            {
                return;
            }

            Action loadedEvent;
            if (_onPackLoadedEvents.TryGetValue(packId, out loadedEvent))
            {
                loadedEvent += listener;
                _onPackLoadedEvents[packId] = loadedEvent;
            }
            else 
            {
                _onPackLoadedEvents.Add(packId, listener);
            }
        }

		private void NotifyPacksLoaded(IEnumerable<InternedString> packs)
		{
			foreach (InternedString pack in packs)
			{
				NotifyPackLoaded(pack);
			}
		}

		private void NotifyPackLoaded(InternedString packId)
		{
			Action onPackLoaded;
            // Ids without listeners are ignored.
            if (!_onPackLoadedEvents.TryGetValue(packId, out onPackLoaded))
			{
				return;
			}

			onPackLoaded.InvokeEvent();
			_onPackLoadedEvents.Remove(packId);
		}

        /// <summary>
        /// Resets every pack object, then clears and nulls the table, so the next Init finds no old
        /// packs to reuse.
        /// </summary>
        private void Reset()
        {
            if (_packs != null)
            {
                foreach (var pack in _packs.Values)
                {
                    pack.Reset();
                }
                _packs.Clear();
                _packs = null;
            }
        }

        /// <summary>
        /// Since each saved id is followed by a separator, the split ends with one empty entry;
        /// SaveAlreadyDownloadedPack drops empty ids on the next write.
        /// </summary>
        private List<InternedString> GetAlreadyDownloadedPacks()
        {
            var ret = new List<InternedString>();
            if (PlayerPrefs.HasKey(PACKS_KEY))
            {
                var packs = PlayerPrefs.GetString(PACKS_KEY, string.Empty);
                ret = packs.Split(PACKS_SEPARATOR)
                    .Select(s => new InternedString(s))
                    .ToList();
            }

            return ret;
        }

        /// <summary>
        /// Writes only ids present in the current table; with downloaded ids a and b both in the
        /// table, the stored value is "a;b;".
        /// </summary>
        private void SaveAlreadyDownloadedPack()
        {
            var strBuilder = string.Empty;
            foreach (string packId in _downloaded)
            {
                if (!InternedString.IsNullOrEmpty(packId) && _packs.ContainsKey(packId))
                {
                    strBuilder += packId + PACKS_SEPARATOR;
                }
            } 

            PlayerPrefs.SetString(PACKS_KEY, strBuilder);
        }

        private void CollectAutoUnloadablePacks()
        {
            var mandatoryPackIds = Services.DLCFlow.GetMandatoryPacksToLoad();

            // Weapon references whose pack id is not InternedString.Empty by reference are kept;
            // mandatory packs are removed next.
            var gearPackIds = Env.play.reference.GetAll<PlayerWeaponRef>()
                .Select(w => w.pack_id)
                .Where(p => !ReferenceEquals(p, InternedString.Empty));

            var autoUnloadablePackIds = gearPackIds.Except(mandatoryPackIds);
            _autoUnloadablePacks = new HashSet<InternedString>(autoUnloadablePackIds);
        }

        private void CollectUnloadableAfterLoadPacks()
        {
            var mandatoryPackIds = Services.DLCFlow.GetMandatoryPacksToLoad();

            var unloadableAfterLoadInConfig = Env.play.reference.GetAll<PackRef>()
                .Where(p => p.can_be_unloaded_after_load)
                .Select(p => p.id);

            var unloadableAfterLoadPacks = unloadableAfterLoadInConfig.Except(mandatoryPackIds);
            _unloadableAfterLoadPacks = new HashSet<InternedString>(unloadableAfterLoadPacks);
        }

        /// <summary>
        /// Clears the stored download list first, so it is cleared even without a table, while
        /// _downloaded in memory keeps its ids. The table is emptied rather than nulled, so lookups
        /// find nothing until the next Init.
        /// </summary>
        public void UnloadAll()
        {
            PlayerPrefs.SetString(PACKS_KEY, string.Empty);

            if (_packs == null)
            {
                return;
            }

            foreach (var pack in _packs)
            {
                Unload(pack.Value);
            }
            _packs.Clear();
        }

        public class Logger : LoggerSingleton<DLC.Logger>
        {
            public Logger()
            {
                SetLoggerName("DLC.DLC");
            }
        }
    }
}
