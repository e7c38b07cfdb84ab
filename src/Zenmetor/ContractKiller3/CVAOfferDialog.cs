/*
 * Builds and runs the modal dialog for a watch-a-video offer, switching one prefab between watch,
 * wait, reward and free-items layouts by dialog type. Create instantiates the prefab, activates
 * the group for the type, fills labels and icons from the offer's referenced reward in SetOffer,
 * and reuses a single static instance for the wait type. Buttons stay inert until
 * ShowScaleAnimationFinished marks the dialog as shown. Watching hands the offer to the ad wrapper
 * with a zone id chosen by environment name. DestroyContent reports navigation back, runs the
 * destroy callback, frees the wait slot and clears pending ad analytics when no video was started.
 */
namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    public class CVAOfferDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/CVADialog";

        public GameObject watchGroup;
        public GameObject rewardGroup;
        public GameObject waitRewardGroup;
        public GameObject rewardInformBundle;
        public GameObject freeItemsGroup;
        public LabelLocalization rewardName;
        public LabelLocalization rewardAmount;
        public StoreItemIcon Icon;
        public CurrencyIcon currencyIcon;
        public LabelLocalization rewardCountText;
        public LabelLocalization watchTitle;
        public LabelLocalization watchMessage1;
        public LabelLocalization watchMessage2;
        public GameObject rewardStandardTitle;
        public GameObject reward2XTitle;
        public LabelLocalization reward2XLabel;
        public GameObject reward2XTitleHcIcon;
        public GameObject reward2XTitleScIcon;
        public GameObject reward2XTitleTcIcon;
        public DialogType cvaDialogType { get; private set; }

        private Model.CVAOfferRef _offer;
        private bool _isCVAWatchStarted;
        /// <summary>
        /// Stays false until the show animation finishes, so the close and watch handlers ignore
        /// taps made while the dialog is still scaling in.
        /// </summary>
        private bool _isShowed;
        /// <summary>
        /// Navigation captured when the dialog finished showing and reported again when it is
        /// destroyed.
        /// </summary>
        private string _originNav = string.Empty;

        /// <summary>
        /// The one live wait dialog; Create returns it instead of building another, and
        /// DestroyContent clears it.
        /// </summary>
        private static CVAOfferDialog _waitDialog;

        private System.Action _onDestroyAction;

        /// <summary>
        /// The callback is set on whatever Create returns, so for a wait dialog that already exists
        /// it replaces that dialog's earlier callback.
        /// </summary>
        public static CVAOfferDialog Create(Model.CVAOfferRef offer, DialogType dialogType, System.Action onDestroy)
        {
            CVAOfferDialog cvaOfferDialog = Create(offer, dialogType);
            cvaOfferDialog._onDestroyAction = onDestroy;
            return cvaOfferDialog;
        }

        public static CVAOfferDialog Create(Model.CVAOfferRef offer, DialogType dialogType)
        {
            // A second wait request reuses the open wait dialog unchanged; the offer passed here
            // is not applied to it.
            if (dialogType == DialogType.WAIT && _waitDialog != null)
            {
                return _waitDialog;
            }

            CVAOfferDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as CVAOfferDialog;
            // Each type other than NONE activates one content group, and the reward info bundle
            // follows the reward group; NONE leaves them all hidden.
            dialog.watchGroup.SetActive(dialogType == DialogType.WATCH);
            dialog.rewardGroup.SetActive(dialogType == DialogType.REWARD);
            dialog.waitRewardGroup.SetActive(dialogType == DialogType.WAIT);
            dialog.rewardInformBundle.SetActive(dialogType == DialogType.REWARD);
            dialog.freeItemsGroup.SetActive(dialogType == DialogType.FREE_ITEMS);
            dialog.cvaDialogType = dialogType;
            // SetOffer runs after the group activation, so its own SetActive calls, such as hiding
            // the info bundle for currency rewards, win over the ones above.
            dialog.SetOffer(offer);
            dialog.Init();
            if (dialogType == DialogType.WAIT)
            {
                _waitDialog = dialog;
            }

            return dialog;
        }

        public static CVAOfferDialog GetActiveWaitDialog()
        {
            return _waitDialog;
        }

        public void OnClosePressed()
        {
            if (!_isShowed) return;

            Destroy();
        }

        /// <summary>
        /// Polls a global flag each frame and closes the dialog when it is raised; the flag is
        /// reset afterwards whether or not the close went through.
        /// </summary>
        void Update()
        {
            if(Env.isCVA)
            {
                OnClosePressed();
                Env.isCVA = false;
            }
        }

        public void OnWatchVideoPressed()
        {
            if (!_isShowed) return;

            ADebug.Log("DDD: CVAOfferDialog.OnWatchVideoPressed -> " + _offer.id);

            // Takes the first zone id containing the lower-cased environment name; if none
            // matches, the error is logged and no ad is shown.
            string adColonyZoneId = string.Empty;
            foreach (string id in _offer.adColonyZoneIds)
            {
                if (id.Contains(Env.ids.envName.ToString().ToLower()))
                {
                    adColonyZoneId = id;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(adColonyZoneId))
            {
                AAds_Wrapper.buttonCVAPressed = true;
                AAds_Wrapper.Instance.ShowCVAVideoAd(_offer.id, adColonyZoneId);
            }
            else
            {
                ADebug.LogError("DDD: CVAOfferDialog.onWatchVideoPressed -> Failed to show adColony video with id = " + _offer.id);
            }

            // Marked as started even when no zone was found, so DestroyContent will not clear the
            // ad analytics for this dialog.
            _isCVAWatchStarted = true;
            Destroy();
        }

        public override void DestroyContent()
        {
            // Reports navigation back to the origin captured on show, then lets the base tear down
            // before the caller's callback runs.
            Env.gameAnalytics.NAV__NAVIGATION(_originNav);
            base.DestroyContent();
            LangUtils.InvokeEvent(_onDestroyAction);

            // Freeing the static slot lets the next wait request build a fresh dialog.
            if (cvaDialogType == DialogType.WAIT)
            {
                _waitDialog = null;
                Env.mail.Poll();
            }

            // A watch dialog closed without pressing watch discards the pending ad analytics.
            if (!_isCVAWatchStarted && cvaDialogType == DialogType.WATCH)
            {
                Env.gameAnalytics.Clear_CVA_AD();
            }
        }

        public override void ShowScaleAnimationFinished()
        {
            base.ShowScaleAnimationFinished();

            if (cvaDialogType == DialogType.WATCH)
            {
                Env.gameAnalytics.AD__AD_WINDOW(_offer);
                Env.crittercism.LeaveBreadcrumb("ad_window");
            }

            // Logs a screen name made of the class name and the type, for example
            // CVAOfferDialogWATCH, then records the origin and enables the buttons.
            Env.gameAnalytics.NAV__NAVIGATION(string.Format("{0}{1}", typeof(CVAOfferDialog).Name, cvaDialogType.ToString()));
            _originNav = Analytics.Calculator.GetOriginNavigation();
            _isShowed = true;
        }

        private void SetOffer(Model.CVAOfferRef offer)
        {
            _offer = offer;
            // With no offer, the field becomes null and every label keeps its prefab text.
            if (_offer == null) return;

            watchTitle.nonLocalizedText = Zenmetor.Localization.Strings.GetString(_offer.lid_titleOffer);
            watchMessage1.nonLocalizedText = Zenmetor.Localization.Strings.GetString(_offer.lid_text1Offer);
            watchMessage2.nonLocalizedText = Zenmetor.Localization.Strings.GetString(_offer.lid_text2Offer);

            // Double-reward offers show the 2x title and hide the standard one; every other offer
            // does the opposite.
            rewardStandardTitle.SetActive(!(offer is Model.CVAMissionDoubleRewardRef));
            reward2XTitle.SetActive((offer is Model.CVAMissionDoubleRewardRef));

            Model.RewardRef rewardItem = string.IsNullOrEmpty(_offer.rewardItemId) ? null : Env.play.reference.Find<Model.RewardRef>(_offer.rewardItemId);
            if (rewardItem != null)
            {
                if (offer is Model.CVAMissionRewardRef)
                {
                    // For mission rewards with currencies, only the first currency is shown, by
                    // icon and amount, and the info bundle is hidden.
                    if (rewardItem.currencies != null && rewardItem.currencies.Count > 0)
                    {
                        rewardInformBundle.SetActive(false);
                        reward2XLabel.nonLocalizedText = "2x";
                        Model.CurrencyAmount curItem = rewardItem.currencies[0];
                        currencyIcon.Init(curItem.currencyId, "big");
                        rewardCountText.nonLocalizedText = curItem.amount.ToString();
                    }
                }

                // Store item details are filled for every type but wait, using only the first
                // store item.
                if (rewardItem.store_items.Count > 0 && cvaDialogType != DialogType.WAIT)
                {
                    Model.StoreItemRef storeItem = rewardItem.store_items[0];
                    if (storeItem != null)
                    {
                        rewardName.nonLocalizedText = Zenmetor.Localization.Strings.GetString(storeItem.Get_lid());
                        string amountStr = Zenmetor.Localization.Strings.GetString(storeItem.Get_lid_amounts());
                        rewardAmount.nonLocalizedText = !string.IsNullOrEmpty(amountStr) ? string.Format(amountStr, 1) : string.Empty;          // Amount

                        // Falls back to the small icon when the store item has no large icon path.
                        string path = storeItem.Get_icon_large_path();
                        if (string.IsNullOrEmpty(path))
                        {
                            path = storeItem.Get_icon_small_path();
                        }
                        Icon.Init(path, null);
                    }
                }
            }
            else // For mystery box free spins
            {
                // When the id names no reward, it is looked up as a mystery-box free-spin entry
                // and, for free-items dialogs, the icon of the first mystery box it names is
                // shown.
                Model.MysteryBoxFreeSpinRef rewardItemFreeSpins = string.IsNullOrEmpty(_offer.rewardItemId) ? null : Env.play.reference.Find<Model.MysteryBoxFreeSpinRef>(_offer.rewardItemId);
                if (rewardItemFreeSpins != null && cvaDialogType == DialogType.FREE_ITEMS)
                {
                    var mysteryBoxRef = Env.play.reference.Find<Model.MysteryBoxRef>(rewardItemFreeSpins.mystery_box_id[0]);
                    if (mysteryBoxRef != null)
                    {
                        string path = mysteryBoxRef.Get_icon_large_path();
                        if (string.IsNullOrEmpty(path))
                        {
                            path = mysteryBoxRef.Get_icon_small_path();
                        }
                        Icon.Init(path, null);
                    }
                }
            }
        }

        public enum DialogType
        {
            NONE, WATCH, WAIT, REWARD, FREE_ITEMS
        }
    }
}
