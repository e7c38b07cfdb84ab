/*
 * Drives one store detail panel for a single store item. Init stores the item, the bundle status
 * and two callbacks, and Clear runs first. OnActivate takes a snapshot of the player and clan
 * levels and shows the object. Deactivate clears the panel and hides it. GenerateBuyButtons picks
 * between a TwoPricePlate for currency prices and an IAP button. The IAP button is filled only
 * once the product list has been validated, and LoadPart or RetryPart are shown while that is
 * pending. The SC-buy, craft and equip overrides each fire once and are then cleared. The static
 * GetRedirectInfo walks a fixed priority list of item sources and returns the label and screen
 * switch of the first source that matches.
 */
namespace Zenmetor.ContractKiller3
{
    using DLC;
    using Zenmetor.IAP;
    using Zenmetor.Localization;
    using Zenmetor.UIAnimation;
    using Model;
    using NGUIControlsLibrary;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    // Base class used for variety of different purposes, not all of which are specific to STORE content.
    public abstract class StoreScreenContent : StoreScreenContentAbstract
    {
        // Should be in prefab hierarchy
        public GameObject           Blocker;
        // Should be in prefab hierarchy
        public UISprite             FadeSprite;
        // Should be in prefab hierarchy
        public GameObject           CraftDoneEffect;
        // Should be in prefab hierarchy
        public StoreScreenModelRotator  ModelRotator;
        /// <summary>
        /// Shown while the product list is being validated. RetryPart replaces it when validation
        /// fails, and both are hidden when buttons are filled.
        /// </summary>
        public GameObject LoadPart;
        public GameObject RetryPart;
        /// <summary>
        /// Parent for the created buy buttons. The TwoPricePlate is only created when this is set.
        /// </summary>
        public Transform BuyButtonsRoot;

        /// <summary>
        /// Set by AddIAPButton, trying the platform-specific id first. Fill and the retry callbacks
        /// read it later.
        /// </summary>
        private IAPRef                  _iap;
        protected StoreItemRef          storeItem;
        protected TwoPricePlate         _buyButtons;
        /// <summary>
        /// Snapshots taken in OnActivate for subclasses to compare unlock requirements against.
        /// _clanLevel is 0 when the player is not in a clan.
        /// </summary>
        protected int                   _level              = 0;
        protected int                   _clanLevel          = 0;
        private StoreBuyButton          _iapButton          = null;
        /// <summary>
        /// Set true by OnActivate and false by Deactivate. It makes a repeated Deactivate a no-op,
        /// lets Awake keep a fresh panel hidden, and decides whether the flame effect's onFinish
        /// still runs.
        /// </summary>
        private bool                    _active             = false;
        /// <summary>
        /// Only AssetBundlePack.Status.UpToDate counts as available in IsBundleContentAvailable.
        /// </summary>
        private AssetBundlePack.Status _bundleStatus;
        /// <summary>
        /// One-shot replacements for the default buy, craft and equip handlers. Each is cleared
        /// right after it is invoked.
        /// </summary>
        private Action                  _scBuyOverride      = null;
        private Action<StoreScreenContent> _craftOverride      = null;
        private Action<StoreScreenContent> _equipOverride      = null;
        /// <summary>
        /// Supplied by the owner through Init and raised through OnRefreshInvoked and
        /// OnReopenInvoked.
        /// </summary>
        private Action                  _onRefreshInvoked   = null;
        private Action<StoreItemRef>    _onReopenInvoked    = null;

        protected StoreScreenContent() { }

        /// <summary>
        /// The clan-war and weapon panels read the shown item under this name.
        /// </summary>
        protected StoreItemRef cwl
        {
            get { return storeItem; }
        }

        public StoreItemRef ItemRef 
        {
            get { return storeItem; }
        }

        public override bool IsActive()
        {
            // Reports Unity's active-and-enabled state rather than _active.
            return isActiveAndEnabled;
        }

        public override void Activate()
        {
            OnActivate();
        }

