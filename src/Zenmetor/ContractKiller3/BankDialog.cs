/*
 * Bank (currency shop) dialog. Create logs analytics, instantiates the prefab, runs Init and then
 * checks IAP validation. If validated products already exist it calls Fill at once; otherwise it
 * shows a loading part and starts IAP setup, which fills on success or shows a retry part on
 * failure. Fill rebuilds the store plates from the platform IAP list, filtered by validated
 * products, visibility flags and categories. UpdatePage then moves the normal plates between Grid
 * and ScrollView for the selected tab. Currency and purchase messages, plus per-frame polling of
 * global Env flags, keep the labels, ad buttons and plate list current.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;
using Zenmetor.Platform;
using UnityEngine;
using Analytics;

namespace Zenmetor.ContractKiller3
{
    public class BankDialog : ModalDialogContent, CurrencyAmountChangedMessage.ISubscriber, Message.ISubscriber, MessageIAPPurchaised.ISubscriber, MessageRewardEventsChanged.ISubscriber
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/BankDialog";

        public LabelLocalization SoftCurrencyLabel;
        public LabelLocalization HardCurrencyLabel;
        public UIWidget Background;
        public UIGrid Grid;
        public UIScrollView ScrollView;
        public NGUIControlsLibrary.ProgressDotsControl DotsControl;
        public int DotsAmount;

        public UIButton WatchVideoButton;
        public UIButton GetMoreButton;

        public GameObject LoadPart;
        public GameObject RetryPart;

        public GameObject PrefetchVideoIndicator;

        public GameObject subsSwitchGO;
        public NGUIControlsLibrary.TabControl tabControl;
        public NGUIControlsLibrary.TabButton subsTabButton;

        public GameObject bigIconRoot;

        public BankSubscriptionTab subscriptionPage;

        /// <summary>
        /// Remote switches read in Start. _getMoreEnabled also decides, in UpdateButtonsActivity,
        /// whether GetMoreButton's enabled state is touched at all.
        /// </summary>
        private bool _watchVideoEnabled = true;
        private bool _getMoreEnabled = true;
        private List<GameObject> _bankNormalPlates = new List<GameObject>();
        /// <summary>
        /// Limits UpdateFreeAdvertiseButtons to one refresh per 30 seconds, although Update calls
        /// it every frame.
        /// </summary>
        private DoRarely _freeAdvertiseRarely = new DoRarely();
        /// <summary>
        /// Filled in Awake, so it exists before Start and the first advertise refresh read it.
        /// </summary>
        private Dictionary<Services.FreeAdvertise.Source, UIButton> _promoteButtons = new Dictionary<Services.FreeAdvertise.Source, UIButton>();
        /// <summary>
        /// Timer for the 5-second button refresh that runs while _waitNewVideos is set.
        /// </summary>
        private DoRarely _timerDo = new DoRarely();
        public enum BankPageType
        {
            NormalMode,
            SubscriptionsMode
        }

        private BankPageType _selectedPageType = BankPageType.NormalMode;
        /// <summary>
        /// Set when UpdatePage runs while the dialog is inactive, so OnEnable can reset the scroll
        /// position later.
        /// </summary>
        private bool _needResetScrollViewPosition;
        private bool _waitNewVideos;
        private float _timeFromLastVideoUpdate;

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        /// <summary>
        /// Init must run before OnTryValidateIAPs. Init hides the dots and disables the tabs, and
        /// Fill turns them back on; in the reverse order, an immediate Fill would be undone.
        /// </summary>
        public static BankDialog Create()
        {
            Env.gameAnalytics.IAPS__ADD_CURRENCY_BTN_CLICKED();
      
            BankDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as BankDialog;
            dialog.Init();
            dialog.OnTryValidateIAPs();
            return dialog;
        }

        public override void Init()
        {
            base.Init();
            Env.gameAnalytics.NAV__NAVIGATION("bank");
            // The dots are built with DotsAmount entries but stay hidden until Fill has plates to
            // page through.
            DotsControl.Create(DotsAmount);
            DotsControl.gameObject.SetActive(false);
            // The tabs stay disabled until Fill finds subscription entries, so TryToFocusOn does
            // nothing before then.
            tabControl.IsEnabled = false;
            subscriptionPage.gameObject.SetActive(false);
            
            _timeFromLastVideoUpdate = Env.realTime.SinceStartup;
        }

        /// <summary>
        /// Acts only once Fill has enabled the tabs. The product id is handed to the subscription
        /// page before its tab is selected.
        /// </summary>
        public void TryToFocusOn(string productId)
        {
            if (tabControl.IsEnabled)
            {
                subscriptionPage.SetupSelectOnFillIAP(productId);
                subsTabButton.Select();
            }
        }

        public void OnRewardEventsChanged()
        {
            UpdateFreeAdvertiseButtons();
        }

        public void OnTryValidateIAPs()
        {
            // If validated products exist, the dialog fills at once. Otherwise the loading part is
            // shown and the result comes through the two callbacks below.
            if(Env.iaps.IAP.GetValidatedProducts() != null && Env.iaps.IAP.GetValidatedProductsCount() > 0)
            {
                Fill();
            }
            else
            {
                LoadPart.SetActive(true);
                RetryPart.SetActive(false);
                Env.iaps.BeginIAPs(delegate() 
                { 
                    // The callbacks can arrive after the dialog was destroyed. Unity's overloaded
                    // == then makes this compare equal to null, so the UI is not touched.
                    if(this != null) 
                    { 
                       Fill(); 
                    } 
                },
                delegate() 
                {
                    if(this != null) 
                    { 
                        LoadPart.SetActive(false); 
                        RetryPart.SetActive(true); 
                    } 
                });
            }
        }

        /// <summary>
        /// The id is matched against the soft and hard currency ids from the rules. Any other
        /// currency only refreshes the button states.
        /// </summary>
        public void OnCurrencyAmountChanged(string currency, long amount)
        {
            if(currency == Env.play.rules.GetCurrencyRules().GetSCCurrency().id)
            {
                UpdateSC(amount);
            }
            else if(currency == Env.play.rules.GetCurrencyRules().GetHCCurrency().id)
            {
                UpdateHC(amount);
            }
        
            UpdateButtonsActivity();
        }

        public void OnIAPPurchaised()
        {
            Fill();
        }

        /// <summary>
        /// Restores the origin navigation for analytics, runs the bank-close hook, then destroys
        /// the dialog. OnDestroy removes the message and connection subscriptions.
        /// </summary>
        public void OnClosePressed()
        {
            Env.gameAnalytics.NAV__NAVIGATION(Calculator.GetOriginNavigation());
            Env.playhaven.BankClose();
            Destroy();
        }

        public void OnWhatchVideoTapped()
        {            
            AAds_Wrapper.Instance.showDirectFreeVideos();
        }

        public void OnGetMoreTapped()
        {
            Env.isOfferWallClosed = true;
            AAds_Wrapper.Instance.LaunchFreeCredits();
        }

        /// <summary>
        /// Drives the page dots from the horizontal scroll bar value.
        /// </summary>
        public void OnScrollValueChange()
        {
            DotsControl.UpdateForProgress(ScrollView.horizontalScrollBar.value);
        }

        /// <summary>
        /// Registered in Start and removed in OnDestroy. The status argument is ignored because
        /// UpdateButtonsActivity reads Env.Online itself.
        /// </summary>
        void OnConnectionStatusChanged(Networking.InternetConnectionStatus unused)
        {
            UpdateButtonsActivity();
        }

        public void OnSelectNormalMode()
        {
            _selectedPageType = BankPageType.NormalMode;
            UpdatePage();
        }

        public void OnSelectSubscriptionMode()
        {
            _selectedPageType = BankPageType.SubscriptionsMode;
            UpdatePage();
        }

        #region MonoBehaviour methods
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this mapping relies on Awake running once
        /// per instance.
        /// </summary>
        void Awake()
        {
            _promoteButtons.Add(Services.FreeAdvertise.Source.GetMore, GetMoreButton);
            _promoteButtons.Add(Services.FreeAdvertise.Source.WatchVideo, WatchVideoButton);
        }

        void Start()
        {
            CurrencyRef sc                  = Env.play.rules.GetCurrencyRules().GetSCCurrency();
            CurrencyRef hc                  = Env.play.rules.GetCurrencyRules().GetHCCurrency();

            // The labels only change once game services have started; see UpdateSC and UpdateHC.
            UpdateSC(Env.play.rules.GetCurrencyRules().GetCurrencyAmount(sc.id));
            UpdateHC(Env.play.rules.GetCurrencyRules().GetCurrencyAmount(hc.id));

            GameMessenger.Get<CurrencyAmountChangedMessage>().Subscribe(this);
            GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);

            // Both switches default to true when the reference lacks the key. A switched-off
            // button is hidden, and the advertise refresh then deactivates it because it checks
            // activeSelf.
            _watchVideoEnabled              = RefUtils.GetBoolOrDefault(Env.play.reference, "andr_watch_video_button_enabled", true);
            _getMoreEnabled                 = RefUtils.GetBoolOrDefault(Env.play.reference, "andr_get_more_button_enabled", true);
            
            WatchVideoButton.gameObject.SetActive(_watchVideoEnabled);
            GetMoreButton.gameObject.SetActive(_getMoreEnabled);
            
            UpdateButtonsActivity();
            Networking.onConnectionStatusChanged += OnConnectionStatusChanged;

            Env.playhaven.BankLaunch();
            UpdateFreeAdvertiseButtons();
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
            Networking.onConnectionStatusChanged -= OnConnectionStatusChanged;
        }
        
        /// <summary>
        /// The advertise refresh throttles itself. Env.isBankOpen and Env.refreshBank are global
        /// one-shot requests, which this loop consumes by clearing them after acting.
        /// </summary>
        void Update()
        {
            UpdateFreeAdvertiseButtons();
            
            if (_waitNewVideos && _timerDo.DoEvery(5f))
            {
                UpdateButtonsActivity();
            }
            
            // A set flag closes this dialog. The flag is cleared after the close, so the request
            // is handled once.
            if(Env.isBankOpen)
            {
                OnClosePressed();
                Env.isBankOpen = false;
            }
    
            if(Env.refreshBank)
            {
                Fill();
                Env.refreshBank = false;
            }

            UpdateButtonsActivity();
        }

        /// <summary>
        /// Applies a scroll reset that UpdatePage put off while the object was inactive.
        /// </summary>
        void OnEnable()
        {
            if(_needResetScrollViewPosition)
                {
                    ScrollView.ResetPosition();
                    _needResetScrollViewPosition = false;
                }
        }
        #endregion
    
        /// <summary>
        /// Callback handed to each BankPlate. If the IAP has a reward, a before-buy dialog is shown
        /// first, and only its confirm action starts the purchase; success then opens the after-buy
        /// dialog, and cancel does nothing. Without a reward, the purchase starts directly.
        /// </summary>
        void OnPurchasePressed(IAPRef iapRef, string price, bool containsReward)
        {   
            if(containsReward)
            {
                IAPRewardRef rewardRef = Env.play.rules.GetIAPRewardRef(iapRef);
                IAPPurchaseRewardDialog.Create(IAPPurchaseRewardDialog.Type.BeforeBuy, iapRef, rewardRef, price, 
                () => 
                {
                    Env.play.PurchaseIAP(iapRef, false, () => OnIAPPurchaseSucceeded(iapRef, rewardRef));
                },
                () => 
                {

                });
            }
            else
            {
                Env.play.PurchaseIAP(iapRef);
            }
        }

        void OnIAPPurchaseSucceeded(IAPRef iap, IAPRewardRef rewardRef)
        {
            // Shows the reward after purchase. The price text is empty and both actions do
            // nothing.
            IAPPurchaseRewardDialog.Create(IAPPurchaseRewardDialog.Type.AfterBuy, iap, rewardRef, string.Empty, 
            () =>
            {

            },
            () => 
            {

            });
        }

        /// <summary>
        /// At most once per 30 seconds, each mapped button that is both active and enabled asks
        /// Env.rewardEvents whether its source has a reward and gets the localized time text.
        /// Inactive or disabled buttons are deactivated. Every mapped button needs a
        /// FreeAdvertiseButton component.
        /// </summary>
        void UpdateFreeAdvertiseButtons()
        {   
            if(_freeAdvertiseRarely.DoEvery(30f))
            {
                string localizedTime                = string.Empty;
            
                foreach(Services.FreeAdvertise.Source sourceType in _promoteButtons.Keys)
                {
                    UIButton button                 = _promoteButtons[sourceType];
                    bool isEnabled                  = button.gameObject.activeSelf && button.isEnabled;
                    FreeAdvertiseButton freeButton  = button.GetComponent<FreeAdvertiseButton>();
                    
                    if(isEnabled)
                    {
                        bool hasReward      = Env.rewardEvents.TestFreeAdvertise(sourceType, out localizedTime);
                        freeButton.Activate(hasReward, localizedTime, true);
                    }
                    else
                    {
                        freeButton.Deactivate();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the bank from scratch. Platform IAPs, sorted by item order, are kept only if
        /// they have a validated store product, pass the Get_hidden_if_donator and Get_hidden
        /// rules, and list the main or subscription category. Fill runs again on purchases and on
        /// Env.refreshBank, so the old plates are cleared first.
        /// </summary>
        void Fill()
        {
            DotsControl.gameObject.SetActive(true);
            tabControl.IsEnabled = true;
            LoadPart.SetActive(false);
            RetryPart.SetActive(false);

            List<IAPRef> iaps = Services.IAPs.FindAllIAPsByPlatform();
            iaps.Sort(Env.play.CompareIAPsByItemOrder);
            var validatedIAPs = Env.iaps.IAP.GetValidatedProducts();

            // Any earlier purchase (IAPsPurchased > 0) brings the Get_hidden_if_donator rule below
            // into force.
            bool purchased = Env.play.rules.gameState.PlayerData.IAPsPurchased > 0;

            string mainCategoty =  RefUtils.GetString(Env.play.reference, "bank_main_iap_page_category_id");
            string subsCategoty = RefUtils.GetString(Env.play.reference, "bank_subs_iap_page_category_id");

            // Normal plates can sit under Grid or ScrollView, depending on the page. Both the grid
            // children and the tracked list are therefore destroyed.
            Grid.transform.DestroyChildren();
            for (int i = _bankNormalPlates.Count - 1; i >= 0; i--)
            {
                Destroy(_bankNormalPlates[i]);
            }
            _bankNormalPlates.Clear();
                
            int subsCount = 0;

            foreach(IAPRef iap in iaps)
            {
                string productId = iap.Get_product_id();
                // Linear search for each IAP; IAPs without a validated product are skipped.
                IIAPProduct iapProd = validatedIAPs.FirstOrDefault((p) => { return productId == p.productIdentifier; });
                if (iapProd == null)
                    continue;

                StoreItemRef storeItem         = Env.play.reference.Get<StoreItemRef>(iap.Get_store_item_id());

                bool isSub                     = Env.play.rules.IsSubscription(iap);
                // An active subscription passes both hiding rules below.
                bool isSubActive               = isSub && Env.play.IsSubscriptionSubGroupActive(storeItem as SubscriptionRef);

                if(!isSubActive && purchased && iap.Get_hidden_if_donator())
                    continue;

                if(!isSubActive && storeItem.Get_hidden())
                    continue;

                var cats = iap.visible_categories;
                if (cats == null || cats.Count == 0)
                    continue;

                GameObject parent               = null;
                // An IAP that lists neither configured category id gets no plate. For
                // non-subscription IAPs, each matching category instantiates a plate.
                // Main-category plates are tracked and placed by the current page;
                // subscription-category matches only raise subsCount.
                for (int j = 0; j < cats.Count; j++)
                {
                    bool isMain                     = cats[j] == mainCategoty;
                    bool isSubs                     = cats[j] == subsCategoty;

                    if (!isMain && !isSubs)
                        continue;

                    if (!isSub)
                    {
                        parent      = Utils.LoadAndInstantiate("GUI/Common/Prefabs/BankPlate");
                        var plate   = parent.GetComponent<BankPlate>();
                        
                        // Only this product id passes true as Init's third argument.
                        if(productId.Equals("com.zenmetor.contractkiller3.gold_pack_1_free"))
                        {
                            plate.Init(iapProd, iap, true, OnPurchasePressed);                        
                        }
                        else
                        {
                            plate.Init(iapProd, iap, false, OnPurchasePressed);
                        }
                    }

                    if (isMain)
                    {
                        _bankNormalPlates.Add(parent);
                        // _selectedPageType == 0 means NormalMode, the enum's first member.
                        Utils.PlaceUnderAndApplyLayer(parent, _selectedPageType == 0 ? Grid.transform : ScrollView.transform);
                    }
                    else if (isSubs)
                    {
                        ++subsCount;
                    }
                }

                // While no subscription entry has been counted, the tab switch is hidden and the
                // page is forced to NormalMode.
                subsSwitchGO.SetActive(subsCount > 0);
                if (subsCount <= 0)
                {
                    _selectedPageType = BankPageType.NormalMode;
                }

                if (parent != null)
                {
                    // Lets a drag on the plate scroll the bank's ScrollView.
                    parent.GetComponent<UIDragScrollView>().scrollView = ScrollView;
                }
            }

            // Item 0 is the normal page and item 1 the subscription page.
            tabControl.SelectItem(_selectedPageType == 0 ? tabControl.Items[0] : tabControl.Items[1], false);
            
            // With no subscription entries the tabs are disabled again, which leaves only the
            // normal page.
            if (subsCount > 0)
            {
                subscriptionPage.Init();
            }
            else
            {
                tabControl.IsEnabled = false;
            }

            UpdatePage();
        }

        /// <summary>
        /// On the normal page, normal plates are shown under Grid. On the subscription page they
        /// are hidden and reparented under ScrollView. Only plates whose active state differs are
        /// moved. After that the subscription page is toggled, the grid repositioned and the scroll
        /// reset, or the reset is put off to OnEnable while the dialog is inactive.
        /// </summary>
        private void UpdatePage()
        {
            for (var i = 0; i < _bankNormalPlates.Count; i++)
            {
                var active = _selectedPageType == BankPageType.NormalMode;
                if (_bankNormalPlates[i].activeSelf != active)
                {
                    _bankNormalPlates[i].SetActive(active);
                    Utils.PlaceUnderAndApplyLayer(_bankNormalPlates[i], active ? Grid.transform : ScrollView.transform);
                }
            }

            subscriptionPage.gameObject.SetActive(_selectedPageType == BankPageType.SubscriptionsMode);
            
            Grid.Reposition();
            
            if (gameObject.activeInHierarchy)
            {
                ScrollView.ResetPosition();
            }
            else
            {
                _needResetScrollViewPosition = true;
            } 
        }

        /// <summary>
        /// Watch-video is enabled only when online and a "videoads" video is preloaded. GetMore
        /// follows connectivity only while its remote switch is on, so a hidden GetMore button is
        /// left as it is.
        /// </summary>
        void UpdateButtonsActivity()
        {
            bool online                 = Env.Online;

            WatchVideoButton.SetEnabled(online && AAds_Wrapper.Instance.IsVideoAdPreloaded("videoads"));

            if(_getMoreEnabled)
                GetMoreButton.SetEnabled(online);
        }

        static bool HasVideos()
        {
            try
            {
                return (Env.videoAds.IsVideosAvailable() && !Env.doMobVideo.IsEnabled()) || (Env.doMobVideo.IsEnabled() && Env.doMobVideo.IsVideosAvailable);
            }
            catch (System.Exception e)
            {
                Crittercism.Crittercism.LogHandledException(e);
                return false;
            }
        }

        /// <summary>
        /// The label animates toward the new amount in short form; each animated float is cast to
        /// long first, so 1234.7 shows as 1234. Before game services start, the label is left
        /// unchanged.
        /// </summary>
        void UpdateSC(long amount)
        {
            if(Env.flags.Has(EnvFlags.GameServicesStarted))
            {
                UIAnimation.UIAnimationPresets.SetCountAndAnimate(SoftCurrencyLabel, amount, f => ((long)f).ToShortString());
            }
        }
        
        void UpdateHC(long amount)
        {
            if(Env.flags.Has(EnvFlags.GameServicesStarted))
            {
                UIAnimation.UIAnimationPresets.SetCountAndAnimate(HardCurrencyLabel, amount, f => ((long)f).ToShortString());
            }
        }
    }
}
