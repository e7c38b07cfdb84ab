/*
 * Builds the campaign map side panel shown when a mission's required weapon is too weak, barred by
 * tier or missing, and makes its single button open either the upgrades screen or the store.
 * Create picks the regular or elite prefab. Init reads the equipped weapon of the mission's type
 * and computes its current and maximum power, then hands them to SetupWeapon or
 * SetupWeaponForEliteMission. Those pick one display mode, which sets the header, icon, power and
 * tier plates, along with the _buttonGoesToStore flag and _recommendedItem that OnButtonClicked
 * later reads. Init also locks the bottom board's play button, so this panel's button is the way
 * forward.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;
    using Localization;
    using Model;

    public class CampaignScreenSidePanelWeaponLock : CampaignScreenSidePanel
    {
        const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/CampaignScreenSidePanelWeaponLock";
        const string EVOLVED_PREFAB_PATH = "GUI/Menu/Prefabs/Map/CampaignScreenSidePanelEvolvedWeaponLock";

        public UISprite HeaderBase;
        public UISprite HeaderIcon;

        /// <summary>
        /// Header tints come in pairs: BasicSetupForUpgrade applies the Insufficient colours and
        /// BasicSetupForPurchasing the Purchase colours, so each mode recolours both the base and
        /// the icon.
        /// </summary>
        public Color HeaderIconInsufficientColor;
        public Color HeaderIconPurchaseColor;
        public Color HeaderBaseInsufficientColor;
        public Color HeaderBasePurchaseColor;

        public LabelLocalization HeaderLabel;
        /// <summary>
        /// Localization id for the header in the upgrade modes; BasicSetupForUpgrade resolves it
        /// through Strings.GetString each time it runs.
        /// </summary>
        public string HeaderInsufficientPowerLid;

        public UILabel weaponNameLabel;

        public LabelLocalization RecommendedItemName;
        public StoreItemIcon RecommendedItemIcon;

        /// <summary>
        /// Anchors for the recommended icon: the upgrade modes move it to
        /// WeaponCanBeUpgradedOffset's world position and the purchase modes to
        /// WeaponCantBeUpgradedOffset's.
        /// </summary>
        public Transform WeaponCanBeUpgradedOffset;
        public Transform WeaponCantBeUpgradedOffset;

        public GameObject UpgradeWontHelpLabel;

        public GameObject MaxPowerPlate;
        public LabelLocalization MaxPowerLabel;

        public GameObject SimpleRequiredPowerPlate;
        public GameObject FullRequiredPowerPlate;

        public LabelLocalization SimpleRequiredPowerLabel;
        public LabelLocalization CurrentPowerLabel;
        public LabelLocalization RequiredPowerLabel;

        public GameObject RequiredTierPlate;
        public LabelLocalization RequiredTierLabel;

        public UIWidget Background;

        public LabelLocalization ButtonLabel;
        public UIWidget Button;

        protected GameObject _weaponIcon;
        protected WeaponType _type;
        /// <summary>
        /// Store category for the required weapon type. When it is null, no recommendation is
        /// looked up and the store button ignores clicks.
        /// </summary>
        protected CategoryRef _category;
        /// <summary>
        /// Reset to null on each setup, and filled only when the power or tier falls short and a
        /// category exists.
        /// </summary>
        protected StoreItemRef _recommendedItem;

        /// <summary>
        /// Set by the Basic setup methods: true sends the button to the store, false to the
        /// upgrades screen.
        /// </summary>
        protected bool _buttonGoesToStore;
        /// <summary>
        /// Optional click hook from SetButtonUniqueHandler; while it is set, the regular navigation
        /// runs only if _shouldCallRegularHandler is true.
        /// </summary>
        protected Action _buttonOverrideAction;
        protected bool _shouldCallRegularHandler;

        public static CampaignScreenSidePanel Create(PVECampaignScreen parentScreen, bool forEliteMission)
        {
            // Elite missions use the evolved prefab and all others the regular one.
            return Create(parentScreen, forEliteMission ? EVOLVED_PREFAB_PATH : PREFAB_PATH);
        }

        public override Vector2 GetSize()
        {
            return Background.localSize;
        }

        public override void Init(MissionRef mission, bool cheat)
        {
            base.Init(mission, cheat);
            _type = mission.weapon_required;
            _category = Env.play.GetStoreCategoryForWeaponType(_type);

            // Null when no weapon of the required type is equipped.
            var weaponRef = Env.play.rules.GetEquippedWeaponByType(_type);
            PlayerWeaponDescriptor weapon = null;
            // Defaults for the no-weapon or wrong-tier case: a maxPower of -1 fails any
            // non-negative requirement in SetupWeapon, which sends the panel to a store mode.
            long currentPower = 0L;
            long maxPower = -1L;
            bool isTierAllowed = weaponRef != null;

            // A weapon that exists but is barred by tier also keeps these defaults, so its real
            // power is never compared.
            if (isTierAllowed)
                isTierAllowed = Env.play.rules.IsWeaponAvailableOnMissionByTier(mission, weaponRef);

            if (isTierAllowed)
            {
                weapon = Env.player.GetWeapon(weaponRef.id);

                // Elite missions compare evolve power, for both the current value and the weapon's
                // ceiling, instead of regular power.
                if(mission.IsElite)
                {
                    currentPower = Env.play.GetEvolvePower(weapon);
                    maxPower = Env.play.GetMaxWeaponEvolvePower(weaponRef);
                }
                else
                {
                    currentPower = Env.play.GetPower(weapon);
                    maxPower = Env.play.GetMaxWeaponPower(weaponRef);
                }
            }

            // The elite path redoes the tier check itself from weaponRef and takes only the powers
            // computed here.
            if (mission.IsElite)
                SetupWeaponForEliteMission(weaponRef, currentPower, maxPower);
            else
                SetupWeapon(weaponRef, currentPower, maxPower);

            ScreensManager.Instance.BottomBoard.SetPlayButtonLock(true);
        }

        /// <summary>
        /// shouldInvokeOriginal true keeps the store or upgrade navigation after the handler runs;
        /// false replaces it.
        /// </summary>
        public void SetButtonUniqueHandler(Action handler, bool shouldInvokeOriginal)
        {
            _shouldCallRegularHandler = shouldInvokeOriginal;
            _buttonOverrideAction = handler;
        }

        public void OnButtonClicked()
        {
            // When an override is set, it runs before any regular navigation.
            if(_buttonOverrideAction != null)
                _buttonOverrideAction();

            if(_buttonOverrideAction == null || _shouldCallRegularHandler)
            {
                if (_buttonGoesToStore)
                {
                    // Without a category there is no store page to open, so the click is dropped.
                    if (_category == null)
                        return;

                    // The first callback makes the weapon's category the store default; the second
                    // selects the recommended item, when there is one.
                    ScreensManager.Instance.SwitchTo<StoreScreen>(
                        (s) => { StoreScreen.SetupAsDefault(_category.id); },
                        (s) =>
                        {
                            if (_recommendedItem != null)
                                s.SelectAfterUpdate(_recommendedItem.item.id);
                        });
                }
                else
                {
                    ScreensManager.Instance.SwitchTo<UpgradesScreen>(
                        (s) =>
                        {
                            // Re-reads the equipped weapon at click time instead of reusing the
                            // one seen in Init.
                            var weaponId = Env.play.rules.GetEquippedWeaponByType(_mission.weapon_required).id;
                            s.Init(Env.player.GetWeapon(weaponId));
                        });
                }
            }
        }

        protected virtual void SetupWeapon(PlayerWeaponRef weaponRef, long currentPower, long maxPower)
        {
            // Compares the weapon's reachable maximum, not its current power, so upgrading is
            // offered whenever upgrades can meet the requirement. Example: max 500 and required
            // 400 choose upgrade mode even with a current power of 250.
            var hasEnoughPower = maxPower >= _mission.weapon_power_required;
            _recommendedItem = null;
            if(!hasEnoughPower && _category != null)
                _recommendedItem = StoreUtils.FindRecommendedWeaponForMission(_mission, _category.id);

            // When the maximum falls short, a mission with a tier requirement above zero shows the
            // tier layout, and one without shows the power comparison.
            if (hasEnoughPower)
                EnableUpgradeRequiredMode(weaponRef, currentPower);
            else if (_mission.max_weapon_tier_required > 0f)
                EnableStoreTierRequiredMode(weaponRef);
            else
                EnableStorePowerRequiredMode(weaponRef, currentPower);
        }

        /// <summary>
        /// Shared by both upgrade modes: tints the header as insufficient, points the button at
        /// upgrades and shows the equipped weapon's icon at full opacity, with its current and
        /// required power.
        /// </summary>
        protected virtual void BasicSetupForUpgrade(PlayerWeaponRef weaponRef, float currentWeaponPower)
        {
            HeaderBase.color = HeaderBaseInsufficientColor;
            HeaderIcon.color = HeaderIconInsufficientColor;
            HeaderLabel.nonLocalizedText = Strings.GetString(HeaderInsufficientPowerLid);

            _buttonGoesToStore = false;
            ButtonLabel.nonLocalizedText = Strings.GetString("LID_UPGRADE");

            UIUtil.InitItemIconWithStoreItem(RecommendedItemIcon, Env.play.GetStoreItemFor(weaponRef));
            RecommendedItemIcon.transform.position = WeaponCanBeUpgradedOffset.position;
            RecommendedItemIcon.GetComponent<UIWidget>().alpha = 1f;

            RecommendedItemName.nonLocalizedText = Strings.GetString(weaponRef.lid);
            CurrentPowerLabel.nonLocalizedText = UIUtil.ToShortString(currentWeaponPower);
            RequiredPowerLabel.nonLocalizedText = UIUtil.ToShortString(_mission.weapon_power_required);
        }

        /// <summary>
        /// Shared by all purchase modes: tints the header for purchase, points the button at the
        /// store and dims the icon to 0.72 alpha. With no equipped weapon, the icon and name come
        /// from the weapon type rather than a concrete weapon. Each caller sets its own header
        /// text.
        /// </summary>
        protected virtual void BasicSetupForPurchasing(PlayerWeaponRef weaponRef)
        {
            HeaderBase.color = HeaderBasePurchaseColor;
            HeaderIcon.color = HeaderIconPurchaseColor;

            _buttonGoesToStore = true;
            ButtonLabel.nonLocalizedText = Strings.GetString("LID_STORE");

            if(weaponRef != null)
                UIUtil.InitItemIconWithStoreItem(RecommendedItemIcon, Env.play.GetStoreItemFor(weaponRef));
            else
                RecommendedItemIcon.Init(Env.play.GetWeaponTypeIconPath(_type));

            RecommendedItemIcon.transform.position = WeaponCantBeUpgradedOffset.position;
            RecommendedItemIcon.GetComponent<UIWidget>().alpha = 0.72f;

            RecommendedItemName.nonLocalizedText = weaponRef == null ? Strings.GetString(Env.play.GetWeaponTypeLid(_type)) : Strings.GetString(weaponRef.lid);
        }

        /// <summary>
        /// Elite rule: the weapon must exist, pass the tier check and reach the required evolve
        /// power. Failing any one of these gives the purchase layout.
        /// </summary>
        protected void SetupWeaponForEliteMission(PlayerWeaponRef weaponRef, long currentPower, long maxPower)
        {
            var hasWeapon = weaponRef != null;
            var isTierAllowed = hasWeapon && Env.play.rules.IsWeaponAvailableOnMissionByTier(_mission, weaponRef);
            var hasEnoughPower = hasWeapon && maxPower >= _mission.weapon_power_required;
            _recommendedItem = null;

            // A recommendation is looked up on any failure, whether of tier or of power.
            if((hasEnoughPower == false || isTierAllowed == false) && _category != null)
                _recommendedItem = StoreUtils.FindRecommendedWeaponForMission(_mission, _category.id);

            if (isTierAllowed && hasEnoughPower)
                SetupEvolvedUpgradeRequired(weaponRef, _mission, currentPower);
            else
                SetupEvolvedWeaponPurchase(weaponRef, _mission);
        }

        void SetupEvolvedUpgradeRequired(PlayerWeaponRef weaponRef, MissionRef mission, float currentWeaponPower)
        {
            BasicSetupForUpgrade(weaponRef, currentWeaponPower);

            RequiredTierPlate.gameObject.SetActive(false);
            SimpleRequiredPowerPlate.SetActive(false);
            FullRequiredPowerPlate.SetActive(true);

            CurrentPowerLabel.nonLocalizedText = UIUtil.ToShortString(currentWeaponPower);
            RequiredPowerLabel.nonLocalizedText = UIUtil.ToShortString(mission.weapon_power_required);
        }

        void SetupEvolvedWeaponPurchase(PlayerWeaponRef weaponRef, MissionRef mission)
        {
            BasicSetupForPurchasing(weaponRef);

            var isCurrentTierAllowed = weaponRef != null;
            // The header asks for the chapter's required elite weapon tier, not for a tier field
            // of the mission.
            HeaderLabel.nonLocalizedText = Strings.GetStringFormat("LID_GET_EVOLVED_WEAPON_OF_TIER", mission.chapter_ref.requiredEliteWeaponTier);

            // The current tier is shown only when a weapon of the type is equipped.
            RequiredTierPlate.gameObject.SetActive(isCurrentTierAllowed);
            if(isCurrentTierAllowed)
                RequiredTierLabel.nonLocalizedText = Strings.GetStringFormat("LID_CURRENT_TIER_DIGIT", weaponRef.stars);

            SimpleRequiredPowerPlate.SetActive(false);
            FullRequiredPowerPlate.SetActive(false);
            SimpleRequiredPowerLabel.nonLocalizedText = UIUtil.ToShortString(mission.weapon_power_required);
        }

        /// <summary>
        /// Upgrades can reach the requirement here, so the upgrade-won't-help label, the max power
        /// plate and the tier plate are hidden, and the full current-versus-required plate is
        /// shown.
        /// </summary>
        private void EnableUpgradeRequiredMode(PlayerWeaponRef weaponRef, float currentWeaponPower)
        {
            BasicSetupForUpgrade(weaponRef, currentWeaponPower);

            UpgradeWontHelpLabel.gameObject.SetActive(false);
            MaxPowerPlate.gameObject.SetActive(false);
            RequiredTierPlate.gameObject.SetActive(false);
            SimpleRequiredPowerPlate.SetActive(false);
            FullRequiredPowerPlate.SetActive(true);
        }

        /// <summary>
        /// Reached when the maximum power falls short and the mission's max tier requirement is not
        /// above zero.
        /// </summary>
        private void EnableStorePowerRequiredMode(PlayerWeaponRef weaponRef, float currentWeaponPower)
        {
            BasicSetupForPurchasing(weaponRef);

            // True whenever a weapon of the type is equipped, even if it failed the tier check in
            // Init.
            var isCurrentTierAllowed = weaponRef != null;
            string typeLid = !isCurrentTierAllowed ? Strings.GetString(Env.play.GetWeaponTypeLid(_type)) : Strings.GetString(weaponRef.typeLid);
            string headerString = string.Empty;

            // With a weapon equipped, the header asks for a stronger one, and the max power plate
            // shows why upgrading won't help; without one, the header names the weapon type to
            // buy.
            if (isCurrentTierAllowed)
                headerString = Strings.GetString("LID_PURCHASE_A_STRONGER_WEAPON");
            else
                headerString = Strings.GetStringFormat("LID_PURCHASE_WEAPON_OF_TYPE", typeLid);

            HeaderLabel.nonLocalizedText = headerString;

            UpgradeWontHelpLabel.gameObject.SetActive(isCurrentTierAllowed);
            MaxPowerPlate.gameObject.SetActive(isCurrentTierAllowed);
            if(isCurrentTierAllowed)
                MaxPowerLabel.nonLocalizedText = Strings.GetStringFormat("LID_MAX_POWER_DIGIT", UIUtil.ToShortString(Env.play.GetMaxWeaponPower(weaponRef)));

            RequiredTierPlate.gameObject.SetActive(false);
            SimpleRequiredPowerPlate.SetActive(false);
            FullRequiredPowerPlate.SetActive(true);

            // currentWeaponPower is 0 here when no weapon passed the checks in Init.
            CurrentPowerLabel.nonLocalizedText = UIUtil.ToShortString(currentWeaponPower);
            RequiredPowerLabel.nonLocalizedText = UIUtil.ToShortString(_mission.weapon_power_required);
        }

        /// <summary>
        /// Reached when the power falls short and the mission sets a max tier requirement above
        /// zero. It shows the current tier when a weapon is equipped, and only the required power,
        /// not the current one.
        /// </summary>
        private void EnableStoreTierRequiredMode(PlayerWeaponRef weaponRef)
        {
            BasicSetupForPurchasing(weaponRef);

            var isCurrentTierAllowed = weaponRef != null;
            HeaderLabel.nonLocalizedText = Strings.GetStringFormat("LID_PURCHASE_WEAPON_OF_TIER", _mission.min_weapon_tier_required);

            UpgradeWontHelpLabel.gameObject.SetActive(false);
            MaxPowerPlate.gameObject.SetActive(false);
            RequiredTierPlate.gameObject.SetActive(isCurrentTierAllowed);

            if (isCurrentTierAllowed)
                RequiredTierLabel.nonLocalizedText = Strings.GetStringFormat("LID_CURRENT_TIER_DIGIT", weaponRef.stars);

            SimpleRequiredPowerPlate.SetActive(true);
            FullRequiredPowerPlate.SetActive(false);

            SimpleRequiredPowerLabel.nonLocalizedText = UIUtil.ToShortString(_mission.weapon_power_required);
        }
    }
}