        /// <summary>
        /// Clear runs before the fields are overwritten, so a subclass can still see the previous
        /// item in storeItem while it gets the next one as its argument.
        /// </summary>
        public override void Init(StoreItemRef item, AssetBundlePack.Status status, Action onRefreshInvoked, Action<StoreItemRef> onReopenInvoked)
        {
            Clear(item);
            storeItem          = item;
            _bundleStatus       = status;
            _onRefreshInvoked   = onRefreshInvoked;
            _onReopenInvoked    = onReopenInvoked;
        }


        public override void Deactivate()
        {
            // Guard so that a second Deactivate, or one before any activation, does nothing.
            if (_active)
            {
                _active = false;
                // Clear gets null here because no next item follows; storeItem is dropped only
                // after OnDeactivate has run, so overrides can still read it.
                Clear(null);
                OnDeactivate();
                storeItem = null;
            }
        }

        public override void Refresh()
        {
            // Checks activeSelf only, so a panel whose parent is hidden still refreshes.
            if (gameObject.activeSelf)
            {
                OnRefresh();
            }
        }

        public override void SetSCBuyOverride(Action scBuyOverride)
        {
            _scBuyOverride = scBuyOverride;
        }
        
        public override void SetCraftOverride(Action<StoreScreenContent> craftOverride)
        {
            _craftOverride = craftOverride;
        }

        public override void SetEquipOverride(Action<StoreScreenContent> equipOverride)
        {
            _equipOverride = equipOverride;
        }

        protected virtual void OnActivate()
        {
            _active         = true;
            // Levels are re-read on every activation, so they follow progress made while the store
            // is closed.
            _level          = Env.play.rules.GetPlayerLevel();
            _clanLevel      = Env.clan.rules.IsInClan() ? Env.clan.rules.GetClanLevel() : 0;
            // EndIAPs is the counterpart of the BeginIAPs call in OnTryValidateIAPs. It is called
            // here and in OnDeactivate.
            Env.iaps.EndIAPs();
            gameObject.SetActive(true);
        }

        protected virtual void OnDeactivate()
        {
            Env.iaps.EndIAPs();
            gameObject.SetActive(false);
        }

        protected virtual void OnRefresh()
        {
        }

        /// <summary>
        /// Hook that receives the next item from Init, or null from Deactivate.
        /// </summary>
        protected virtual void Clear(StoreItemRef nextItem)
        {
        }

        /// <summary>
        /// Receives the currency id and price from the TwoPricePlate's onBuy. It is skipped when an
        /// SC override consumes the press.
        /// </summary>
        protected virtual void OnBuy(string currency, long price)
        {
        }


        protected bool IsBundleContentAvailable()
        {
            return _bundleStatus == AssetBundlePack.Status.UpToDate;
        }

        private void AddIAPButton(IStoreItemPriceInfoProvider purchasedItem, string iap_id, Int32 unlockLevel, Int32 unlockClanLevel)
        {
            // Lookup example: an id "x" is first searched as "x" plus the platform postfix, then
            // as the bare "x". If neither exists, an error is logged.
            string    platform_postfix  = IDs.GetPlatformPostfix();
            _iap                        = Env.play.reference.Find<IAPRef>(iap_id + platform_postfix);
            if (_iap == null)
                _iap                    = Env.play.reference.Find<IAPRef>(iap_id);
            if (_iap == null)
                Log.Error("IAP with id {0} not found", iap_id);
            
            OnTryValidateIAPs();
        }

        private void DisableLoadRetryParts()
        {
            if (LoadPart != null)
                LoadPart.SetActive(false);
            if (RetryPart != null)
                RetryPart.SetActive(false);
        }

