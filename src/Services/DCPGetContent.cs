/*
 * Fetches the game's reference configs through the dynamic content pipeline and hands them, with
 * the A/B testing resolution, to onDCPSuccess. Start either builds an offline result from embedded
 * data, or initialises the pipeline and runs a check. The check's report drives
 * Handle_DCPSuccessGetAbtesting, which registers the two reference files and the super packs and
 * starts the content update; that update's success lands in Handle_DCPSuccess. Failures go to
 * onDCPFail, onConfigsDonwloadFail, onVerObsolete or onVerDeprecated, each followed by Finish.
 * _errorCode and _checkReportFiles are filled by the download-failure callback and passed along
 * with onDCPFail, while Update reports progress as long as the pipeline is busy.
 */
using System.Linq;
using System.Collections.Generic;
using Zenmetor.ABTesting;
using Zenmetor.Crittercism;
using Zenmetor.ContractKiller3;
using DCP = Zenmetor.DynamicContentPipeline;
using CC = Zenmetor.DynamicContentPipeline.CustomConfigs;
using UnityEngine;
using System;
using System.IO;
using Compression;
using DLC;

namespace Services
{
    class DCPGetContent : GameAction
    {
        /// <summary>
        /// Key used both to register the A/B-tested file and to look up its version in the
        /// resolution data; the local file under the temporary cache path is named after it too.
        /// </summary>
        private const string REF_NAME = "reference";
        private const string REF_OVERRIDE_NAME = "reference_override";

        /// <summary>
        /// Output handed to onDCPSuccess. The two streams come from GetConfigData, possibly wrapped
        /// in an LZ4 decompression stream, and nothing here closes them, so the receiver owns them.
        /// </summary>
        public class Result
        {
            public string ABTestingVairiantId;
            public Dictionary<string, string> ABTestingResolve;
            public Stream reference;
            public Stream reference_override;
        }

        private Action onVerObsolete;
        private Action onVerDeprecated;
        private Action<OperationErrorCode> onConfigsDonwloadFail;
        private Action<Exception, OperationErrorCode, CC.CheckReport.FileInfo[]> onDCPFail;
        private Action<Result> onDCPSuccess;

        private IOperationStatus progressIndicator;

        /// <summary>
        /// Highest percentage shown so far, on a 0..70 scale; Update only ever raises it, so the
        /// displayed value never goes backwards.
        /// </summary>
        private float _progress = 0;
        /// <summary>
        /// Reset in Start and set by the failure callback or the version handlers; onDCPFail
        /// receives it, so a failure reported by the pipeline carries the last cause recorded here.
        /// </summary>
        private OperationErrorCode _errorCode = OperationErrorCode.NO_ERROR;
        /// <summary>
        /// Files from the last failed download report; stays null when no download failure was
        /// seen.
        /// </summary>
        private CC.CheckReport.FileInfo[] _checkReportFiles;

        /// <summary>
        /// Chosen in Start: an offline provider when DCP is skipped, otherwise one that registers
        /// and reads downloaded super packs.
        /// </summary>
        private ISuperPacksProvider _superPackProvider;
        private Zenmetor.ContractKiller3.DoRarely _periodTimer = new Zenmetor.ContractKiller3.DoRarely();

        public DCPGetContent(Action<Result> onDCPSuccess, Action onVerObsolete, 
            Action onVerDeprecated, Action<OperationErrorCode> onConfigsDonwloadFail,
            Action<Exception, OperationErrorCode, CC.CheckReport.FileInfo[]> onDCPFail, IOperationStatus progressIndicator)
        {
            this.onVerObsolete = onVerObsolete;
            this.onVerDeprecated = onVerDeprecated;
            this.onConfigsDonwloadFail = onConfigsDonwloadFail;
            this.onDCPFail = onDCPFail;
            this.onDCPSuccess = onDCPSuccess;
            
            this.progressIndicator = progressIndicator;
        }

