/*
 * Downloads the environment and maintenance configs through the dynamic content pipeline, decodes
 * them from JSON and passes both to onDCPSuccess. Start either builds fixed offline values, or
 * registers the two files under baseUrl and wires the pipeline handlers. Depending on onStart, it
 * then runs a full update or first checks whether an update is needed at all. Handle_DCPSuccess
 * reads the stored files back from disk, so it also serves the case where the check finds nothing
 * new. _errorCode and _checkReportFiles are set by the download-failure callback and travel with
 * onDCPFail, and CanAvoidMaintenance is a separate static query cached in Env.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zenmetor.Crittercism;
using Zenmetor.JSON;
using DCP = Zenmetor.DynamicContentPipeline;
using CC = Zenmetor.DynamicContentPipeline.CustomConfigs;
using GC = Zenmetor.ContractKiller3.Game.Server;
using System.Text;
using UnityEngine;

namespace Services
{
    public class DCPGetEnvironment : GameAction
    {
        /// <summary>
        /// Holds the decoded contents of the two downloaded JSON files, or fixed values in offline
        /// mode.
        /// </summary>
        public class Result
        {
            public class EnvironmentState
            {
                public string gameId;
                public string cgsId;
                public string edgeServerUrl;
                public string envId;
                public int maxRetryCount;

                /// <summary>
                /// Starts as an empty map, so the offline result has a non-null timeouts table;
                /// cmdTimeouts has no initializer and stays null there.
                /// </summary>
                public Dictionary<OperationCode, int> timeouts = new Dictionary<OperationCode, int>();

                public string telbetoStore;

                public string kontagentEnabled;
                public string kontagentIdPROD;
                public string kontagentIdQA;

                public string zenmetorAnalyticEnabled;
                public string zenmetorAnalyticRegion;
                public string zenmetorAnalyticAccountId;
                public string zenmetorAnalyticIdentityPoolId;
                public string zenmetorAnalyticUnauthRoleArn;
                public string zenmetorAnalyticAuthRoleArn;
                public string zenmetorAnalyticStreamNameQA;
                public string zenmetorAnalyticStreamNamePROD;
                public string zenmetorAnalyticAppNameQA;
                public string zenmetorAnalyticAppNamePROD;
                public string zenmetorAnalyticEnvQA;
                public string zenmetorAnalyticEnvPROD;
                public string zenmetorGeolocationURL;

                public bool zenmetorAdjustLive;
                public string zenmetorAdjustAppToken;
                public string zenmetorAdjustIapEventToken;
                public string zenmetorAdjustTutorialEventToken;

                public string actualAssetBundlesVersion;
                public bool crittercismEnabled;
                public string crittercismAppId;

                public Dictionary<string, int> cmdTimeouts;
            }

            public class MaintenanceState
            {
                /// <summary>
                /// OFF is 0, the default, so an offline MaintenanceState, which sets neither status
                /// nor throttle, reports both as OFF.
                /// </summary>
                public enum Status
                {
                    OFF = 0,
                    ON = 1
                }

                public enum Throttle
                {
                    OFF = 0,
                    ON = 1
                }

                public Status status;
                public string message;
                public Throttle throttle;
                public string throttleMessage;
                /// <summary>
                /// Kept as a string; the offline result sets it to "0".
                /// </summary>
                public string pvp_throttle_blocking_percentage;
            }

            public EnvironmentState environmentState;
            public MaintenanceState maintenanceState;
        }

        /// <summary>
        /// Each name serves both as the URL suffix after baseUrl and as the local file name under
        /// the game's files path.
        /// </summary>
        private const string Environment_config = "Environment.config";
        private const string Maintenance_config = "Maintenance.config";
        private const string Local_config = "Local.config";

        private Action onVerObsolete;
        private Action onVerDeprecated;
        private Action<OperationErrorCode> onConfigsDonwloadFail;
        private Action<Exception, OperationErrorCode, CC.CheckReport.FileInfo[]> onDCPFail;
        private Action<Result> onDCPSuccess;

        private IOperationStatus progressIndicator;
        /// <summary>
        /// Base URL the two config files are fetched from; "/" and the file name are appended to
        /// it.
        /// </summary>
        private string baseUrl;
        /// <summary>
        /// When true, a full update runs straight away; when false, a check runs first and the
        /// update only if needed.
        /// </summary>
        private bool onStart;
        
        private OperationErrorCode _errorCode = OperationErrorCode.NO_ERROR;
       
        private CC.CheckReport.FileInfo[] _checkReportFiles;

        public DCPGetEnvironment(string baseUrl, bool onStart, Action<Result> onDCPSuccess, Action onVerObsolete, 
            Action onVerDeprecated, Action<OperationErrorCode> onConfigsDonwloadFail,
            Action<Exception, OperationErrorCode, CC.CheckReport.FileInfo[]> onDCPFail, IOperationStatus progressIndicator)
        {
            this.onVerObsolete = onVerObsolete;
            this.onVerDeprecated = onVerDeprecated;
            this.onConfigsDonwloadFail = onConfigsDonwloadFail;
            this.onDCPFail = onDCPFail;
            this.onDCPSuccess = onDCPSuccess;
            
            this.progressIndicator = progressIndicator;
            this.baseUrl = baseUrl;
            this.onStart = onStart;
        }

        public override void Start()
        {
            _errorCode = OperationErrorCode.NO_ERROR;
            Env.OnUpdate += Update;

            // Offline path: fixed ids, envId "dev", two retries and localized maintenance
            // messages; no file is read or written.
            if (Env.flags.Has(EnvFlags.SkipDCP))
            {                                                 
                var environmentState = new Result.EnvironmentState
                    {
                        gameId = "offline_mode",
                        edgeServerUrl = "offline_mode",
                        envId = "dev",                              
                        cgsId = "offline_mode",     
                        maxRetryCount = 2                           
                    };                    
                
                        
                var maintenanceState = new Result.MaintenanceState
                {
                    message = Zenmetor.Localization.Strings.GetParticularString("System message", "Server Maintenance is being held. Please, try again later"),
                    throttleMessage = Zenmetor.Localization.Strings.GetParticularString("System message", "Game servers are overloaded. Please, try again later"),
                    pvp_throttle_blocking_percentage = "0"
                };
                 
                
                LangUtils.InvokeEvent(onDCPSuccess, new Result
                    {
                        environmentState = environmentState,
                        maintenanceState = maintenanceState,
                    });

                Finish();
                return;
            }

            // Clears earlier registrations, so only these two files are downloaded in this run.
            DCP.CustomConfigs.UnregisterAll();
            CC.RegisterDownloadableFile(new string[] { baseUrl + "/" + Environment_config }, Path.Combine(AJavaTools.GameInfo.GetFilesPath(), Environment_config));
            CC.RegisterDownloadableFile(new string[] { baseUrl + "/" + Maintenance_config }, Path.Combine(AJavaTools.GameInfo.GetFilesPath(), Maintenance_config));

            // Initialised with a null A/B testing resolver, unlike the content step.
            DCP.DynamicContent.Init(Env.props.GetStartupUrl(), null);

            DCP.DynamicContent.OnObsoleteForcedUpdate = Handle_ObsoleteForcedUpdate;
            DCP.DynamicContent.OnDeprecatedForcedUpdate = Handle_DeprecatedForcedUpdate;
            DCP.DynamicContent.OnFail = Handle_DLCFail;
            DCP.DynamicContent.OnSuccess = Handle_DCPSuccess;

            _checkReportFiles = null;
            // Unlike the content step, this callback never retries. A full disk fails with
            // DiskOutOfFreeSpaceException, and any other failure fails with
            // BadInternetConnectionException, whose message lists every file as "url = … file = …
            // onlineState = … | ".
            CC.OnDownloadingFailed = (CC.Resolver resolver) =>
            {
                var log = string.Empty;

                _checkReportFiles = resolver.checkReport.Files;
                
                foreach (var info in resolver.checkReport.Files)
                {
                    log += "url = " + info.LastTriedUrl + " file = " + info.Filename + " onlineState = " + info.onlineState + " | ";

                    if (info.onlineState == CC.CheckReport.FileInfo.OnlineState.DiskOutOfFreeSpace)
                    {
                        _errorCode = OperationErrorCode.DISK_OUT_OF_FREE_SPACE;
                        resolver.Fail( new DCP.DiskOutOfFreeSpaceException(string.Format("Not enough space to load file named \"{0}\"", info.Filename)));
                        // Stops at the first full-disk file; the remaining files are neither
                        // checked nor logged.
                        return;
                    }
                }
                
                _errorCode = OperationErrorCode.ERROR_ON_LOAD_ENVIRONMENT_CONFIGS;
                resolver.Fail(new DCP.BadInternetConnectionException(string.Format("Bad internet connection on download files: \"{0}\"", log)));
            };

            // Gives custom dynamic content the same progress-meter share as asset bundles.
            DCP.DynamicContent.ProgressMeterSplitting[DCP.DynamicContent.UpdateScope.CustomDynamicContent] =
                DCP.DynamicContent.ProgressMeterSplitting[DCP.DynamicContent.UpdateScope.AssetBundles];

            // The screen is kept awake during the download; each terminal handler restores
            // SystemSetting, including the direct success path from the check.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // If an update is already running, nothing new is started here; the handlers assigned
            // above are already set for its outcome.
            if (!DCP.DynamicContent.IsUpdateInProgress())
            {
                if (onStart)
                {
                    DCP.DynamicContent.StartContentUpdate(DCP.DynamicContent.UpdateOptions.FromScratch);
                }
                else
                {
                    // Subscribed only on this path; the handler removes itself on its first call.
                    DCP.DynamicContent.onCheckFinished += OnDCPCheckForUpdatesFinished;
                    DCP.DynamicContent.CheckForUpdates(DCP.DynamicContent.CheckOptions.Immediate);
                }
            }
        }

        private void OnDCPCheckForUpdatesFinished(DCP.DynamicContent.ICheckReport obj)
        {
            DCP.DynamicContent.onCheckFinished -= OnDCPCheckForUpdatesFinished;
            // A full update runs when the binary is obsolete or deprecated, or when the report
            // lists new custom content; otherwise the files already stored locally are decoded
            // directly.
            if (obj.isBinaryObsolete || obj.isBinaryDeprecated || (obj.newCustomDynamicContent != null && obj.newCustomDynamicContent.Length > 0))
            {
                DCP.DynamicContent.StartContentUpdate(DCP.DynamicContent.UpdateOptions.FromScratch);
            }
            else
            {
                Handle_DCPSuccess();
            }
        }

        private void Update()
        {
            if (progressIndicator != null)
            {
                if (DCP.DynamicContent.IsUpdateInProgress())
                {
                    // Mapped to 0..100 on every frame, without keeping a maximum: Progress 0.37
                    // shows 37.
                    var progress = Mathf.RoundToInt(DCP.DynamicContent.Progress * 100);
                
                    progressIndicator.text = Zenmetor.Localization.Strings.GetParticularStringFormat(
                                    "Message while game updates content from server",
                                    "LID_LOADING_PERCENT",
                                    progress);
                }
                
            }
        }

        protected override void Release()
        {
            base.Release();
            Env.OnUpdate -= Update;            
        }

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

        private void Handle_DCPSuccess()
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            var result = new Result();

            // The files are read from the same local paths they were registered to download into.
            // A missing file or bad JSON in either one throws and is reported as
            // ERROR_ON_DECODE_ENVIRONMENT_CONFIGS through onConfigsDonwloadFail.
            try
            {
                result.environmentState = JSONCodec.Decode<Result.EnvironmentState>(
                                            Encoding.UTF8.GetString(
                                            StorageManager.ReadFromLocation(
                                            Path.Combine(AJavaTools.GameInfo.GetFilesPath(), Environment_config))),
                                                    "Zenmetor.ContractKiller3.Game.Server.");

                result.maintenanceState = JSONCodec.Decode<Result.MaintenanceState>(
                                            Encoding.UTF8.GetString(
                                            StorageManager.ReadFromLocation(
                                            Path.Combine(AJavaTools.GameInfo.GetFilesPath(), Maintenance_config))),
                                                    "Zenmetor.ContractKiller3.Game.Server.");
            }
            catch (Exception e)
            {
                Crittercism.LogHandledException(e);

                LangUtils.InvokeEvent(onConfigsDonwloadFail, OperationErrorCode.ERROR_ON_DECODE_ENVIRONMENT_CONFIGS);
                Finish();
                return;
            }

            LangUtils.InvokeEvent(onDCPSuccess, result);
            Finish();
        }

        /// <summary>
        /// Decided on the first call and cached in Env.canAvoidMaintenance: true when Local.config
        /// exists in the temporary cache path as a file or a directory. Later calls return the
        /// cached value, and any exception is logged and gives false.
        /// </summary>
        public static bool CanAvoidMaintenance()
        {
            try
            {
                if (!Env.canAvoidMaintenance.HasValue)
                {
                    var localConfig = Path.Combine(Application.temporaryCachePath, Local_config);
                    Env.canAvoidMaintenance = File.Exists(localConfig) || Directory.Exists(localConfig);
                    Debug.Log("DDD: canAvoidMaintenance " + Path.Combine(Application.temporaryCachePath, Local_config) + " " + Env.canAvoidMaintenance);
                }

                return Env.canAvoidMaintenance.Value;
            }
            catch (Exception e)
            {
                Crittercism.LogHandledException(e);
                return false;
            }
        }
    }
}