        private void Fill(IAPRef iap)
        {
            // Hides the load and retry indicators, then looks for a validated product with the
            // IAP's product id. With no match, no button is shown. The button is created once and
            // afterwards reactivated and re-initialised.
            DisableLoadRetryParts();
            Action      onPressAction   = OnIAPBuy;
            String      iapID           = iap.Get_product_id();
            if (Env.iaps.IAP.GetValidatedProducts() != null)
            {
                IIAPProduct   p               = Env.iaps.IAP.GetValidatedProducts().FirstOrDefault(x => iapID == x.productIdentifier);
                if (p != null)
                {
                    string        priceText       = p.priceAsString;
                    CurrencyRef   currency        = Env.play.rules.GetCurrencyRules().GetIAPCurrency();
                    if (_iapButton == null)
                        _iapButton      = StoreBuyButton.CreateIAPButton(BuyButtonsRoot, currency.id, priceText, p.productIdentifier, 0, 0, onPressAction);
                    else
                    {
                        _iapButton.gameObject.SetActive(true);
                        _iapButton.InitIAP(p.productIdentifier, currency.id, priceText, 0, 0, onPressAction);
                    }
                }
            }
        }

        public void OnTryValidateIAPs()
        {
            // If the product is already validated, the button is filled at once. Otherwise
            // LoadPart is shown and validation begins.
            string    iapID  = _iap.Get_product_id();
            if (Env.iaps.IAP.GetValidatedProducts() != null && Env.iaps.IAP.GetValidatedProducts().FirstOrDefault(x => iapID == x.productIdentifier) != null)
                Fill(_iap);
            else
            {
                LoadPart.SetActive(true);
                RetryPart.SetActive(false);
                // The `this != null` checks use Unity's overloaded equality, so callbacks that
                // arrive after the component is destroyed do nothing.
                Env.iaps.BeginIAPs(
                    () => { if (this != null) Fill(_iap); },
                    () =>  
                        { 
                            if (this != null) 
                            { 
                                LoadPart.SetActive(false); 
                                RetryPart.SetActive(true);
                            }
                        }
                    );
            }
        }

        protected void GenerateBuyButtons()
        {
            GenerateBuyButtons(storeItem);
        }

        protected void GenerateBuyButtons(IStoreItemPriceInfoProvider purchaseItem)
        {
            // Hiding first means that switching between an IAP item and a currency item leaves
            // only one kind of button visible. The tutorial flag leaves both hidden.
            HideBuyButtons();
            if (TutorialProps.DoNotShowBuyButtons)
                return;
            
            DisableLoadRetryParts();
            String purchaseItemiapID = purchaseItem.GetIAPId();
            // An empty IAP id means a currency purchase. The plate is created and subscribed to
            // onBuy once, and later calls only reactivate and re-initialise it.
            if (String.IsNullOrEmpty(purchaseItemiapID))
            {
                if (_buyButtons == null && BuyButtonsRoot != null)
                {
                    _buyButtons       = TwoPricePlate.Create(BuyButtonsRoot);
                    _buyButtons.onBuy += OnBuyWithOverride;
                }
                else
                    _buyButtons.gameObject.SetActive(true);
                _buyButtons.Init(purchaseItem, Env.play);
            }
            else
                AddIAPButton(purchaseItem, purchaseItemiapID, 0, 0);
        }