        public override void Start()
        {
            _errorCode = OperationErrorCode.NO_ERROR;
            // Subscribed before either branch, so progress reporting runs on both paths; Release
            // removes it.
            Env.OnUpdate += Update;

            // Offline path: no network use; the result comes from embedded reference files and a
            // fixed resolution whose variant and reference ids are both "Offline".
            if (Env.flags.Has(EnvFlags.SkipDCP))
            {
                _superPackProvider = new DLC.SuperPacksProviderOffline();
                var result = new Result
                    {
                        reference = ReferenceReader.ReadDefaultOffline(),
                        reference_override = ReferenceReader.ReadDefaultOfflineOverride(),
                        ABTestingVairiantId = "Offline",
                        ABTestingResolve = new Dictionary<string, string>() 
                            { 
                                { "VariantId", "Offline" }, 
                                { "referenceId", "Offline" }, 
                                { REF_NAME, "reference.xml(embeded)" }, 
                                { REF_OVERRIDE_NAME, "reference_override.xml(embeded)" } 
                            }
                    };                    
                
                var dlc = _superPackProvider.ReadDownloadedSuperPack();
                // A missing super pack is tolerated here; the offline result is still delivered.
                if (dlc != null)
                    Env.dlc.dlc.SetSuperPack(dlc);

                // The offline resolution sets the analytics throttling up, as the server's does.
                Env.gameAnalytics.throttling.Init(result.ABTestingResolve);
                LangUtils.InvokeEvent(onDCPSuccess, result);
                Finish();
                return;
            }

            _superPackProvider = new SuperPacksProvider();
            
            // Clears registrations left by earlier pipeline users, such as the environment step,
            // so this run downloads only this step's files.
            DCP.CustomConfigs.UnregisterAll();
            _checkReportFiles = null;

            // LOCALE is set before the resolver is created and the check runs, so the A/B request
            // sees the current locale.
            Zenmetor.ABTesting.ABTesting.parameters.Set("LOCALE", Zenmetor.Localization.Strings.Locale);

            // The A/B testing request uses the configured operation timeout for
            // TelbeToABTesting.
            var abtestingResolver = new TelbetoABTestingResolver(Env.ids.cgsCode, Env.netflow.GetOperationTimeout(OperationCode.TelbeToABTesting), null);

            DCP.DynamicContent.Init(Env.props.GetStartupUrl(), abtestingResolver);

            DCP.DynamicContent.OnObsoleteForcedUpdate = Handle_ObsoleteForcedUpdate;
            DCP.DynamicContent.OnDeprecatedForcedUpdate = Handle_DeprecatedForcedUpdate;
            DCP.DynamicContent.OnFail = Handle_DLCFail;
            // Added with += while the other handlers are assigned; Handle_DCPSuccessGetAbtesting
            // removes itself on its first call.
            DCP.DynamicContent.onCheckFinished += Handle_DCPSuccessGetAbtesting;
            // The screen is kept awake for the download; each terminal handler below sets it back
            // to SystemSetting.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // If an update is already running, no second check is started.
            if (!DCP.DynamicContent.IsUpdateInProgress())
                DCP.DynamicContent.CheckForUpdates(DCP.DynamicContent.CheckOptions.Immediate);
        }
        
        private void Update()
        {
            if (progressIndicator != null)
            {   
                // Progress is refreshed only when the timer fires and the pipeline is busy, not on
                // every frame.
                if( _periodTimer.DoEvery(1f) && DCP.DynamicContent.IsUpdateInProgress())
                {
                    // While the connection is offline or unsupported, the percentage is frozen,
                    // but the text below is still refreshed with the last value.
                    if (Zenmetor.Platform.Networking.connectionStatus != Zenmetor.Platform.Networking.InternetConnectionStatus.Offline && Zenmetor.Platform.Networking.connectionStatus != Zenmetor.Platform.Networking.InternetConnectionStatus.Unsupported)
                    {
                        GameMessenger.Get<LoadingHintMessage>().Send(string.Empty);

                        // Pipeline progress maps onto 0..70: for example, Progress 0.5 gives 35
                        // and 0.99 gives 69.
                        var newProgress = Mathf.RoundToInt(DCP.DynamicContent.Progress * 70);
                        
                        // Only increases are kept and logged as a breadcrumb: a jump from 35 to 40
                        // logs once, and a drop to 30 is ignored.
                        if (_progress < newProgress)
                        {
                            _progress = newProgress;

                            Env.crittercism.LeaveBreadcrumb(string.Format("loading_progress:{0}%", _progress));
                        }
                    }

                    progressIndicator.text = Zenmetor.Localization.Strings.GetParticularStringFormat(
                                    "Message while game updates content from server",
                                    "LID_LOADING_PERCENT",
                                    _progress);

                    GameMessenger.Get<LoadingProgressMessage>().Send(new Zenmetor.ContractKiller3.ProgressData_Message(1, "Loading configs " + _progress + "%"));
                }   
            }
        }

        protected override void Release()
        {
            base.Release();
            // Pairs with the subscription in Start, so a finished action stops receiving updates.
            Env.OnUpdate -= Update;            
        }

