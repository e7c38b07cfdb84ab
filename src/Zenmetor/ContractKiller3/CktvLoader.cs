/*
 * Opens a modal loading dialog for a clan war battle replay, downloads its header and body texts
 * in parallel, and on success builds the replay data and opens the replay screen. A small state
 * machine in SetState, keyed on _fromState, joins the two download callbacks: the first successful
 * callback starts a wait, and the second moves on to parsing. Any failure ends in DownloadFailure,
 * which either hands control back through the caller's callback or shows an error dialog.
 */
using System;
using Zenmetor.ContractKiller3.ClanWars;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;
using Action = System.Action;

namespace Zenmetor.ContractKiller3
{
    public class CktvLoader : ModalDialogContent
    {
        /// <summary>
        /// Instantiates the loader prefab as a modal dialog and passes it the log entry; the
        /// downloads begin later, from Start. If onFailure is given, it replaces the built-in error
        /// dialog.
        /// </summary>
        public static void ShowCktvLoader(ClanWarBattleLogEntry logEntry, Action onFailure)
        {
            var cktvLoader = ModalDialog.CreateFrom("GUI/Menu/Prefabs/Screens/CktvLoader") as CktvLoader;

            cktvLoader.InitCktvLoader(logEntry, onFailure);
        }

        /// <summary>
        /// One-element arrays because the download manager takes a list of URLs; index 0 holds the
        /// only URL used.
        /// </summary>
        private readonly string[] _headerUrls = new string[1];
        private readonly string[] _bodyUrls = new string[1];
        private Action _onFailure;
        private ClanWarBattleLogEntry _logEntry;

        /// <summary>
        /// Ticked from Update. Its isRunning flag gates SetState, and DownloadOk hands it 0.25
        /// together with the callback that opens the replay screen.
        /// </summary>
        private CktvUtil.EggTimer _eggTimer;

        /// <summary>
        /// Resolves both data URLs from the log entry and logs them; empty URLs are not rejected
        /// here but in BeginDownloadData_WaitForData.
        /// </summary>
        private void InitCktvLoader(ClanWarBattleLogEntry logEntry, Action onFailure)
        {
            _onFailure = onFailure;
            _logEntry = logEntry;

            string headerUrl;
            string bodyUrl;
            CktvServerUtil.GetCktvDataUrl(logEntry, out headerUrl, out bodyUrl);
            _headerUrls[0] = headerUrl;
            _bodyUrls[0] = bodyUrl;
            CktvLogger.Instance.Info("LOADER head URL: {0}", headerUrl);
            CktvLogger.Instance.Info("LOADER body URL: {0}", bodyUrl);
            Init();
        }

        /// <summary>
        /// _fromState holds the last step entered, not a target step.
        /// </summary>
        private enum CktvLoaderState
        {
            BeginDownloadData,
            WaitForData,
            DownloadFailure,
            DownloadOk
        }

        private CktvLoaderState _fromState;

        /// <summary>
        /// While the timer runs, requests are ignored unless _fromState is WaitForData. WaitForData
        /// requested twice means both texts arrived. For example, if the header succeeds first, the
        /// loader goes from BeginDownloadData to WaitForData and the timer is set with 0.5; when
        /// the body then succeeds, WaitForData is requested again and DownloadOk runs.
        /// DownloadFailure runs only once.
        /// </summary>
        private void SetState(CktvLoaderState toState)
        {
            // wait for data
            if (_eggTimer.isRunning && _fromState != CktvLoaderState.WaitForData)
                return;

            switch (toState)
            {
                case CktvLoaderState.BeginDownloadData:
                    BeginDownloadData_WaitForData();
                    break;

                case CktvLoaderState.WaitForData:
                    if (_fromState == CktvLoaderState.WaitForData)
                        SetState(CktvLoaderState.DownloadOk);
                    else
                        WaitFordata_Start();
                    break;

                case CktvLoaderState.DownloadFailure:
                    if (_fromState != CktvLoaderState.DownloadFailure) // allow only one execution
                        DownloadFailure();
                    break;

                case CktvLoaderState.DownloadOk:
                    DownloadOk();
                    break;


                default:
                    throw new ArgumentOutOfRangeException("toState", toState, null);
            }
        }

        private void OnExit()
        {
            Destroy();
        }