        protected void SetButtonEnabled(GameObject button, bool enabled)   
        {
            // Inactive buttons are left as they are.
            if (!button.activeSelf)
                return;

            UIButton[]  buttons     = button.GetComponents<UIButton      >();
            Collider    collider    = button.collider;
            foreach (UIButton b in buttons)
            {
                b.isEnabled         = enabled;
                b.SetState(enabled ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
            }
            // With no UIButton, the UIWidget is faded to 0.3 alpha and the collider is switched
            // off instead. The object must carry both.
            if (buttons.Length == 0)
            {
                button.GetComponent<UIWidget>().alpha = enabled ? 1f : 0.3f;
                collider.enabled                      = enabled;
            }
        }

        /// <summary>
        /// Virtual so that subclasses can hide extra buttons as well.
        /// </summary>
        protected virtual void HideBuyButtons()
        {
            if (_buyButtons != null)
                _buyButtons.gameObject.SetActive(false);
            if (_iapButton  != null)
                _iapButton. gameObject.SetActive(false);
        }

        private void OnIAPBuy()
        {
            // Resolves the IAP again from storeItem rather than from _iap. It searches the
            // platform list with the postfixed id first and the bare id second, then starts the
            // purchase.
            String              iapID               = storeItem.Get_iap_id();
            List<IAPRef>        iaps                = Services.IAPs.FindAllIAPsByPlatform();
            String              platform_postfix    = IDs.GetPlatformPostfix();
            IAPRef              iap                 = iaps.Find(i => i.id == iapID + platform_postfix);
            if (iap == null)
                iap = iaps.Find(i => i.id == iapID);

            Env.play.PurchaseIAP(iap, false, null, null);

        }

        private void OnBuyWithOverride(string currency, long amount)
        {
            CurrencyRef     scCurrenct  = Env.play.rules.GetCurrencyRules().GetSCCurrency();

            // The override replaces OnBuy only for the SC currency and only once. Other currencies
            // always reach OnBuy.
            if (currency == scCurrenct.id && _scBuyOverride != null)
            {
                _scBuyOverride.Invoke();
                _scBuyOverride = null;
            } 
            else
                OnBuy(currency, amount);
        }

        protected void OnRefreshInvoked()
        {
            // Lets subclasses ask the owning screen to refresh, or to reopen with an optional item
            // added.
            LangUtils.InvokeEvent(_onRefreshInvoked);
        }

        protected void OnReopenInvoked(StoreItemRef addInventoryItem = null)
        {
            LangUtils.InvokeEvent(_onReopenInvoked, addInventoryItem);
        }

        protected void ToggleBlocker(bool blockerEnabled)
        {
            ToggleBlocker(blockerEnabled, true);
        }

        protected void ToggleBlocker(bool blockerEnabled, bool fade)
        {
            if (Blocker != null)
            {
                // Already in the requested state: returns before the fade, so repeated calls do
                // not restart the animation. When Blocker is missing, the fade runs on every call.
                if (Blocker.activeSelf == blockerEnabled)
                    return;

                Blocker.gameObject.SetActive(blockerEnabled);
            }
            
            if (FadeSprite != null && fade)
            {
                UIAnimationAlpha uiAnimationAlpha = NGUITools.AddMissingComponent<UIAnimationAlpha>(FadeSprite.gameObject);
                // Fades the sprite's alpha from 0 to 0.6 when blocking and from 0.6 to 0 when
                // unblocking, linearly.
                uiAnimationAlpha.Setup(blockerEnabled     ? 0f : 0.6f, 
                                       blockerEnabled     ? 0.6f : 0f, 
                                       0f, 0.3f, 
                                       Interpolators.EasingType.Linear).ForcePlay();
            }
        }

        public void PlayFlameEffect(Action onFinish)
        {
            // Blocks input without the fade, starts autorotation and spawns the effect. When the
            // effect finishes, an active panel unblocks one frame later and then calls onFinish. A
            // panel that has been deactivated only unblocks, and onFinish never runs.
            ToggleBlocker(true, false);
            ModelRotator.SetAutorotation(new Vector3(0.0f, 135, 0.0f));
            
            GameObject  flameEffect     = Instantiate(CraftDoneEffect) as GameObject;
            // The effect is placed midway between the camera and the model pivot. For example, a
            // camera at (0,0,-10) and a pivot at (0,0,0) give (0,0,-5).
            flameEffect.transform.position = (Camera.main.transform.position + ModelRotator.RotationPivot.transform.position) * 0.5f;
            flameEffect.transform.parent= ModelRotator.StaticPivot;
            flameEffect.GetComponent<VisualEffect>()
                       .OnFinish += delegate
                       {
                           if (_active)
                           {
                               StartCoroutine(DelayCallCoroutine(() =>
                               {
                                   ToggleBlocker(false, false);
                                   LangUtils.InvokeEvent(onFinish);
                               }));
                               return;
                           }
                           ToggleBlocker(false, false);
                       };
        }

        private IEnumerator DelayCallCoroutine(Action action)
        {
            // One end-of-frame wait before the action runs.
            yield return YieldWaiters.WaitForEndOfFrame;
            action();
        }

        protected static MysteryBoxRef GetMysteryBoxWithContent(StoreItemRef item)
        {
            // Uses StoreScreen's cached box list, building it when it is null. Returns the first
            // box whose items contain item.item, or null.
            List<MysteryBoxRef> currentlyAvailableMysteryBoxes = StoreScreen.currentlyAvailableMysteryBoxes ?? StoreScreen.CacheMysteryBoxes(); 
            for (int i = 0; i < currentlyAvailableMysteryBoxes.Count; i++)
            {
                MysteryBoxRef mbox = currentlyAvailableMysteryBoxes[i];
                if (mbox.storeItemsItems.Contains(item.item))
                    return mbox;
            }
            
            return null;
        }

        public static bool GetRedirectInfo(StoreItemRef item, out String text, out Action redirectAction, 
                                           List<MysteryBoxRef> currentlyAvailableMysteryBoxes = null)
        {
            redirectAction      = null;
            text                = String.Empty;

            // A craftable item redirects based on the item that holds its needed part. If none is
            // found, the method returns false with empty text and a null action.
            StoreItemRef   redirectItem = Env.store.CanBeCrafted(item) 
                                        ? Env.play.GetStoreItemWithNeededPart(item.craftRecipe)
                                        : item;
            if (redirectItem == null)
                return false;
            
            // Priority order, first match wins: chapter lock, VIP goal, endless mode, clan season,
            // mystery box, event reward, PVP drop, item pack, campaign flag. The chapter lock and
            // the campaign flag read the original item, and the others read redirectItem.
            if (Env.play.rules.IsStoreItemLockedByChapter(item, Env.serverTime.UtcNow))
            {
                ChapterRef chapter = null;
                // The chapter is registered with the local watchdog together with its unlock date,
                // only when its id is not already watched.
                if (!Env.localWatchdog.Contains(item.Get_locked_by_chapter()))
                {
                    chapter = Env.play.reference.Find<ChapterRef>(item.Get_locked_by_chapter());
                    if (chapter != null)
                        Env.localWatchdog.AddWatchdogItem(chapter.id, chapter.Get_unlock_date_utc());
                }
                redirectAction = () => RedirectToChapter(chapter);
                text           = Strings.GetString("LID_GO_TO_EARLY_UNLOCK");
                return true;
            }
            
            if (Env.play.IsItemInCurrentVIPGoals(redirectItem))
            {
                redirectAction = RedirectToVIPEvent;
                text           = Strings.GetString("LID_GO_TO_VIP_EVENT");
                return true;
            }

            if (StoreUtils.IsItemInEndlessMode(redirectItem, Env.serverTime.UtcNow))
            {
                MissionRef mission  = StoreUtils.GetEndlessMissionFromChapter();
                // Without an endless mission, the check falls through to the next source.
                if (mission != null)
                {
                    redirectAction  = () => StoreUtils.RedirectToEndless(mission);
                    text            = Strings.GetString("LID_GO_TO_ENDLESS_MODE");
                    return true;
                }
            }

            if (Env.play.GetCurrentClanEventWithReward(redirectItem) != null)
            {
                redirectAction = RedirectToSeasonPrize;
                text = Strings.GetString("LID_GO_TO_SEASON");
                return true;
            }

            if (GetMysteryBoxWithContent(redirectItem) != null)
            {
                redirectAction = () => RedirectToMysteryBox(redirectItem);
                text           = Strings.GetString("LID_GO_TO_MYSTERY");
                return true;
            }
            
            if (Env.play.GetCurrentEventWithReward(redirectItem) != null)
            {
                redirectAction = RedirectToPVPEvent;
                text           = Strings.GetString("LID_GO_TO_EVENT");
                return true;
            }

            if (StoreUtils.IsDroppedInPVP(redirectItem, StoreScreen.possiblePVPDrop))
            {
                redirectAction = RedirectToPVPEvent;
                text           = Strings.GetString("LID_GO_TO_PVP");
                return true;
            }
            
            if (Env.play.GetItemPackWithContent(redirectItem) != null)
            {
                redirectAction = () => RedirectToPacks(redirectItem);
                text           = Strings.GetString("LID_GO_TO_SPECIAL");
                return true;
            }

            if (item.Get_redirect_to_campaign())
            {
                redirectAction = RedirectToCampaign;
                text           = Strings.GetString("LID_GO_TO_CAMPAIGN");
                return true;
            }

            return false;
        }

        public void OnCraft()
        {
            // The craft override is consumed on use, so the next press goes to OnCraftPressed
            // unless a new override is set.
            if (_craftOverride != null)
            {
                _craftOverride.Invoke(this);
                _craftOverride = null;
            }
            else
                OnCraftPressed();
        }

        protected virtual void OnCraftPressed()
        {
        }

        public void OnEquip()
        {
            // The equip override is consumed the same way, and the next press goes to
            // OnEquipPressed.
            if (_equipOverride != null)
            {
                _equipOverride.Invoke(this);
                _equipOverride = null;
            }
            else
                OnEquipPressed();
        }

        protected virtual void OnEquipPressed()
        {
        }

        protected virtual void Awake()
        {
            // A freshly instantiated panel stays hidden until OnActivate shows it.
            if (!_active) gameObject.SetActive(false);
        }

        private static void RedirectToVIPEvent()
        {
            ScreensManager.Instance.SwitchTo<VIPEventScreen>();
        }

        private static void RedirectToMysteryBox(StoreItemRef item)
        {
            MysteryBoxRef mbox = GetMysteryBoxWithContent(item);
            if (mbox != null)
            {
                // Opens the store on the box's category and selects the box after the store has
                // updated.
                ScreensManager.Instance.SwitchTo<StoreScreen>(
                    s => StoreScreen.SetupAsDefault(mbox.Get_category_id()),
                    s => s.SelectAfterUpdate(mbox.item.id));
            }
        }

        private static void RedirectToPVPEvent()
        {
            ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
        }

        private static void RedirectToSeasonPrize()
        {
            ScreensManager.Instance.SwitchTo<ClansScreen>(null, screen =>
            {
                // Selects the first active tab whose name contains "SeasonPageButton". If the path
                // or the tab is missing, the selection is left unchanged.
                Transform tabsRoot = screen.transform.FindChild("Main/Tabs");
                if (tabsRoot != null)
                {
                    TabControl tabs = tabsRoot.GetComponent<TabControl>();
                    foreach (TabButton tab in tabs.Items)
                    {
                        if (!tab.gameObject.activeSelf)
                            continue;
                        if (tab.name.IndexOf("SeasonPageButton") != -1)
                        {
                            tabs.SelectedItem = tab;
                            break;
                        }
                    }
                }
            });
        }

        private static void RedirectToPacks(StoreItemRef item)
        {
            ItemPackRef pack = Env.play.GetItemPackWithContent(item);
            if (pack != null)
            {
                ScreensManager.Instance.SwitchTo<StoreScreen>(
                    s => StoreScreen.SetupAsDefault(pack.Get_category_id()),
                    s => s.Select(pack.item.id));
            }
        }

        private static void RedirectToCampaign()
        {
            ScreensManager.Instance.SwitchTo<PVECampaignScreen>(null, true, false, false, null);
        }

        private static void RedirectToChapter(ChapterRef chapter)
        {
            // A null chapter means there is no screen switch.
            if (chapter == null)
                return;

            ScreensManager.Instance.SwitchTo<PVECampaignScreen>(s => s.Init(c => c.SelectChapter(chapter)));
        }

        /// <summary>
        /// Hook for adding a count of a countable item. The four public wrappers below pass fixed
        /// counts of 1, 10, 100 and 1000.
        /// </summary>
        protected virtual void AddCountableItem(int count)
        {
        }

        public void AddCountableItem1()
        {
            AddCountableItem(1);
        }

        public void AddCountableItem10()
        {
            AddCountableItem(10);
        }

        public void AddCountableItem100()
        {
            AddCountableItem(100);
        }

        public void AddCountableItem1000()
        {
            AddCountableItem(1000);
        }
    }
}
