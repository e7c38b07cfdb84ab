/*
 * Shows the upgrade tree of one upgradable item, supplied by an IUpgradableParameterInfoProvider,
 * one tier at a time. Init and Refresh choose the tier view prefab, rebuild the plates for the
 * visible tier, play their appear animation and autoselect the next available plate. A purchase
 * goes from OnBuyButtonPressed through Env.play.TryToBuy to Buy, which hands it to the provider.
 * Its completion callback refreshes the plates and, if the provider's tier rose, runs the
 * coroutine that advances the visible tier. Expired watchdog items take a similar path through a
 * subscription held between OnActivate and OnDeactivate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;
using Analytics;


namespace Zenmetor.ContractKiller3 {
    /// <summary>
    /// Экран с деревьями улучшений для юнита игрока и перк-оружия
    /// </summary>
    public class UpgradesScreen : TreeNodesScreen, Message.ISubscriber, MessageWatchdogItemExpired.ISubscriber {
        public Transform LockRoot = null;
        public ScrollViewAutoScroll AutoScrollView = null;
        public IUpgradableParameterInfoProvider infoProvider { get; private set; }
        /// <summary>
        /// Tier switching is allowed only when the provider's Ref is a PlayerWeaponRef.
        /// </summary>
        public bool allowSwitchTier { get => infoProvider.Ref is PlayerWeaponRef; }
        public TierUpgradesView currentUpgradesView { get => _upgradesView; }
        /// <summary>
        /// True while the plate appear animations collected in _animationList are playing.
        /// </summary>
        public bool IsAnimating { get => _animationList != null && _animationList.IsPlaying(); }
        /// <summary>
        /// Set for the whole of TierChangeReorganization, including its optional one-second wait.
        /// </summary>
        public bool IsReorganizing { get; private set; }
        /// <summary>
        /// One-shot: the next buy press calls this instead of buying, then clears it.
        /// </summary>
        public Action BuyButtonOverrideHandler;
        public bool ForceSkipAutoSelect { get; set; }
        /// <summary>
        /// The visible tier must stay within 1..UpgradeTier. At tier 2 with UpgradeTier 3, delta +1
        /// gives 3 and passes, while +2 gives 4 and fails.
        /// </summary>
        public bool CanChangeTier(int delta) {
            int newTier = _visibleTier + delta;
            return newTier <= infoProvider.UpgradeTier && newTier > 0;
        }
        public void ShowUpgradePurchasedLabel() {
            _upgradesView.UpgradeInfoPlate.ShowUpgradePurchasedLabel();
        }
        public TreeNodePlate GetSelection() {
            // Returns the first selected plate, or null when none is selected.
            return _plates.Find(plate => plate.Selected);
        }
        public int GetVisibleTier() { return _visibleTier; }
        public string GetUpgradeableItemId() { return infoProvider.Id; }
        public TreeNodePlate GetPlateForUpgradeId(string upgradeId) {
            return _plates.Find(plate => (plate.Ref.id == upgradeId));
        }
        public List<TreeNodePlate> GetPlatesForParameter(UpgradeType parameter_type) {
            return _plates.FindAll(plate => ((UpgradeRef)plate.Ref).parameter_id == parameter_type);
        }

        /// <summary>
        /// Order matters here. _visibleTier must be set before InitUpgradesView and Populate,
        /// because GetRootNodeRefs and CreatePlate filter by it. Autoselect runs last, once the
        /// plates exist.
        /// </summary>
        public void Init(IUpgradableParameterInfoProvider provider) {
            if (provider is BaseDescriptor) {
                ((BaseDescriptor)provider).TrackUpgradesInTutorial();
            }
            Analytics.Calculator.SetWUS_USGUID();
            infoProvider = provider;
            // Opens on the provider's current tier, the highest one CanChangeTier allows.
            _visibleTier = infoProvider.UpgradeTier;
            InitUpgradesView();
            Populate();
            PlayPlatesAppearAnimations(_animationList);
            AutoselectNextItem();
        }

        public override bool HasBottomBoard => !(infoProvider.Ref is PlayerWeaponRef);

        public void Buy(UpgradeRef upgrade, StoreItemRef item, string currency, long price, bool withConversion) {
            // Captured before the purchase so the callback can tell whether this upgrade raised
            // the provider's tier.
            int tierBefore = infoProvider.UpgradeTier;
            // The provider decides when to invoke this callback. It refreshes plate states,
            // reapplies the selection, and updates the view, which then autoselects.
            ProceedBuy(upgrade, item, currency, price, withConversion, () => {
                UpdatePlates();
                SetSelection(GetSelection());
                _upgradesView.UpdateView(AutoselectNextItem);
                UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Buy);
                GameMessenger.Get<MessageItemBought>().Send((string)item.id, currency);
                var tierAfter = infoProvider.UpgradeTier;
                if (tierAfter != tierBefore) {
                    // Uses the default one-second wait before advancing the visible tier.
                    RunTierChangeCoroutine();
                }
                // Runs after every completed purchase, whether or not the tier changed.
                Env.supplyCollector.UpdateBaseDescriptor();
            });
        }

        /// <summary>
        /// Passing false advances the visible tier without the one-second wait.
        /// </summary>
        public void RunTierChangeCoroutine(bool waitASecond) {
            StartCoroutine(TierChangeReorganization(waitASecond));
        }

        public void RunTierChangeCoroutine() {
            StartCoroutine(TierChangeReorganization());
        }
        /// <summary>
        /// Does nothing until a plate has been clicked or autoselected.
        /// </summary>
        public void UpdateSelectedPlate() {
            if (_lastClickedPlate != null) {
                UpdatePlate(_lastClickedPlate);
                _upgradesView.UpdateParameters();
            }
        }

        public void ResetSelection() {
            SetSelection(null);
            _upgradesView.UpgradeInfoPlate.Hide();
        }

        public override void OnClosed() {            
            base.OnClosed();
            // The provider is released, but infoProvider still references it until the next Init.
            infoProvider.Release();
        }

        /// <summary>
        /// The id is first read as a weapon-upgrade watchdog item. Failing that, it is looked up as
        /// a store item whose item is an UpgradeRef. If neither gives an upgrade, nothing happens.
        /// </summary>
        public void OnWatchdogItemExpired(string itemId) {
            UpgradeRef upgrade = null;
            EntityRef inventory_entity;
            if (!Env.play.TryReadWatchdogItemAsWeaponUpgrade(itemId, out inventory_entity, out upgrade) ) {
                StoreItemRef item = Env.play.reference.Find<StoreItemRef>(itemId);
                if (item != null) {
                    upgrade = item.item as UpgradeRef;
                }
            }

            if (upgrade != null) {
                var prevVisibleTier = infoProvider.UpgradeTier;
                // Only a base upgrade on a base descriptor is added to the provider here. For any
                // other combination the provider is left unchanged before the plates are
                // refreshed.
                if (upgrade is BaseUpgradeRef && infoProvider is BaseDescriptor) { 
                        (infoProvider as BaseDescriptor).AddUpgrade(upgrade as BaseUpgradeRef);
                }

                UpdatePlates();
                SetSelection(GetSelection());
                Action finishAction = null;
                // If the tier rose, the view update ends in the reorganization with its one-second
                // wait; otherwise it ends in autoselect.
                if (prevVisibleTier != infoProvider.UpgradeTier) {                   
                    finishAction = RunTierChangeCoroutine;
                }
                else {
                    finishAction = AutoselectNextItem;
                }
                _upgradesView.UpdateView(finishAction);
                
            }
        }

	    #region protected

        /// <summary>
        /// The completion action is passed straight to the provider, which decides when to call it.
        /// </summary>
        protected void ProceedBuy(UpgradeRef upgrade, StoreItemRef item, string currency, long price, bool withConversion, Action finishBuyProcedure) {
            infoProvider.Buy(upgrade, item, currency, price, withConversion, finishBuyProcedure);            
        }
        #endregion

        #region private

        /// <summary>
        /// Tier currently displayed. It is 1 until Init copies the provider's tier.
        /// </summary>
        private int _visibleTier = 1;
        private TreeNodePlate _lastClickedPlate;
        /// <summary>
        /// Pre-sized for 25 animations. It is stopped and cleared before each appear animation and
        /// on deactivation.
        /// </summary>
        private Zenmetor.UIAnimation.UIAnimationList _animationList = new UIAnimationList(25);
        private TierUpgradesView _upgradesView;
        /// <summary>
        /// Chosen when the provider cannot show last-tier upgrades.
        /// </summary>
        private const string DEFAULT_VIEW_PREFAB = "GUI/Menu/Prefabs/Screens/UpgradesScreenPrefabs/DefaultTierUpgradesView";
        /// <summary>
        /// Chosen when CanShowLastTierUpgrades is true, which also switches the currency mode to
        /// Elite.
        /// </summary>
        private const string EVOLVE_VIEW_PREFAB = "GUI/Menu/Prefabs/Screens/UpgradesScreenPrefabs/EvolveTierUpgradesView";

        public void OnNextTierTapped() {
            if (CanChangeTier(1)) {
                ChangeTier(1);
            }
        }

        public void OnPrevTierTapped() {
            if (CanChangeTier(-1)) {
                ChangeTier(-1);
            }
        }

        /// <summary>
        /// The tap handlers gate this with CanChangeTier. TierChangeReorganization calls it
        /// directly after the provider's tier has risen.
        /// </summary>
        private void ChangeTier(int delta) {
            _visibleTier += delta;
            Refresh();
        }

        /// <summary>
        /// The view is recreated only when none exists or a different prefab is needed. It is
        /// always reattached and re-initialised, and the currency mode is always re-sent. Button
        /// handlers are cleared before being added, so each tap is handled once.
        /// </summary>
        private void InitUpgradesView() {
            string prefabPath = infoProvider.CanShowLastTierUpgrades() ? EVOLVE_VIEW_PREFAB : DEFAULT_VIEW_PREFAB;
            if (_upgradesView == null || _upgradesView.prefabPath != prefabPath) {
                if (_upgradesView != null) {
                    _upgradesView.Remove();
                }
                _upgradesView = UIElement.CreateNGUI<TierUpgradesView>(prefabPath, transform);
                _upgradesView.NextTierButton.onClick.Clear();
                _upgradesView.PrevTierButton.onClick.Clear();
                _upgradesView.NextTierButton.onClick.Add(new EventDelegate(OnNextTierTapped));
                _upgradesView.PrevTierButton.onClick.Add(new EventDelegate(OnPrevTierTapped));
            }
            AttachElement(_upgradesView);
            _upgradesView.Init(this, infoProvider);
            GameMessenger.Get<MessageCurrencyMode>().Send(infoProvider.CanShowLastTierUpgrades() ? MessageCurrencyMode.Mode.Elite : MessageCurrencyMode.Mode.Normal);
        }

        /// <summary>
        /// Runs the same sequence as Init but keeps _visibleTier, so it redraws after a tier
        /// change.
        /// </summary>
        public void Refresh() {
            InitUpgradesView();
            Populate();
            PlayPlatesAppearAnimations(_animationList);
            AutoselectNextItem();
        }

        public void OnBuyButtonPressed(string currency, long price) {
            if (BuyButtonOverrideHandler != null) {
                BuyButtonOverrideHandler();
                BuyButtonOverrideHandler = null;
                return;
            }

            // Requires a selected plate whose Ref is an UpgradeRef.
            var upgrade = GetSelection().Ref as UpgradeRef;
            var storeItem = infoProvider.GetStoreItemForUpgrade(upgrade);
            // When paying in the time-conversion currency while a watchdog timer runs for this
            // upgrade, the price passed in is replaced by one computed from the seconds remaining.
            // For example, 90 s left gives GetConvertedTimePrice(90).
            if (currency == Env.play.rules.GetCurrencyRules().GetTimeConversionCurrency()) {
                var watchDogItem = infoProvider.GetWatchdogItem(storeItem, upgrade);
                if (watchDogItem != null) {
                    price = Env.play.rules.GetConvertedTimePrice((int)(watchDogItem.ExpirationTime - Env.serverTime.UtcNow).TotalSeconds);
                }
            }
            // TryToBuy receives Buy as its continuation. The item, currency, price and conversion
            // flag it passes back are paired with the same upgrade.
            Env.play.TryToBuy(upgrade, infoProvider.Ref as EntityRef, storeItem, currency, price, true, (StoreItemRef i, string c, long p, bool w) => Buy(upgrade, i, c, p, w));
        }

        public override void OnPlateClicked(TreeNodePlate plate) {
            // Repeated clicks on the same plate are ignored.
            if (_lastClickedPlate == plate) {
                return;
            }
            _lastClickedPlate = plate;
            // An already-earned plate clears the selection and hides the info plate instead of
            // being selected.
            if (plate.State == TreeNodePlateState.EARNED) {
                ResetSelection();
            }
            else {
                SetSelection(plate);
            }
        }

        protected override void OnSelectionChanged(TreeNodePlate selectedPlate) {
            // _lastClickedPlate is kept only while something stays selected; it is cleared when
            // the selection becomes null.
            _lastClickedPlate = selectedPlate != null ? _lastClickedPlate : null;
            _upgradesView.OnSelectionChanged(selectedPlate);
        }

        /// <summary>
        /// A ref counts as earned when the rules record it as purchased or when a watchdog item
        /// still exists for it.
        /// </summary>
        protected override bool IsRefEarned(string id) {
            return Env.play.rules.IsUpgradePurchaised(infoProvider.Id, id)
                || infoProvider.GetWatchdogItem(id) != null;
        }

        protected override bool IsRefLocked(string id) {
            return Env.play.rules.IsUpgradeLocked(infoProvider.Id, id);
        }

        /// <summary>
        /// Roots are the level-0 refs of the visible tier that are not hidden, sorted by their
        /// order field.
        /// </summary>
        public override IEnumerable<TreeNodeRef> GetRootNodeRefs() {
            return infoProvider.GetRefs().Where(u => u.tier == _visibleTier && u.level == 0 && !Env.play.IsUpgradeHidden(u) ).OrderBy(u => u.order).Cast<TreeNodeRef>();
        }

        protected override Vector3 GetNodeCoords(TreeNodeRef nodeRef) {
            var upgradeRef = nodeRef as UpgradeRef;
            // The x coordinate comes from the upgrade level and the y coordinate from the
            // parameter row, the same grid CreatePlate uses.
            return new Vector3(_upgradesView.GetLevelX(upgradeRef.level), _upgradesView.GetParameterY(upgradeRef.parameter_id));
        }

        protected override TreeNodePlate CreatePlate(TreeNodeRef nodeRef) {
            UpgradeRef upgradeRef = nodeRef as UpgradeRef;
            // Returns null, so no plate is created, for refs from another tier and for the two
            // tier parameters.
            if (_visibleTier != upgradeRef.tier ||
                // Элементы под этими тегами вместо плиток отображаются в параметрах _upgradesView
                upgradeRef.parameter_id == UpgradeType.base_parameter_tier ||
                upgradeRef.parameter_id == UpgradeType.weapon_parameter_evolution_tier) {
                return null;
            }

            // Calls the protected overload, which builds and positions the plate. The plate is
            // then initialised and tracked in _plates.
            TreeNodePlate plate = CreatePlate(upgradeRef.level, upgradeRef.parameter_id);
            plate.Init(this, nodeRef);
            _plates.Add(plate);
            return plate;
        }
        #endregion

        #region protected

        protected UpgradeNodePlate CreatePlate(int level, UpgradeType parameter_type) {

            // Uses the plate prefab from the current tier view and parents it under NodesParent.
            UpgradeNodePlate plate = UIElement.CreateNGUI<UpgradeNodePlate>(_upgradesView.UpgradeNodePlatePrefab, NodesParent);
            plate.transform.localPosition = new Vector3(_upgradesView.GetLevelX(level), _upgradesView.GetParameterY(parameter_type));
            // Lets dragging on the plate scroll the screen's scroll view.
            plate.GetComponent<UIDragScrollView>().scrollView = ScrollView;
            // Tells NGUI that the plate's widgets have a new parent.
            NGUITools.MarkParentAsChanged(plate.gameObject);

            return plate;
        }

        protected override void DestroyPlate(TreeNodePlate plate) {
            plate.Remove();
        }

        protected override void OnActivate() {
            base.OnActivate();
            // Paired with the Unsubscribe in OnDeactivate, so watchdog expiries are handled only
            // while the screen is active.
            GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
        }

        protected override void OnDeactivate() {
            if (_animationList != null) {
                _animationList.StopAndClear();
            }
            // Because the reference is dropped, the next InitUpgradesView creates a fresh view.
            _upgradesView = null;
            Analytics.Calculator.ClearWUS_USGUID();
            GameMessenger.Get<MessageWatchdogItemExpired>().Unsubscribe(this);
            ClearAll();
        }
        #endregion

        public override string TopPanelTitle => infoProvider.GetUpgradeScreenTitle();

        public override BottomBoard.Category BottomBoardCategory => infoProvider.BottomBoardCategory;

	    public override bool IsCached() {
			return true;
		}

		public override string GetScreenName() {
			// Yields "baseUpgrade" or "weaponUpgrade", or just "Upgrade" when no provider has been
			// set.
			return (infoProvider == null ? string.Empty : (infoProvider is BaseDescriptor ? "base" : "weapon")) + "Upgrade";
		}

        public override bool HasBackButton => true;

        #region private methods
        private void AutoselectNextItem() {
            // The tutorial flag or ForceSkipAutoSelect suppresses autoselection entirely.
            if (TutorialProps.SkipAutoselectUpgrade || ForceSkipAutoSelect) {
                return;
            }
            StartCoroutine(AutoselectNextItem(0));
        }
        /// <summary>
        /// If the selection changes during the delay, the coroutine stops so the player's choice is
        /// kept. Callers here pass a delay of 0.
        /// </summary>
        private IEnumerator AutoselectNextItem(float delay) {
            if (TutorialProps.SkipAutoselectUpgrade) {
                yield break;
            }
            var wasSelected = GetSelection();
            yield return new WaitForSeconds(delay);
            if (GetSelection() != wasSelected) {
                yield break;
            }
            // Sort key is level·100000 − y: lower levels come first, then higher rows. A level-1
            // plate at y=50 scores 99950 and beats one at y=−50, which scores 100050. Any level-0
            // plate comes before both.
            var nextPlate = _plates
                .Where(p => p.State == TreeNodePlateState.AVAILABLE)
                .OrderBy(p => ((UpgradeRef)p.Ref).level * 100000 - p.transform.localPosition.y)
                .FirstOrDefault();
            yield return YieldWaiters.WaitForEndOfFrame;
            // Scrolling happens only after the end-of-frame wait, and only if a plate was found
            // and a scroll helper is assigned.
            if (nextPlate != null && AutoScrollView != null) { 
               AutoScrollView.ScrollTo(nextPlate.transform);
            }
            //нужно обновить соответсвующий параметр TierUpgradesView
            _upgradesView.UpdateView();
            // When no plate is available, nextPlate is null and the selection is cleared.
            _lastClickedPlate = nextPlate;
            SetSelection(nextPlate);
        }

        /// <summary>
        /// Returns −1 when no plate exists for the parameter, otherwise the highest level among its
        /// plates.
        /// </summary>
        private int GetMaxParameterUpgrade(UpgradeType parameter_type) {
            int maxLevel = -1;
            foreach (var plate in _plates) {
                UpgradeRef upgradeRef = plate.Ref as UpgradeRef;
                if (upgradeRef.parameter_id == parameter_type) {
                    maxLevel = upgradeRef.level > maxLevel ? upgradeRef.level : maxLevel;
                }
            }
            return maxLevel;
        }

        private void PlayPlatesAppearAnimations(UIAnimationList anims)
        {
            if (anims != null)
            {
                anims.StopAndClear();
            }
            // At animation LOD 0 no plate animations are made, and the list is still played empty.
            if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
            {
                for (int i = 0; i < _plates.Count; i++)
                {
                    TreeNodePlate plate = _plates[i];
                    // Each plate scales from 0.001 to 1 over 0.3 s, staggered by 0.02 s per index.
                    // Plate 10, for example, starts at 0.2 s.
                    Zenmetor.UIAnimation.UIAnimation scaleAnim = NGUITools.AddMissingComponent<UIAnimationScaleAbsolute>(plate.gameObject).Setup(0.001f, 1.0f, i * .02f, 0.3f, Interpolators.EasingType.CircularOut)
                        .SetSkipFrame(2);
                    if (anims != null)
                    {
                        anims.Add(scaleAnim);
                        // Finished animations remove themselves, so IsAnimating turns false once
                        // the last plate is done.
                        scaleAnim.SetOnFinish(() =>
                        {
                            if (anims != null)
                            {
                                anims.Remove(scaleAnim);
                            }
                        });
                    }
                    else
                    {
                        // Without a shared list, each animation plays on its own and destroys
                        // itself when finished.
                        scaleAnim.destroyOnFinish = true;
                        scaleAnim.ForcePlay();
                    }
                }
            }
            if (anims != null)
            {
                anims.ForcePlay();
            }
        }

        /// <summary>
        /// Advances exactly one tier, by default after a one-second wait. IsReorganizing is set
        /// true at the start and cleared at the end.
        /// </summary>
        private IEnumerator TierChangeReorganization(bool waitASecond = true) {
            IsReorganizing = true;
            if (waitASecond) {
                yield return new WaitForSeconds(1);
            }
            ChangeTier(1);
            // No evolution dialog is shown while the elite mode tutorial runs.
            if (TutorialProps.EliteModeTutorialInProgress == false) {
                TryShowEvolutionResultDialog();
            }

            IsReorganizing = false;
        }

        /// <summary>
        /// The dialog opens only for a weapon descriptor whose weapon is the highest-tier evolved
        /// weapon of its type in the inventory.
        /// </summary>
        private void TryShowEvolutionResultDialog() {
            if (infoProvider is PlayerWeaponDescriptor) {
                var descriptor = infoProvider as PlayerWeaponDescriptor;
                var maxTierEvolution = InventoryUtils.GetMaxTierEvolvedWeaponOfType(Env.play.reference, descriptor.WeaponRef.Get_type(), Env.play.rules.gameState.Inventory);
                if (maxTierEvolution == descriptor.WeaponRef) {
                    EvolutionResultDialog.Create(descriptor);
                }
            }
        }

        #endregion
    }
}