        /// <summary>
        /// A null parse result or an empty fight log list counts as failure. Logs are sorted by
        /// endTime ascending, so earlier-ending fights come first, and the field model is filled
        /// before the screen is created.
        /// </summary>
        private void DownloadOk()
        {
            var cktvReplayData = CktvServerUtil.ParseCktvState(_dataHeader, _dataBody);
            if (cktvReplayData != null
                && cktvReplayData.fightLogs != null
                && cktvReplayData.fightLogs.Count > 0)
            {
                Env.gameAnalytics.cktv.AW__TV_OPEN(_logEntry, cktvReplayData.clanWarFieldId);

                cktvReplayData.fightLogs.Sort(delegate(CktvFightLog left, CktvFightLog right)
                {
                    return DateTime.Compare(left.endTime, right.endTime);
                });

                CktvFieldController.FieldModel.InitCktvFieldModel(cktvReplayData);
                _eggTimer.Setup(0.25F,
                                () =>
                                {
                                    var cktvScreen = ModalDialog.CreateFrom("GUI/Menu/Prefabs/Screens/CktvScreen", ModalDialog.BackgroundType.Disabled) as CktvScreen;
                                    cktvScreen.transform.localScale = Vector3.one;
                                    cktvScreen.InitCktv(cktvReplayData, _logEntry);
                                });
            }
            else
                DownloadFailure();
        }

        /// <summary>
        /// Sets _fromState first, so SetState blocks a second failure. The caller's callback is
        /// cleared before the dialog is destroyed and the callback run, so it fires at most once.
        /// Without a callback, the URLs are logged and a dialog whose EXIT button closes the loader
        /// is shown.
        /// </summary>
        private void DownloadFailure()
        {
            _fromState = CktvLoaderState.DownloadFailure;

            if (_onFailure != null)
            {
                var onFailure = _onFailure;
                _onFailure = null;

                OnExit();
                onFailure.Invoke();
            }
            else
            {
                CktvLogger.Instance.Error("DownloadFailure: \n{0} \n{1}", _headerUrls[0], _bodyUrls[0]);
                StandardDialog.CreateWithButton("CKTV status", "Error during CKTV replay loading", OnExit, "EXIT");
            }
        }

        /// <summary>
        /// Entered after the first of the two downloads succeeds; the timer set here is what
        /// SetState checks.
        /// </summary>
        private void WaitFordata_Start()
        {
            _fromState = CktvLoaderState.WaitForData;
            _eggTimer.Setup(0.5f, null);
        }

        private void BeginDownloadData_WaitForData()
        {
            _fromState = CktvLoaderState.BeginDownloadData;

            // A missing URL fails at once, before any download starts.
            if (string.IsNullOrEmpty(_headerUrls[0]) || string.IsNullOrEmpty(_bodyUrls[0]))
            {
                SetState(CktvLoaderState.DownloadFailure);
                return;
            }

            // Both downloads start together and may finish in either order; each callback reports
            // its outcome to SetState.
            Zenmetor.AssetBundles.DownloadManager.LoadFromCacheOrDownloadAsync(
                    _headerUrls, 
                    int.MinValue, 
                    OnDownloadHeaderCallback);

            Zenmetor.AssetBundles.DownloadManager.LoadFromCacheOrDownloadAsync(
                    _bodyUrls, 
                    int.MinValue, 
                    OnDownloadBodyCallback);
        }

        private string _dataHeader;

        /// <summary>
        /// Accepts the header only if the download finished and the sanitized text is non-empty,
        /// and returns that outcome.
        /// </summary>
        private bool OnDownloadHeaderCallback(Zenmetor.AssetBundles.DownloadManager.Info info)
        {
            var ok = false;
            if (info.state == Zenmetor.AssetBundles.DownloadManager.Info.State.Downloaded)
            {
                _dataHeader = CktvServerUtil.SanitizeData(info.text);
                if (!string.IsNullOrEmpty(_dataHeader))
                {
                    ok = true;
                    SetState(CktvLoaderState.WaitForData);
                }
            }
            if ( !ok)
                SetState(CktvLoaderState.DownloadFailure);

            return ok;
        }

        private string _dataBody;

        /// <summary>
        /// Same checks as the header callback, but it stores the body text.
        /// </summary>
        private bool OnDownloadBodyCallback(Zenmetor.AssetBundles.DownloadManager.Info info)
        {
            var ok = false;
            if (info.state == Zenmetor.AssetBundles.DownloadManager.Info.State.Downloaded)
            {
                _dataBody = CktvServerUtil.SanitizeData(info.text);
                if (!string.IsNullOrEmpty(_dataBody))
                {
                    ok = true;
                    SetState(CktvLoaderState.WaitForData);
                }
            }
            if ( !ok)
                SetState(CktvLoaderState.DownloadFailure);

            return ok;
        }

        void Update()
        {
            _eggTimer.Tick();
        }

        /// <summary>
        /// Creates the timer before Start, whose first SetState reads isRunning.
        /// </summary>
        private void Awake()
        {
            _eggTimer = new CktvUtil.EggTimer();
        }

        void Start()
        {
            SetState(CktvLoaderState.BeginDownloadData);
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// Disabling the dialog turns the timer off and destroys the loader through OnExit.
        /// </summary>
        void OnDisable()
        {
            _eggTimer.TurnOff();
            OnExit();
        }

        /// <summary>
        /// Drops the caller's failure callback so it cannot be invoked after destruction.
        /// </summary>
        private void OnDestroy()
        {
            _onFailure = null;
        }
    }
}
