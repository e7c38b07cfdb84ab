/*
 * Drives a two-tab subscription screen in the bank. Init splits the reference subscriptions into a
 * platinum group (index 0) and a gold group (index 1) and records which benefits and products
 * belong only to platinum. FillActiveSubgroup picks an IAP for the active group and passes it to
 * FillInfo, which draws the title, colours, big icon, benefit plates and period plates. Period
 * plates call back into OnSelect, which updates the purchase button and remembers the choice per
 * tab. Purchase starts a store purchase and arms a one-shot popup that OnSubscriptionPurchased
 * fires, and every fill reads _subGroups, so Init has to run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Subscribes to MessageSubscriptionsPurchased in Start and unsubscribes in OnDestroy, so
    /// purchase notifications only arrive between those two calls.
    /// </summary>
    public class BankSubscriptionTab : MonoBehaviour
        , MessageSubscriptionsPurchased.ISubscriber
    {
        /// <summary>
        /// New plate names continue from this character: with 3 existing plates, new plates get
        /// codes 97 + 3 + i, so they are named 'd', 'e' and so on.
        /// </summary>
        const int FIRST_BENEFIT_CHAR = 'a';

        public UIScrollView benefitsScrollView;
        public GameObject benefitPlate;
        public Transform benefitPlatesParent;
        public LabelLocalization titleLabel;
        public LabelLocalization titleLabel2;
        public LabelLocalization period;
        public LabelLocalization labelContains;
        /// <summary>
        /// Fixed set of plates, one per period; FillPeriods fills the first min(plates,
        /// subscriptions) and hides the rest.
        /// </summary>
        public List<SubscriptionPeriodPlate> periodPlates = null;
        public UITable benefitsTable;
        /// <summary>
        /// Grows on demand in FillBenefits and is not shrunk here; surplus plates are deactivated
        /// instead.
        /// </summary>
        public List<SubscriptionBenefitPlate> benefitsPlates = null;
        public GameObject purchaseButton;
        public LabelLocalization purchaseLabel1;
        public LabelLocalization purchaseLabel2;
        public LabelLocalization purchasedLabel;
        public NGUIControlsLibrary.TabControl tabControl;

        /// <summary>
        /// The values double as indexes into _subGroups, _selectedIAPRefs and tabControl.Items, so
        /// Platinum has to stay 0 and Gold 1.
        /// </summary>
        public enum State
        {
            Platinum = 0,
            Gold = 1,
        }

        public Color iconPlatinum;
        public Color iconGold;

        /// <summary>
        /// Sampled at 0 for the top and at 1 for the bottom of both title label gradients.
        /// </summary>
        public Gradient platunumText;
        public Gradient goldText;

        /// <summary>
        /// Each gradient below is sampled at 0 on the platinum tab and at 1 on the gold tab to tint
        /// the sprite paired with it.
        /// </summary>
        public Gradient decoLineFg;
        public UISprite decoLineFgSprite;

        public Gradient decoLineBg;
        public UISprite decoLineBgSprite;

        public Gradient decoBgTop;
        public UISprite decoBgTopSprite;

        public Gradient decoBgBottom;
        public UISprite decoBgBottomSprite;

        public Gradient periodBg;
        public UISprite periodBgSprite;

        public Gradient divider;
        public UISprite dividerSprite;

        public Transform bigIconRoot;
        /// <summary>
        /// Initial tab set in the inspector; Start selects the matching tab item, and
        /// SetupSelectOnFillIAP and the Select*Tab methods change it later.
        /// </summary>
        public State _tabState;

        /// <summary>
        /// Index inside the active group to select at the next fill; -1 means none, and
        /// FillActiveSubgroup resets it once used.
        /// </summary>
        private int _nextSelectIAPIndexOnFill = -1;
        /// <summary>
        /// Last chosen IAP per tab, indexed by State, so switching tabs keeps each tab's own
        /// selection.
        /// </summary>
        private readonly IAPRef[] _selectedIAPRefs = new IAPRef[2];
        private List<List<SubscriptionRef>> _subGroups;

        /// <summary>
        /// Path of the icon currently instantiated under bigIconRoot; FillInfo compares against it
        /// to avoid re-creating the same icon.
        /// </summary>
        private string _activeBigIconPath;

        /// <summary>
        /// Ids of benefits found in the first platinum subscription but not in the first gold one;
        /// those benefit icons get iconPlatinum.
        /// </summary>
        private readonly HashSet<InternedString> _platinumOnlyBenefitIds = new HashSet<InternedString>();
        /// <summary>
        /// Product ids of every platinum subscription that has an IAP; Purchase uses them to tell
        /// whether an owned subscription is platinum.
        /// </summary>
        private readonly HashSet<InternedString> _platinumOnlyProductIds = new HashSet<InternedString>();

        private static Action cdn;

        private Action<InternedString> _showPopup;

        /// <summary>
        /// Set at the end of Start so OnEnable skips the fill on the first enable, which Unity runs
        /// before Start.
        /// </summary>
        private bool _started;

        void Start()
        {
            // Syncs the tab control with the serialized state at startup: item 0 for platinum,
            // item 1 for gold.
            tabControl.SelectItem(_tabState == State.Platinum ? tabControl.Items[0] : tabControl.Items[1], false);
            _started = true;

            GameMessenger.Get<MessageSubscriptionsPurchased>().Subscribe(this);
        }

        void OnDestroy()
        {
            // Dropping the stored selections means a later fill chooses again through
            // ChooseMainIap.
            for (int i = 0; i < _selectedIAPRefs.Length; i++) {
                _selectedIAPRefs[i] = null;
            }

            _started = false;

            _showPopup = null;

            GameMessenger.UnsubscribeFromAll(this);
        }

        void OnEnable()
        {
            if (_started) {
                // Refreshes the active tab each time the object is re-enabled after startup.
                FillActiveSubgroup();
            }
        }

        /// <summary>
        /// Caches the groups and rebuilds the platinum-only sets; if the result does not hold
        /// exactly two groups it returns before clearing the sets, so their earlier contents stay.
        /// </summary>
        public void Init()
        {
            _subGroups = Env.play.GetSubscriptionsSubGroups();
            if (_subGroups.Count != 2) { //sanity check
                return;
            }

            _platinumOnlyBenefitIds.Clear();
            _platinumOnlyProductIds.Clear();

            var platinums = _subGroups[0];
            var golds = _subGroups[1];

            // Only the first subscription of each group is compared, e.g. platinum benefits {x, y,
            // z} minus gold benefits {x, y} leaves {z}.
            var platinum = platinums[0];

            foreach (var benefit in platinum.benefits) {
                _platinumOnlyBenefitIds.Add(benefit.id);
            }

            var gold = golds[0];
            foreach (var benefit in gold.benefits) {
                _platinumOnlyBenefitIds.Remove(benefit.id);
            }

            foreach (var golden in platinums) {
                if (golden.iap_ref != null) {
                    _platinumOnlyProductIds.Add(golden.iap_ref.product_id);
                }
            }
        }

        /// <summary>
        /// Finds the group holding product_id, switches _tabState to it and stores the
        /// subscription's index for the next fill; it does not fill by itself, and if no group
        /// matches, the tab state is left as it was.
        /// </summary>
        public void SetupSelectOnFillIAP(string product_id)
        {
            _nextSelectIAPIndexOnFill = -1;
            foreach (var subGroup in _subGroups) {
                var sub = subGroup.Find(s => s.iap_ref.product_id == product_id);
                if (sub != null) {
                    // Group 0 maps to Platinum and any other group to Gold.
                    _tabState = _subGroups.IndexOf(subGroup) == 0 ? State.Platinum : State.Gold;
                    _nextSelectIAPIndexOnFill = subGroup.IndexOf(sub);
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the pending index first, then the remembered IAP for this tab, and otherwise
        /// ChooseMainIap; it then renders that IAP and syncs the tab control.
        /// </summary>
        private void FillActiveSubgroup()
        {
            // An exception anywhere in the fill ends it there without rethrowing.
            try {
                var tabIndex = (int)_tabState;
                var subGroup = _subGroups[tabIndex];

                if (_nextSelectIAPIndexOnFill >= 0 && _nextSelectIAPIndexOnFill < subGroup.Count) {
                    _selectedIAPRefs[tabIndex] = subGroup[_nextSelectIAPIndexOnFill].iap_ref;
                    _nextSelectIAPIndexOnFill = -1;
                }

                if (_selectedIAPRefs[tabIndex] == null) {
                    _selectedIAPRefs[tabIndex] = ChooseMainIap(subGroup);
                }

                FillInfo(_selectedIAPRefs[tabIndex]);
                tabControl.SelectItem(tabControl.Items[tabIndex], false);
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Walks the group in order, remembering the last active subscription and the last active
        /// one with a most-popular label. It returns at once the first one the player owns, else
        /// the popular one, else the last active one, else null. E.g. active A, B (popular), C,
        /// none owned, gives B.
        /// </summary>
        private IAPRef ChooseMainIap(List<SubscriptionRef> subGroup)
        {
            IAPRef ret = null;
            IAPRef popular = null;

            for (int i = 0; i < subGroup.Count; i++) {
                var s = subGroup[i];

                if (s.IsActive()) {
                    ret = s.iap_ref;
                    if (!string.IsNullOrEmpty(ret.most_popular_text_lid))
                        popular = ret;

                    if (Env.play.IsSubscriptionActive(ret)) {
                        return ret;
                    }
                }
            }

            return popular ?? ret;
        }

        /// <summary>
        /// Looks up the SubscriptionRef by the IAP's store item id and redraws from it; colours and
        /// the title come from _tabState, so the state has to match the group iap belongs to.
        /// </summary>
        public void FillInfo(IAPRef iap)
        {
            var mainSubscriptionRef = Env.play.reference.Get<SubscriptionRef>(iap.Get_store_item_id());
            titleLabel.nonLocalizedText = Strings.GetString(
                _tabState == State.Platinum ? "LID_PLATINUM_SUBS_SHORT_NAME" : "LID_GOLDEN_SUBS_SHORT_NAME");
            
            Colorize();

            var iconPath = mainSubscriptionRef.Get_icon_small_path();
            // The icon is rebuilt only when icon_small_path differs from the one already shown.
            if (_activeBigIconPath != mainSubscriptionRef.icon_small_path) {
                bigIconRoot.DestroyChildren();
                _activeBigIconPath = mainSubscriptionRef.icon_small_path;
                var plate = Utils.LoadAndInstantiate(iconPath);
                Utils.PlaceUnderAndApplyLayer(plate, bigIconRoot);
            }

            FillBenefits(mainSubscriptionRef);
            FillPeriods(mainSubscriptionRef);
        }

        /// <summary>
        /// Samples the gradient at d (0 for platinum, 1 for gold in this class) and applies that
        /// colour to the widget.
        /// </summary>
        public static void SetColor(UIWidget w, Gradient gr, float d)
        {
            w.color = gr.Evaluate(d);
        }

        private void Colorize()
        {
            //titles
            var grad = _tabState == State.Platinum ? platunumText : goldText;

            titleLabel.label.gradientTop = grad.Evaluate(0f);
            titleLabel.label.gradientBottom = grad.Evaluate(1f);

            titleLabel2.label.gradientTop = grad.Evaluate(0f);
            titleLabel2.label.gradientBottom = grad.Evaluate(1f);

            //decorative lines and bgs
            float d = _tabState == State.Platinum ? 0 : 1;
            SetColor(decoLineFgSprite, decoLineFg, d);
            SetColor(decoLineBgSprite, decoLineBg, d);
            SetColor(decoBgTopSprite, decoBgTop, d);
            SetColor(decoBgBottomSprite, decoBgBottom, d);
            SetColor(decoBgBottomSprite, decoBgBottom, d);
            SetColor(dividerSprite, divider, d);
        }

        /// <summary>
        /// Makes sure there are at least as many plates as benefits, hides all of them, then
        /// activates and fills one plate per benefit in order and lays out the table again.
        /// </summary>
        private void FillBenefits(SubscriptionRef mainSub)
        {
            int chr = FIRST_BENEFIT_CHAR + benefitsPlates.Count;

            if (benefitsPlates.Count < mainSub.benefits.Count) {
                int count = mainSub.benefits.Count - benefitsPlates.Count;
                for (int i = 0; i < count; i++) {
                    var plate = Utils.Instantiate(benefitPlate);
                    plate.name = string.Empty + (char)(chr + i);

                    Utils.PlaceUnder(plate, benefitPlatesParent);
                    benefitsPlates.Add(plate.GetComponent<SubscriptionBenefitPlate>());
                }
            }

            foreach (var plate in benefitsPlates) {
                plate.gameObject.SetActive(false);
            }

            for (int i = 0; i < mainSub.benefits.Count; i++) {
                var benefitRef = mainSub.benefits[i];
                var plate = benefitsPlates[i];
                plate.gameObject.SetActive(true);

                plate.message.nonLocalizedText = Strings.GetString(benefitRef.lid_bank);

                if (!string.IsNullOrEmpty(benefitRef.icon))
                    plate.icon.spriteName = benefitRef.icon;

                // Benefits that the gold tier lacks show the platinum icon colour.
                plate.icon.color = _platinumOnlyBenefitIds.Contains(benefitRef.id) ? iconPlatinum : iconGold;

                // Positions are reset before benefitsTable.Reposition lays out the active plates.
                plate.transform.localPosition = Vector3.zero;
            }

            benefitsTable.Reposition();
            if (benefitsScrollView == null)
                return;
            benefitsScrollView.UpdateScrollbars(true);
            // Adds 50 units of vertical soft clipping only when the content scrolls vertically.
            benefitsScrollView.panel.clipSoftness = benefitsScrollView.shouldMoveVertically
                                                        ? new Vector2(0, 50f)
                                                        : new Vector2(0, 0f);
        }

        /// <summary>
        /// The first pass finds the first period the player owns. The second pass inits each plate
        /// and marks that owned one as current. The plate selected at the end is the owned one, or
        /// else the one matching mainSubscriptionRef.
        /// </summary>
        private void FillPeriods(SubscriptionRef mainSubscriptionRef)
        {
            var d = _tabState == State.Platinum ? 0F : 1F;
            SetColor(periodBgSprite, periodBg, d);

            var subGroup = _subGroups[(int)_tabState];
            SubscriptionPeriodPlate currentActive = null;

            int currentActiveIndex = -1;
            for (int i = 0; i < Math.Min(periodPlates.Count, subGroup.Count); i++) {
                if (Env.play.IsSubscriptionActive(subGroup[i])) {
                    currentActiveIndex = i;
                    currentActive = periodPlates[i];
                    break;
                }
            }

            for (int i = 0; i < Math.Min(periodPlates.Count, subGroup.Count); i++) {
                bool selected = mainSubscriptionRef.id == subGroup[i].id;
                IAPRef IAPRef = subGroup[i].iap_ref;

                periodPlates[i].Init(subGroup[i], IAPRef, OnSelect, currentActiveIndex == i,
                                     _tabState == State.Platinum);

                if (currentActive == null) {
                    if (selected) {
                        currentActive = periodPlates[i];
                    }
                }
            }

            // Hides plates that have no subscription, e.g. 4 plates and 3 subscriptions hides
            // plate index 3.
            if (subGroup.Count < periodPlates.Count) {
                for (int i = subGroup.Count; i < periodPlates.Count; i++) {
                    periodPlates[i].gameObject.SetActive(false);
                }
            }

            // If neither an owned nor a matching period is in range, no plate is selected.
            if (currentActive != null) {
                currentActive.Select();
            }
        }

        /// <summary>
        /// Stores iap as the tab's selection, then shows the buy button only when no server
        /// subscription has its product id, and the purchased label when one does; a null iap hides
        /// both. The buy text says subscribe when the player has no subscriptions at all and
        /// upgrade otherwise.
        /// </summary>
        void UpdatePurchaseButton(IAPRef iap)
        {
            _selectedIAPRefs[(int)_tabState] = iap;

            List<SubscriptionState> subsOnServer = Env.play.rules.gameState.subscriptions;

            bool canBuy = iap != null &&
                          subsOnServer.Find(s => s.productId == iap.product_id) == null;
            purchaseButton.SetActive(canBuy);
            purchasedLabel.gameObject.SetActive(iap != null && !canBuy);

            if (!canBuy)
                return;

            purchaseLabel1.nonLocalizedText = Env.play.rules.gameState.subscriptions.Count == 0
                                                  ? Strings.GetString("LID_SUBSCRIBE_FOR")
                                                  : Strings.GetString("LID_UPGRADE_FOR");
            purchaseLabel2.nonLocalizedText = Env.iaps.GetPriceOfIAP(iap);
        }

        public void SelectGoldTab()
        {
            _tabState = State.Gold;
            FillActiveSubgroup();
        }

        public void SelectPlatinumTab()
        {
            _tabState = State.Platinum;
            FillActiveSubgroup();
        }

        /// <summary>
        /// Callback handed to every period plate: resets all plates to Available, then updates the
        /// button and the period text for the chosen one.
        /// </summary>
        void OnSelect(IAPRef iap, SubscriptionRef subscription)
        {
            for (int i = 0; i < periodPlates.Count; i++) {
                periodPlates[i].SetState(SubscriptionPeriodPlate.State.Available);
            }

            UpdatePurchaseButton(iap);

            period.nonLocalizedText = Strings.GetString(subscription.lid_period_short);
        }

        /// <summary>
        /// Works out the tier being bought and the tier owned: Invalid with no subscriptions,
        /// Platinum if any owned product is platinum-only, otherwise Gold. It then arms _showPopup
        /// for the selected IAP id and starts the purchase.
        /// </summary>
        public void Purchase()
        {
            _showPopup = null;

            var selectedIAPRef = _selectedIAPRefs[(int)_tabState];
            if (selectedIAPRef == null) {
                return;
            }

            var newSubscription = _tabState == State.Platinum
                                      ? SubscriptionInfoDialog.Subscription.Platinum
                                      : SubscriptionInfoDialog.Subscription.Gold;

            var isPurchasing = Env.play.rules.gameState.subscriptions.Count > 0;
            var hasPlatinum = Env.play.rules.gameState.subscriptions.Any(ss => _platinumOnlyProductIds.Contains(ss.productId));
            var current = isPurchasing
                              ? hasPlatinum ? SubscriptionInfoDialog.Subscription.Platinum : SubscriptionInfoDialog.Subscription.Gold
                              : SubscriptionInfoDialog.Subscription.Invalid;

            var selectedId = selectedIAPRef.id;
            // The popup appears only if the next purchase notification carries this IAP id;
            // OnSubscriptionPurchased clears it after any notification.
            _showPopup = id =>
                {
                    if (id == selectedId) {
                        SubscriptionInfoDialog.Create(current, newSubscription);
                    }
                };

            // The last callback refills the tab and applies the button again for the same IAP.
            Env.play.PurchaseIAP(selectedIAPRef, false, () => {}, () => {
                FillActiveSubgroup();
                UpdatePurchaseButton(selectedIAPRef);
            });
        }

        /// <summary>
        /// Refills the tab, then offers the id to the armed popup and disarms it.
        /// </summary>
        public void OnSubscriptionPurchased(InternedString newId)
        {
            FillActiveSubgroup();

            _showPopup.InvokeEvent(newId);
            _showPopup = null;
        }

        /// <summary>
        /// Editor context-menu hook that applies the tab colours again.
        /// </summary>
        [ContextMenu("Execute")]
        void Test()
        {
            Colorize();
        }
    }
}