        /// <summary>
        /// Obsolete and deprecated builds are handled the same way: the pipeline stops and
        /// onVerObsolete or onVerDeprecated fires.
        /// </summary>
        private void Handle_ObsoleteForcedUpdate(DCP.ForcedUpdateResolver resolver)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            resolver.StopPipeline();
            _errorCode = OperationErrorCode.INVALID_VERSION;
            LangUtils.InvokeEvent(onVerObsolete);
            Finish();
        }

        /// <summary>
        /// The deprecated case goes to onVerDeprecated from the constructor.
        /// </summary>
        private void Handle_DeprecatedForcedUpdate(DCP.ForcedUpdateResolver resolver)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            resolver.StopPipeline();
            _errorCode = OperationErrorCode.INVALID_VERSION;
            LangUtils.InvokeEvent(onVerDeprecated);
            Finish();
        }

        private void Handle_DLCFail(Exception error)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            LangUtils.InvokeEvent(onDCPFail, error, _errorCode, _checkReportFiles);
            Finish();
        }

        private void Handle_DCPSuccessGetAbtesting(DCP.DynamicContent.ICheckReport report)
        {
            // Removes itself first, so this handler runs once per Start.
            DCP.DynamicContent.onCheckFinished -= Handle_DCPSuccessGetAbtesting;
            
            // Without a resolution, content can't be selected. An obsolete or deprecated binary is
            // reported through onVerObsolete in both cases; anything else is reported as a failure
            // with the current _errorCode.
            if (report.newABTestingResolution == null)
            {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                if (report.isBinaryObsolete || report.isBinaryDeprecated)
                {
                    _errorCode = OperationErrorCode.INVALID_VERSION;                        
                    LangUtils.InvokeEvent(onVerObsolete);
                }
                else
                {
                    var ex = new Exception("ABTesting resolution is not valid");
                    LangUtils.InvokeEvent(onDCPFail, ex, _errorCode, _checkReportFiles);
                }
                
                Finish();
                return;
            }
                
            // Both reference files are registered as A/B-tested downloads stored at the cache
            // paths that Handle_DCPSuccess later opens.
            CC.RegisterABTestedDownloadableFile(REF_NAME, RefFilename);
            CC.RegisterABTestedDownloadableFile(REF_OVERRIDE_NAME, RefOverrideFilename);
                
            // Download-failure policy: a file that hit a full disk fails the update with
            // DiskOutOfFreeSpaceException. Any other failure records ERROR_ON_LOAD_GAME_CONFIGS,
            // shows a bad-connection hint and asks the resolver to retry instead of failing.
            CC.OnDownloadingFailed = (CC.Resolver resolver) =>
            {
                var log = string.Empty;

                // Kept so that onDCPFail can report which files failed.
                _checkReportFiles = resolver.checkReport.Files;
                
                foreach (var info in resolver.checkReport.Files)
                {
                    log += "url = " + info.LastTriedUrl + " file = " + info.Filename + " onlineState = " + info.onlineState + " | ";

                    if (info.onlineState == CC.CheckReport.FileInfo.OnlineState.DiskOutOfFreeSpace)
                    {
                        _errorCode = OperationErrorCode.DISK_OUT_OF_FREE_SPACE;
                        
                        resolver.Fail(new DCP.DiskOutOfFreeSpaceException(string.Format("Not enough space to load file named \"{0}\"",
                                                                                        info.Filename)));
                        
                        // The first full-disk file decides the outcome; later files are not
                        // inspected.
                        return;
                    }
                }
                
                _errorCode = OperationErrorCode.ERROR_ON_LOAD_GAME_CONFIGS;
                                            
                GameMessenger.Get<LoadingHintMessage>().Send(Zenmetor.Localization.Strings.GetString("LID_BAD_INTERNET_CONNECTION_ON_LOADING_START_CONFIGS"));

                resolver.Retry();
            };
            
            _superPackProvider.RegisterSuperPacksForDownloading(report.newABTestingResolution);

            // Assigned before the update starts, so the success handler is already in place when
            // the update completes.
            DCP.DynamicContent.OnSuccess = Handle_DCPSuccess;
            DCP.DynamicContent.StartContentUpdate(DCP.DynamicContent.UpdateOptions.ABTestingFromOnLastCheckReport);
        }
        
        private void Handle_DCPSuccess()
        {
            LoadingLogger.Info("DCPGetContent --> Handle_DCPSuccess");
            GameMessenger.Get<LoadingHintMessage>().Send(string.Empty);
                        
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Stream reference;
            Stream reference_override;
            
            // A missing or unreadable reference file throws from File.OpenRead or the header read.
            // Either way the exception is logged and reported as ERROR_ON_DECODE_REFERENCE_CONFIGS
            // through onConfigsDonwloadFail, not through onDCPFail.
            try
            {
                reference = GetConfigData(RefFilename);

                reference_override = GetConfigData(RefOverrideFilename);
            }
            catch (Exception e)
            {
                Crittercism.LogHandledException(e);

                LangUtils.InvokeEvent(onConfigsDonwloadFail, OperationErrorCode.ERROR_ON_DECODE_REFERENCE_CONFIGS);
                Finish();
                return;
            }
            
            var superPack = _superPackProvider.ReadDownloadedSuperPack();

            // A missing super pack doesn't stop success; it only records ERROR_ON_READ_SUPER_PACK
            // in _errorCode.
            if (superPack != null)
            {
                Env.dlc.dlc.SetSuperPack(superPack);
            }
            else
            {
                _errorCode = OperationErrorCode.ERROR_ON_READ_SUPER_PACK;
            }

            var result = new Result
                {
                    reference = reference,
                    reference_override = reference_override,
                    ABTestingVairiantId = DCP.DynamicContent.ABTestingResolution.VariantId,
                };

            // Copies the time and id values into the A/B parameters and initialises analytics
            // throttling before the result is handed out.
            UpdateAbtestingParameters();

            result.ABTestingResolve = new Dictionary<string, string>(DCP.DynamicContent.ABTestingResolution.Data);
            
            // The resolution data must hold a "reference" entry: the indexer throws
            // KeyNotFoundException otherwise, and this lookup sits outside the try above.
            Env.version = result.ABTestingResolve[REF_NAME];
            NetworkAnalytics.Event.SetEnabled(NetworkAnalytics.Utils.GetStateFromABTesting(result.ABTestingResolve));

            LangUtils.InvokeEvent(onDCPSuccess, result);
            Finish();
            LoadingLogger.Info("DCPGetContent --> Handle_DCPSuccess - complete");
        }

        /// <summary>
        /// Copies only those of the four reserved keys that are present. __RawId and __RandomId are
        /// parsed as int, so "42" becomes 42, and a non-numeric value throws FormatException.
        /// </summary>
        private void UpdateAbtestingParameters()
        {
            var abTestingResolution = new Dictionary<string, string>(DCP.DynamicContent.ABTestingResolution.Data);

            if (abTestingResolution.ContainsKey("__DateTime"))
            {
                ABTesting.parameters.Set("__DateTime", abTestingResolution["__DateTime"]);
            }
            
            if (abTestingResolution.ContainsKey("__FirstLaunchDateTime"))
            {
                ABTesting.parameters.Set("__FirstLaunchDateTime", abTestingResolution["__FirstLaunchDateTime"]);
            }
            
            if (abTestingResolution.ContainsKey("__RawId"))
            {
                ABTesting.parameters.Set("__RawId", int.Parse(abTestingResolution["__RawId"]));
            }
            
            if (abTestingResolution.ContainsKey("__RandomId"))
            {
                ABTesting.parameters.Set("__RandomId", int.Parse(abTestingResolution["__RandomId"]));
            }
            
            Env.gameAnalytics.throttling.Init(abTestingResolution);
        }

        private static string RefFilename
        {
            get { return GetLocalFilename(REF_NAME); }
        }

        private static string RefOverrideFilename
        {
            get { return GetLocalFilename(REF_OVERRIDE_NAME); }
        }

        /// <summary>
        /// Builds the local path for a downloaded file: REF_NAME gives a file named "reference"
        /// inside Application.temporaryCachePath.
        /// </summary>
        private static string GetLocalFilename(string filename)
        {
            return Path.Combine(Application.temporaryCachePath, filename);
        }

        /// <summary>
        /// Opens the file and peeks at an LZ4 header. The stream is wrapped in a decompression
        /// stream when the header is present with a positive block length; otherwise the raw file
        /// stream is returned.
        /// </summary>
        private static Stream GetConfigData(string filename)
        {
            Stream result = File.OpenRead(filename);

            var lz4header = LZ4Header.ReadFromStream(result);

            if (lz4header != null && lz4header.BlockLen > 0)
            {
                result = new LZ4Decoder.DecompressionStream(result);
            }           

            // Reading the header advanced the position, so the returned stream is set back to 0
            // before the caller reads it.
            result.Position = 0;
            return result;
        }
    }
}
