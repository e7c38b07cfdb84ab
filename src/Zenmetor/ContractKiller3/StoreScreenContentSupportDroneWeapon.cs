/*
 * A store card for one weapon entry, either a drone weapon or a player weapon. OnActivate
 * subscribes to leaderboard and watchdog messages, then builds the model or icon and the stat
 * block for the item type, and fills in name, power, tier, buttons and special info. OnRefresh
 * redraws only the craft progress and the buttons. Buy, equip, craft and upgrade actions call into
 * Env.play, Env.store and ScreensManager, and then refresh the card or switch screens.
 * OnDeactivate drops every message subscription and clears the rotating model.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using static Zenmetor.ContractKiller3.Message;


namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentSupportDroneWeapon : StoreScreenContent, ISubscriber, MessageLeaderboardsUpdated.ISubscriber, MessageLocalWatchdogItemExpired.ISubscriber
	{
        public LabelLocalization ItemName;
        public LabelLocalization PowerLabelLocalization;
        public LabelLocalization MaxPowerLabelLocalization;
        public UILabel PowerLabel;
        public LabelLocalization EvolvePowerLabelLocalization;
        public LabelLocalization MaxEvolvePowerLabelLocalization;
        public LabelLocalization EvolvePowerLabel;
        public LabelLocalization EvolvePowerSlash;
        /// <summary>
        /// UpdatePower tints PowerLabel with UpgradedPowerColor when the item in this inventory
        /// slot is upgraded, and with PowerColor otherwise.
        /// </summary>
        public Color PowerColor;
        public Color UpgradedPowerColor;
        public GameObject TierPlate;
        public LabelLocalization TierLabel;
        
        public GameObject ParametersBlock;
        /// <summary>
        /// InitAsPlayerWeapon writes to indexes 0 to 3 of this list, so at least four plates must
        /// be assigned whenever a player weapon is shown.
        /// </summary>
        public List<WeaponParameterPlate> Parameters;
        
        public GameObject EquipButton;
        public GameObject EquippedPlate;
        
        public GameObject UpgradeButton;
        public GameObject CraftButton;
        public GameObject RedirectButton;
        public LabelLocalization RedirectButtonLabel;
        public LabelLocalization OrLabel;
        public LabelLocalization InfoLabel;
        
        public GameObject LockedPlate;
        public LabelLocalization LockedLabel;

        public Transform TopButtonPosition;
        public Transform BottomButtonPosition;

        public GameObject SpecialInfoBlock;
        public LabelLocalization SpecialInfoLabel;
        public UIWidget SpecialInfoBack;
        public Transform SpecialInfoIconOffset;
        public Transform CraftProgressOffset;
        public BaseWeaponPlate WeaponPlateForTypeIcons;
        public ItemStarsPlate Stars;
        public Transform IconContainer;
        public GameObject SupportDroneWeaponBlock;
        public UISlider CooldownProgressBar;
        public LabelLocalization CooldownLabel; 

        public UISlider DamageProgressBar;
        public LabelLocalization DamageProgressBarLabel; 
        public LabelLocalization DamageLabel; 

        public LabelLocalization SupportDroneWeaponCount; 
        public LabelLocalization SupportDroneWeaponXp; 


        /// <summary>
        /// UpdateButtons sets this action through GetRedirectInfo and OnRedirect invokes it.
        /// UpdateButtons resets it to null at the start of every pass, so a stale redirect never
        /// survives a refresh.
        /// </summary>
        private System.Action _redirect;
        /// <summary>
        /// Awake creates this plate once. UpdateCraftParts only re-initialises it for the current
        /// store item.
        /// </summary>
        private CraftProgressPlate _craftProgressPlate;

		/// <summary>
		/// Accepts a store item only when it wraps a drone weapon and is not flagged as coming
		/// soon. Player weapons and coming-soon entries are left to other content types.
		/// </summary>
		public override bool IsForStoreItem (StoreItemRef storeItem)
        {
            return storeItem.item is SupportDroneWeaponRef && storeItem.Get_coming_soon()==false;
		}
		
		/// <summary>
		/// Only the craft progress and the buttons are redrawn here. Power, tier, stats and the
		/// special block are set only in OnActivate.
		/// </summary>
		protected override void OnRefresh()
		{
		    base.OnRefresh();

            UpdateCraftParts();
            UpdateButtons();
		}

        public void HideAllBuyButtons()
        {
            HideBuyButtons();
        }
		
		/// <summary>
		/// The model, icon and stat block are built first, so the Update calls that follow work on
		/// a fully initialised card. Any item that is not a PlayerWeaponRef is cast to
		/// SupportDroneWeaponRef.
		/// </summary>
		protected override void OnActivate()
		{
            base.OnActivate();

            GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
            GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);

            if(storeItem.item is PlayerWeaponRef) {
                InitAsPlayerWeapon(storeItem.item as PlayerWeaponRef);
            }
            else {
                InitAsDroneWeapon(storeItem.item as SupportDroneWeaponRef);
            }

            ItemName.nonLocalizedText = Env.play.GetLocalizedName(storeItem);

            UpdateCraftParts();
            UpdatePower();
            UpdateTier();
		    UpdateButtons();
            UpdateSpecialBlock();
		}

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            GameMessenger.UnsubscribeFromAll(this);
            ModelRotator.Clear();
        }

        /// <summary>
        /// TryToBuy receives Buy as its callback, which receives the store item, currency, price
        /// and a conversion flag.
        /// </summary>
        protected override void OnBuy(string currency, long price)
        {
            Env.play.TryToBuy(storeItem, currency, price, true, Buy);
        }

        /// <summary>
        /// The purchase, reopen, equip and refresh all run inside the flame effect callback, after
        /// the effect begins rather than immediately.
        /// </summary>
        protected void Buy(StoreItemRef storeItem, string currency, long price, bool withConversion)
        {
            PlayFlameEffect(
                () =>
                {
                    Env.play.BuyWeapon(storeItem, currency, price, withConversion);

                    if (storeItem.item is SupportDroneWeaponRef)
                    {
                        // The last entry of the inventory's drone weapon list is taken as the
                        // weapon just bought. The card is then reopened on a store item tied to
                        // that weapon's inventory index, so later equip and upgrade calls target
                        // that particular copy.
                        List<SupportDroneWeaponData64> weapons = Env.play.rules.gameState.Inventory.GetSupportDroneWeapons();
                        SupportDroneWeaponData64 weapon = weapons[weapons.Count - 1];
                        OnReopenInvoked(Env.play.CreateStoreItemRefForInventorySDWeapon(weapon, storeItem.item as SupportDroneWeaponRef));
                        
                        // The new weapon is equipped by its own id and inventory index, not by
                        // storeItem, which still points at the generic store entry.
                        EquipIfPossible(weapon.Id, weapon.Inventory_index);
                    }
                    else
                    {
                        EquipIfPossible();
                    }

                    // Refresh redraws this card first, then OnRefreshInvoked tells the surrounding
                    // store. After that the bought message is sent with the item id and currency.
                    Refresh();
                    OnRefreshInvoked();
                    GameMessenger.Get<MessageItemBought>().Send((string)storeItem.id, currency);
                }
            );
        }

        protected override void Awake()
        {
            base.Awake();
            
            SpecialInfoBlock.GetComponent<Zenmetor.UIAnimation.UIAnimation>().SetSkipFrame(3);
            // The plate is built under CraftProgressOffset once per component. UpdateCraftParts
            // depends on it existing before OnActivate or OnRefresh runs.
            _craftProgressPlate = CraftProgressPlate.Create(CraftProgressOffset);
        }

        /// <summary>
        /// Restyles a loaded weapon model with an evolved-weapon effect. It does nothing when
        /// either argument is null. Renderers are split into scope and body groups, each group can
        /// get its own shader and float parameters, and optional background prefabs are added.
        /// </summary>
        private void InitEffect(GameObject go, PlayerWeaponEffectRef effect)
        {
            if (go == null || effect == null)
            {
                return;
            }

            Color effectColor = NGUIText.ParseColor(effect.effectColor);
            Renderer[] renderers = go.GetComponentsInChildren<Renderer>(true);
            List<Renderer> scopeRenderers = new List<Renderer>();
            List<Renderer> defaultRenderers = new List<Renderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                // Renderers whose first material has a Queue tag containing "Transparent" are
                // skipped, so they keep their original shaders.
                if (renderers[i].materials[0].GetTag("Queue", false).Contains("Transparent"))
                {
                    continue;
                }

                // A renderer goes to the scope group when its name contains "scope" in any letter
                // case; for example "Scope_Lens" matches. Every other opaque renderer goes to the
                // body group.
                if (!renderers[i].name.ToLower().Contains("scope"))
                {
                    defaultRenderers.Add(renderers[i]);
                    continue;
                }

                scopeRenderers.Add(renderers[i]);
            }

            if (!string.IsNullOrEmpty(effect.scopeModelShader))
            {
                for (int i = 0; i < scopeRenderers.Count; ++i)
                {
                    // Each renderer gets a new material copied from its shared material before the
                    // shader and parameters change. The shared asset, and other objects that use
                    // it, stay untouched.
                    Material materialCopy = new Material(scopeRenderers[i].sharedMaterial);
                    materialCopy.shader = Shader.Find(effect.scopeModelShader);
                    materialCopy.SetColor("_EffectColor", effectColor);
                    foreach (var kvp in effect.smShaderFloatParametersAndValues)
                    {
                        materialCopy.SetFloat(kvp.Key, kvp.Value);
                    }
                    scopeRenderers[i].material = materialCopy;
                }
            }

            if (!string.IsNullOrEmpty(effect.modelShader))
            {
                for (int i = 0; i < defaultRenderers.Count; ++i)
                {
                    Material materialCopy = new Material(defaultRenderers[i].sharedMaterial);
                    materialCopy.shader = Shader.Find(effect.modelShader);
                    materialCopy.SetColor("_EffectColor", effectColor);
                    foreach (var kvp in effect.mShaderFloatParametersAndValues)
                    {
                        materialCopy.SetFloat(kvp.Key, kvp.Value);
                    }
                    defaultRenderers[i].material = materialCopy;
                }
            }

            if (!string.IsNullOrEmpty(effect.smRotationBGObjects))
            {
                // The rotating background is parented to the weapon model itself, so it turns with
                // the model. Its transform is reset to sit at the model's origin.
                GameObject bgRotationObject = Utils.LoadAndInstantiate(effect.smRotationBGObjects);
                Utils.PlaceUnder(bgRotationObject, go.transform);
                bgRotationObject.transform.Reset();
            }

            if (!string.IsNullOrEmpty(effect.smStaticBGPrefab))
            {
                // The static background goes under the rotator's StaticPivot instead, so it stays
                // still while the weapon spins.
                GameObject bgStaticObject = Utils.LoadAndInstantiate(effect.smStaticBGPrefab);
                Utils.PlaceUnder(bgStaticObject, ModelRotator.StaticPivot);
                bgStaticObject.transform.Reset();
            }
        }

        /// <summary>
        /// Shows a player weapon as a rotating 3D model and fills four stat plates. The plates are
        /// chosen by weapon type, and their values come from the player's descriptor or from
        /// reference data.
        /// </summary>
        private void InitAsPlayerWeapon(PlayerWeaponRef weapon)
        {
            IconContainer.DestroyChildren();
            if (IsBundleContentAvailable())
            {
                System.Action<GameObject> onLoadStart = null;

                string script = weapon.prefab_store;
                // The effect hook is attached only when the evolve power is above zero.
                // ModelRotator calls it with the loaded model, and the effect comes from
                // Env.play.GetEvolvedWeaponEffect.
                if (Env.play.GetEvolvePower(weapon) > 0)
                {
                    onLoadStart = (GameObject obj) =>
                    {
                        InitEffect(obj, Env.play.GetEvolvedWeaponEffect());
                    };
                }

                ModelRotator.Init(script, onLoadStart);
            }
            else
            {
                // Without bundle content the rotator is cleared but still switched on below, so it
                // shows an empty view.
                ModelRotator.Clear();
            }

            ModelRotator.gameObject.SetActive(true);

            bool weaponLoaded = Env.play.rules.gameState.Inventory.HasWeapon((string)weapon.id);
            IReference reference = Env.play.reference;
            List<WeaponUpgradeRef> upgrades = Model.InventoryUtils.GetUpgradesRef<WeaponUpgradeRef>(reference, Env.play.rules.gameState.Inventory.GetUpgrades((string)weapon.id));

            // An owned weapon uses the player's live descriptor. An unowned one gets a descriptor
            // built from the reference entry plus whatever upgrade refs the inventory lists for
            // that id.
            var descriptor = weaponLoaded ? GetDescriptor() : new PlayerWeaponDescriptor(weapon, upgrades);

            SupportDroneWeaponBlock.SetActive(false);
            ParametersBlock.SetActive(true);

            // Plate 0 always shows the damage-type stat and receives true as the third argument.
            // Assault and Sniper share one layout, Heavy swaps reload time for overheat time, and
            // Energy uses charge-based stats. Any other type leaves the plates as they were.
            switch (weapon.Get_type())
            {
            case WeaponType.Assault:
            case WeaponType.Sniper:
            {
                Parameters[0].Init(descriptor, UpgradeType.weapon_parameter_damage, true);
                Parameters[1].Init(descriptor, UpgradeType.weapon_parameter_fire_rate);
                Parameters[2].Init(descriptor, UpgradeType.weapon_parameter_clip_size);
                Parameters[3].Init(descriptor, UpgradeType.weapon_parameter_reload_time);
            }
            break;

            case WeaponType.Heavy:
            {
                Parameters[0].Init(descriptor, UpgradeType.weapon_parameter_damage, true);
                Parameters[1].Init(descriptor, UpgradeType.weapon_parameter_fire_rate);
                Parameters[2].Init(descriptor, UpgradeType.weapon_parameter_clip_size);
                Parameters[3].Init(descriptor, UpgradeType.weapon_parameter_overheat_time);
            }
            break;

            case WeaponType.Energy:
            {
                Parameters[0].Init(descriptor, UpgradeType.weapon_parameter_damage_per_charge, true);
                Parameters[1].Init(descriptor, UpgradeType.weapon_parameter_charges_per_second);
                Parameters[2].Init(descriptor, UpgradeType.weapon_parameter_clip_size);
                Parameters[3].Init(descriptor, UpgradeType.weapon_parameter_max_charges);
            }
            break;
            }
        }

        /// <summary>
        /// Shows a drone weapon either as a 3D model, when prefab_store_model is set, or as a
        /// static icon prefab under IconContainer. It also fills the cooldown and damage bars and
        /// the count and XP labels for this inventory slot.
        /// </summary>
        private void InitAsDroneWeapon(SupportDroneWeaponRef weapon)
        {
            bool isByMadScript = !string.IsNullOrEmpty(weapon.prefab_store_model);

            IconContainer.DestroyChildren();
            if (IsBundleContentAvailable())
            {
                if (!isByMadScript)
                {
                    ModelRotator.Clear();

                    if (!string.IsNullOrEmpty(weapon.store_icon))
                    {
                        GameObject icon = Utils.LoadAndInstantiate(weapon.store_icon);
                        Utils.PlaceUnder(icon, IconContainer);
                    }
                }
                else
                {
                    ModelRotator.Init(weapon.prefab_store_model);
                }
            }
            else
            {
                ModelRotator.Clear();
            }

            // The rotator is visible only in model mode. In icon mode it is both cleared and
            // hidden, so it cannot cover the icon.
            ModelRotator.gameObject.SetActive(isByMadScript);

            SupportDroneWeaponBlock.SetActive(true);
            ParametersBlock.SetActive(false);

            // The level is looked up by the store item's inventory index, so two copies of the
            // same weapon can show different stats.
            SupportDroneWeaponLevelRef level = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(weapon, storeItem.inventoryIndex);
            // Bars are scaled against the largest cooldown, and below the largest damage, over all
            // levels the store currently has available. For example, cooldown 6 with a maximum of
            // 12 gives a half-filled bar. LINQ Max throws if no level passes the availability
            // filter.
            float maxCooldown = Env.play.reference.GetAll<SupportDroneWeaponLevelRef>().Where(wep => Env.store.IsItemAvailable(wep)).Max(w => w.cooldown);
            CooldownProgressBar.value = level.cooldown / maxCooldown;
            CooldownLabel.nonLocalizedText = level.cooldown.ToString();

            float maxDamage = Env.play.reference.GetAll<SupportDroneWeaponLevelRef>().Where(wep => Env.store.IsItemAvailable(wep)).Max(w => w.damage);
            DamageProgressBar.value = level.damage / maxDamage;
            DamageProgressBarLabel.nonLocalizedText = UIUtil.GetLocalizedDamageParamName(weapon.weapon_type);
            DamageLabel.nonLocalizedText = UIUtil.ToShortString(level.damage);

            long itemXpLevel = Env.play.rules.GetUpgradableLevelItemCount(weapon, storeItem.inventoryIndex);
            // When the item count is zero or less, the parent objects of both the count and the XP
            // labels are hidden. The XP lookup is then skipped.
            if (itemXpLevel <= 0)
            {
                SupportDroneWeaponCount.transform.parent.gameObject.SetActive(false);
                SupportDroneWeaponXp.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                SupportDroneWeaponCount.transform.parent.gameObject.SetActive(true);
                SupportDroneWeaponXp.transform.parent.gameObject.SetActive(true);

                long itemXpCurrentLevel = Env.play.rules.GetUpgradableLevelItemXP(weapon, storeItem.inventoryIndex);
                SupportDroneWeaponCount.nonLocalizedText = UIUtil.ToShortString(itemXpLevel);
                SupportDroneWeaponXp.nonLocalizedText = UIUtil.ToShortString(itemXpCurrentLevel);
            }
        }

        private void UpdateCraftParts()
        {
            _craftProgressPlate.Init(storeItem);
        }

        /// <summary>
        /// Sets the power and max power labels, the upgrade tint, the type icon plate, which is
        /// shown only for player weapons, and the stars. It does nothing when storeItem is null.
        /// </summary>
        private void UpdatePower()
        {
            if(storeItem != null)
            {
                long power = 0;
                // Drone weapons are asked for power by inventory index, because each owned copy
                // can differ. Other items use the item-only overload.
                if (storeItem.item is SupportDroneWeaponRef)
                    power =  Env.play.GetShownPower(storeItem.item as SupportDroneWeaponRef, storeItem.inventoryIndex);
                else
                    power =  Env.play.GetShownPower(storeItem.item);
                

                PowerLabel.color = Env.play.IsWeaponUpgraded((string)storeItem.item.id, storeItem.inventoryIndex) ? UpgradedPowerColor : PowerColor;
                PowerLabelLocalization.nonLocalizedText = UIUtil.ToShortString(power);

                long maxPower = Env.play.GetMaxPower(storeItem.item);
                MaxPowerLabelLocalization.nonLocalizedText = UIUtil.ToShortString(maxPower);

                bool isPlayerWeapon = false;

                if (storeItem.item is PlayerWeaponRef)
                {
                    PlayerWeaponRef playerWeapon = storeItem.item as PlayerWeaponRef;

                    WeaponPlateForTypeIcons.Init(playerWeapon.Get_type());
                    WeaponPlateForTypeIcons.gameObject.SetActive(true);

                    isPlayerWeapon = true;
                }
                else
                {
                    WeaponPlateForTypeIcons.gameObject.SetActive(false);
                    isPlayerWeapon = false;
                }

                Stars.SetCount(storeItem.item);
                // The stars sit at x -2.5 when there is no type icon plate and move to 107.5 when
                // the plate is shown beside them.
                Stars.transform.SetLocalX(isPlayerWeapon == false? -2.5f : 107.5f);
            }
        }

        private void UpdateTier()
        {
            // A null store item counts as tier 0. The plate is shown only for a tier above zero,
            // but the label text is still formatted either way.
            float tier = storeItem != null ? Env.play.GetTier((string)storeItem.item.id) : 0.0f;
            TierPlate.SetActive(tier > 0.0f);
            TierLabel.nonLocalizedText = Strings.GetStringFormat("LID_TIER", tier);
        }

        /// <summary>
        /// Shows the special info strip only for a player weapon that has a special text id and
        /// cannot be crafted. Background and text colours come from the item, falling back to fully
        /// transparent and yellow. Every other case hides the strip.
        /// </summary>
        private void UpdateSpecialBlock()
        {
            if(storeItem != null && storeItem.item is PlayerWeaponRef)
            {
                PlayerWeaponRef playerWeapon = storeItem.item as PlayerWeaponRef;

                SpecialInfoBlock.SetActive( string.IsNullOrEmpty(playerWeapon.Get_lid_special())==false && Env.store.CanBeCrafted(storeItem)==false);

                if (SpecialInfoBlock.activeSelf)
                {
                    SpecialInfoLabel.nonLocalizedText = Strings.GetString( playerWeapon.Get_lid_special());

                    SpecialInfoBack.color = string.IsNullOrEmpty((string)playerWeapon.Get_special_back_color()) == false ?
                        NGUIText.ParseColor((string)playerWeapon.Get_special_back_color()) : new Color(0f, 0f, 0f, 0f);

                    SpecialInfoIconOffset.DestroyChildren();
                    Color textColor = string.IsNullOrEmpty((string)playerWeapon.Get_special_text_color()) == false ?
                        NGUIText.ParseColor((string)playerWeapon.Get_special_text_color()) : Color.yellow;

                    bool iconAvailable = string.IsNullOrEmpty(playerWeapon.Get_icon_special()) == false;

                    // The label starts at x -355 with no icon and shifts to -254 when an icon
                    // takes the left side.
                    SpecialInfoLabel.transform.SetLocalX(iconAvailable == false ? -355 : -254);

                    SpecialInfoLabel.gameObject.GetComponent<UILabel>().color = textColor;

                    if (iconAvailable)
                    {
                        Transform icon = Utils.LoadAndInstantiate(playerWeapon.Get_icon_special()).transform;
                        icon.parent = SpecialInfoIconOffset;
                        icon.Reset();

                        // All widgets under the icon offset, the new icon included, are tinted
                        // with the text colour, so icon and text match.
                        System.Array.ForEach<UIWidget>(SpecialInfoIconOffset.gameObject.GetComponentsInChildren<UIWidget>(), (w) => { w.color = textColor; });
                    }
                }


                return;
            }

            SpecialInfoBlock.SetActive(false);
        }

        /// <summary>
        /// Decides which controls the card shows from four facts: whether this inventory slot holds
        /// the item, whether it is equipped, whether it has a craft recipe, and whether the
        /// ingredients are already there.
        /// </summary>
        private void UpdateButtons()
        {
            string itemId = (string)storeItem.item.id;
            InventoryData inv = Env.play.rules.gameState.Inventory;
            bool itemLoaded = inv.HasItem(itemId, storeItem.inventoryIndex);
            bool equipped = itemLoaded && inv.IsItemEquipped(itemId, storeItem.inventoryIndex);
            bool canBeCrafted = Env.store.CanBeCrafted(storeItem);
            bool canCraftNow = canBeCrafted && Env.store.IsEnoughIngredients(storeItem.craftRecipe);

            _redirect = null;
            bool redirectEnabled = false;
            // A redirect is offered only when the item is not owned and cannot be crafted right
            // now, and either it is craftable or the store entry enables redirects. For example,
            // an unowned craftable item with missing parts asks GetRedirectInfo; if that returns
            // false, no redirect is shown and the info label below says the parts are unavailable.
            if (!(itemLoaded) && !(canCraftNow))
            {
                if ((canBeCrafted) || (storeItem.Get_redirect_enabled()))
                {
                    string redirectButtonLabel;
                    redirectEnabled = GetRedirectInfo(storeItem, out redirectButtonLabel, out _redirect, null);
                    RedirectButtonLabel.nonLocalizedText = redirectButtonLabel;
                }
            }
            RedirectButton.SetActive(redirectEnabled);
            
            if (!(redirectEnabled) && (canBeCrafted))
            {
                InfoLabel.nonLocalizedText = !(canCraftNow) ?
                    Strings.GetString("LID_CRAFT_PART_UNAVAILABLE") :
                    Strings.GetString("LID_CRAFT_PART_ALL_PARTS_GATHERED_CRAFT_NOW");
            }
            else
            {
                InfoLabel.nonLocalizedText = string.Empty;
            }

            // Buy buttons appear only for an unowned item that the store can add, with no redirect
            // and no recipe. Owned, redirected and craftable items always have their buy buttons
            // hidden.
            if (itemLoaded)
            {
                HideBuyButtons();
            }
            else if (Env.store.CanBeAdded(itemId) && !(redirectEnabled) && !(canBeCrafted))
            {
                GenerateBuyButtons();
            }
            else
            {
                HideBuyButtons();
            }
            
            bool showEquip = itemLoaded && !equipped;
            EquipButton.SetActive(showEquip);
            // The equip button is re-enabled on every pass, because HideAllControls may have
            // disabled it during an earlier refresh.
            SetButtonEnabled(EquipButton, true);

            EquippedPlate.SetActive(equipped);
            
            bool showUpgrade = itemLoaded && !TutorialProps.HideWeaponUpgrade;
            SetUpgradeButtonVisible(showUpgrade);

            CraftButton.SetActive(canBeCrafted);
            SetButtonEnabled(CraftButton, canCraftNow);

            // This runs after the buy-button step, so it overrides the OrLabel state left by
            // HideBuyButtons. "Or" shows only when Equip and Craft are both active.
            OrLabel.gameObject.SetActive(EquipButton.activeSelf && CraftButton.activeSelf);
            
            // Without bundle content, this final step overrides the state set above. The craft and
            // equip buttons stay visible but disabled.
            if (!(IsBundleContentAvailable()))
            {
                HideAllControls();
            }
        }

        /// <summary>
        /// Hiding the buy buttons also hides the "or" label that sits between them.
        /// </summary>
        protected override void HideBuyButtons()
        {
            base.HideBuyButtons();
            OrLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the equipped and locked plates, the upgrade button and the buy buttons. Craft and
        /// Equip are only disabled, not hidden.
        /// </summary>
        private void HideAllControls()
        {
            EquippedPlate.SetActive(false);
            LockedPlate.SetActive(false);
            SetUpgradeButtonVisible(false);
            SetButtonEnabled(CraftButton, false);
            SetButtonEnabled(EquipButton, false);
            HideBuyButtons();
        }
        
        private void SetUpgradeButtonVisible(bool visible)
        {
            UpgradeButton.SetActive(visible);
        }

        private PlayerWeaponDescriptor GetDescriptor()
        {
            return Env.player.GetWeapon(storeItem.item.id);
        }

        /// <summary>
        /// Returns true after showing a blocking dialog. Player weapons never block. For drone
        /// weapons the slot check runs first and the level check second, so at most one dialog
        /// appears. Both dialogs offer a jump to the drone screen or a no-op continue.
        /// </summary>
        private bool TryShowCantEquipDialog()
        {
            if(storeItem.item is SupportDroneWeaponRef)
            {
                SupportDroneWeaponRef weapon = storeItem.item as SupportDroneWeaponRef;
                if (Env.play.rules.IsDroneWeaponSlotAvailable(weapon.weapon_type) == false)
                {
                    GirlStandardDialog.Create(Strings.GetString("LID_DRONE_WEAPON_SLOT_UNAVAILABLE_TITLE"),
                                              Strings.GetString("LID_DRONE_WEAPON_SLOT_UNAVAILABLE_TEXT"),
                                              Strings.GetString("LID_UPGRADE"), () => ScreensManager.Instance.SwitchTo<SupportDroneScreen>(s => s.Init()),
                                              Strings.GetString("LID_CONTINUE"), () => { });
                    return true;
                }

                if (Env.play.rules.CanSupportDroneWeaponBeEquipped(storeItem.inventoryIndex) == false)
                {
                    GirlStandardDialog.Create(Strings.GetString("LID_DRONE_WEAPON_TOO_HIGH_LEVEL_TITLE"),
                                              Strings.GetString("LID_DRONE_WEAPON_TOO_HIGH_LEVEL_TEXT"),
                                              Strings.GetString("LID_UPGRADE"), () => ScreensManager.Instance.SwitchTo<SupportDroneScreen>(s => s.Init()),
                                              Strings.GetString("LID_CONTINUE"), () => { });
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// When a dialog was shown, equipping is skipped entirely. Otherwise the item is equipped
        /// if allowed, and the card and the store are refreshed.
        /// </summary>
        protected override void OnEquipPressed()
        {
            if (TryShowCantEquipDialog())
                return;
            
            EquipIfPossible();
            Refresh();
            OnRefreshInvoked();
        }
        
        private void EquipIfPossible()
        {
            EquipIfPossible((string) storeItem.item.id, storeItem.inventoryIndex);
        }
        
        /// <summary>
        /// Does nothing when the store says the item cannot be equipped or bundle content is
        /// missing. Callers refresh afterwards either way.
        /// </summary>
        private void EquipIfPossible(string item_id, int inventory_index)
        {
            bool canEquip = Env.store.CanItemBeEquipped(item_id, inventory_index);
            if (canEquip && IsBundleContentAvailable())
            {
                Env.play.EquipItem(item_id, inventory_index);
            }
        }
        
        /// <summary>
        /// Player weapons open the upgrades screen with the player's descriptor. Drone weapons open
        /// their own screen for the specific inventory copy, whose index is copied into a local
        /// before the lambda.
        /// </summary>
        public void OnUpgrade()
        {
            if (storeItem.item is PlayerWeaponRef)
            {
                var descriptor = GetDescriptor();
                Utils.FindObjectOfType<ScreensManager>().SwitchTo<UpgradesScreen>(s => s.Init(descriptor));
            }
            else if (storeItem.item is SupportDroneWeaponRef)
            {
                SupportDroneWeaponRef supportDroneWeapon = storeItem.item as SupportDroneWeaponRef;
                int inventoryIndex = storeItem.inventoryIndex;
                ScreensManager.Instance.SwitchTo<SupportDroneWeaponScreen>((SupportDroneWeaponScreen s) => s.Init(supportDroneWeapon, inventoryIndex));
            }
        }
        
        protected override void OnCraftPressed()
        {
            // Nothing happens without a recipe or without enough ingredients.
            if(storeItem.craftRecipe != null && Env.store.IsEnoughIngredients(storeItem.craftRecipe))
            {
                StoreItemRef sItem = storeItem;
                string categoryId = sItem.Get_category_id();

                // Player weapons return to the store category for their weapon type. Other items
                // use the store item's own category id.
                if(sItem.item is PlayerWeaponRef)
                    categoryId = (string)Env.play.GetStoreCategoryForWeaponType((sItem.item as PlayerWeaponRef).Get_type()).id;

                PlayFlameEffect(() =>
                {
                	Env.play.CraftItem(storeItem);
                	// After crafting, the store screen is rebuilt on that category and the crafted
                	// item's id is selected once the screen updates.
                	ScreensManager.Instance.SwitchTo<StoreScreen>(s => StoreScreen.SetupAsDefault(categoryId), s => s.SelectAfterUpdate(sItem.item.id)); 
                });
                
            }
        }

        /// <summary>
        /// Runs whatever redirect action the last UpdateButtons pass stored, which may be none.
        /// </summary>
        public void OnRedirect()
        {
            LangUtils.InvokeEvent(_redirect);
        }

        public void OnLeaderboardsUpdated()
        {
            Refresh();
        }

        /// <summary>
        /// The card refreshes only when the expired watchdog item is the one this store item is
        /// locked by. Other expiries are ignored.
        /// </summary>
        public void OnLocalWatchdogItemExpired(string itemId)
        {
            if (storeItem != null && string.Equals(storeItem.Get_locked_by_chapter(), itemId))
            {
                Refresh();
            }
        }
	}
}
