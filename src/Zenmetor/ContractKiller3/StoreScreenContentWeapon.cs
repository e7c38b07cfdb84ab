/*
 * Shows one player weapon in the store: its 3D model, power and evolve power, tier, four stat
 * plates, a special note, craft progress and the buy, equip, upgrade, craft and redirect buttons.
 * OnActivate rebuilds all of this for the current store item cwl. It picks the regular or elite
 * stat view depending on whether the weapon has evolve power. OnRefresh only redoes craft parts,
 * buttons and layers. Buying and crafting run inside a PlayFlameEffect callback, then change game
 * state and either refresh this view or switch screens. While active it listens for leaderboard
 * and watchdog-expiry messages, and OnDeactivate drops those subscriptions and clears the rotator
 * model.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using UnityEngine;
using System.Collections;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Implements the subscriber interfaces so OnActivate can register this content for
	/// leaderboard-update and watchdog-expiry messages, handled by OnLeaderboardsUpdated and
	/// OnLocalWatchdogItemExpired.
	/// </summary>
	public class StoreScreenContentWeapon : StoreScreenContent
		, Message.ISubscriber
		, MessageLeaderboardsUpdated.ISubscriber
		, MessageLocalWatchdogItemExpired.ISubscriber
	{
		/// <summary>
		/// Stat text colours: cyan is passed to every regular-mode plate, orange to every
		/// elite-mode plate.
		/// </summary>
		public Color TextCianColor;
		public Color TextOrangeColor;

		/// <summary>
		/// Two-item tab where item 0 is the regular view and item 1 the elite view; it is hidden
		/// entirely when the weapon has no evolve power.
		/// </summary>
		public TabControl TabControl;

		public LabelLocalization ItemName;

		/// <summary>
		/// Width is set to 660 without evolve power and 1150 with it, so the background also covers
		/// the evolve power block.
		/// </summary>
		public UIWidget PowerBlockBg;
		public LabelLocalization PowerLabelLocalization;
		public LabelLocalization MaxPowerLabelLocalization;
		public UILabel PowerLabel;
		public GameObject EvolvePowerBlock;
		public LabelLocalization EvolvePowerLabelLocalization;
		public LabelLocalization MaxEvolvePowerLabelLocalization;
		/// <summary>
		/// PowerColor marks a weapon in this inventory slot that isn't upgraded, UpgradedPowerColor
		/// one that is; TechPowerColor tints the evolve power value.
		/// </summary>
		public Color PowerColor;
		public Color UpgradedPowerColor;
		public Color TechPowerColor;

		public GameObject TierPlate;
		public LabelLocalization TierLabel;

		public GameObject ParametersBlock;
		/// <summary>
		/// Filled by the two Fill methods, which write indices 0 to 3 for assault, sniper, heavy
		/// and energy weapons, so the array needs at least four plates.
		/// </summary>
		public WeaponParameterPlate[] Parameters;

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

		/// <summary>
		/// Parent of the craft progress plate; Awake and FixLayers keep this subtree on the Enemy
		/// layer.
		/// </summary>
		public Transform CraftProgressOffset;
		public GameObject ProgressCamera;

		public BaseWeaponPlate WeaponPlateForTypeIcons;
		public ItemStarsPlate Stars;

		public Transform IconContainer;

		/// <summary>
		/// Action behind the redirect button; UpdateButtons resets it to null and GetRedirectInfo
		/// may fill it, and OnRedirect invokes whatever is stored.
		/// </summary>
		private Action _redirect;
		
		private CraftProgressPlate _craftProgressPlate;

		public enum WeaponMode
		{
			Regular = 0,
			Elite = 1
		}

		/// <summary>
		/// Stat view currently shown; it survives between activations unless the weapon has no
		/// evolve power, which forces Regular.
		/// </summary>
		private WeaponMode _weaponMode;

		/// <summary>
		/// Source for the stat plates, set in OnActivate: built from reference data for unowned
		/// weapons or taken from the player for owned ones.
		/// </summary>
		private PlayerWeaponDescriptor _playerWeaponDescriptor;

		/// <summary>
		/// Layer indices resolved by name in Awake and used by FixLayers.
		/// </summary>
		private int _enemyLayer;
		private int _defaultLayer;

		/// <summary>
		/// Accepts only weapon items that aren't flagged as coming soon.
		/// </summary>
		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			return storeItem.item is PlayerWeaponRef && !storeItem.Get_coming_soon();
		}

		/// <summary>
		/// Lighter than OnActivate: the model, power, tier and stat plates are left as they are.
		/// </summary>
		protected override void OnRefresh()
		{
			base.OnRefresh();
			UpdateCraftParts();
			UpdateButtons();

			FixLayers();
		}

		//Called from layout
		public void HideAllBuyButtons()
		{
			HideBuyButtons();
		}

		protected override void OnActivate()
		{
			base.OnActivate();

		    FixLayers();

		    // Both subscriptions are removed in OnDeactivate through UnsubscribeFromAll.
		    GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);
			GameMessenger.Get<MessageLocalWatchdogItemExpired>().Subscribe(this);

			_playerWeaponDescriptor = null;

			PlayerWeaponRef weapon = (PlayerWeaponRef) cwl.item;
			_playerWeaponDescriptor = InitAsPlayerWeapon(weapon);

			// Evolve power decides the layout: for example a value of 0 forces Regular mode, hides
			// the tab and evolve block and gives a 660-wide background.
			bool hasEvolvePower = Env.play.GetEvolvePower(weapon) > 0L;
			_weaponMode = !hasEvolvePower ? WeaponMode.Regular : _weaponMode;
			// Syncs the visible tab with the mode chosen above.
			TabControl.SelectItem(_weaponMode == 0 ? TabControl.Items[0] : TabControl.Items[1], false);
			switch ( _weaponMode)
			{
				case WeaponMode.Regular:
					FillWeaponParametrsRegular();
					break;
				case WeaponMode.Elite:
					FillWeaponParametrsElite();
					break;
				default:
					// Reached only if _weaponMode holds a value outside the two enum members.
					throw new ArgumentOutOfRangeException();
			}

			TabControl.gameObject.SetActive(hasEvolvePower);
			EvolvePowerBlock.SetActive(hasEvolvePower);
			PowerBlockBg.width = !hasEvolvePower ? 660 : 1150;
			ItemName.nonLocalizedText = Env.play.GetLocalizedName(cwl);

			// These run after the descriptor and mode are set, and read cwl and the inventory for
			// the remaining labels and buttons.
			UpdateCraftParts();
			UpdatePower();
			UpdateEvolvePower(hasEvolvePower);
			UpdateTier();
			UpdateButtons();
			UpdateSpecialBlock();
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			// Removes every subscription this object holds, including the two made in OnActivate.
			GameMessenger.UnsubscribeFromAll(this);

			ModelRotator.Clear();
		}


		protected override void OnBuy(string currency, long price)
		{
			// Buy is passed as the callback, which receives the store item, currency, price and a
			// conversion flag.
			Env.play.TryToBuy(cwl, currency, price, true, Buy);
		}

		protected void Buy(StoreItemRef storeItem, string currency, long price, bool withConversion)
		{
			// The purchase, equip, refresh, message and rebuild all happen inside the callback
			// handed to PlayFlameEffect.
			PlayFlameEffect(() =>
			{
				Env.play.BuyWeapon(storeItem, currency, price, withConversion);

                // Equips the new weapon only when the store allows it and bundle content is
                // present.
                EquipIfPossible();

				Refresh();
				OnRefreshInvoked();

				// Announces the purchase with the item id and currency before the view is rebuilt.
				GameMessenger.Get<MessageItemBought>().Send(storeItem.id, currency);
				// Called last, after the purchase and refresh, so the view is rebuilt against the
				// updated inventory.
				Activate();
			});
		}

		protected override void Awake()
		{
			base.Awake();
			// Layers are looked up before the craft progress plate is created under
			// CraftProgressOffset on the Enemy layer.
			SpecialInfoBlock.GetComponent<Zenmetor.UIAnimation.UIAnimation>().SetSkipFrame(3);
			_enemyLayer = LayerMask.NameToLayer("Enemy");
			_defaultLayer = LayerMask.NameToLayer("Default");
			NGUITools.SetLayer(CraftProgressOffset.gameObject, _enemyLayer);
			_craftProgressPlate = CraftProgressPlate.Create(CraftProgressOffset);
		}

		/// <summary>
		/// Layers are reapplied each time the object is enabled, as well as on activation and
		/// refresh.
		/// </summary>
		protected void OnEnable()
		{
            FixLayers();
		}

	    /// <summary>
	    /// Puts the craft progress subtree on Enemy and the rotator's show animation subtree on
	    /// Default; NGUITools.SetLayer walks the children, and each call happens only when the
	    /// root's layer differs.
	    /// </summary>
	    private void FixLayers()
		{
			if(CraftProgressOffset.gameObject.layer != _enemyLayer)
			{
				NGUITools.SetLayer(CraftProgressOffset.gameObject, _enemyLayer);
			}
			if(ModelRotator.ShowAnimation.gameObject.layer != _defaultLayer)
			{
				NGUITools.SetLayer(ModelRotator.ShowAnimation.gameObject, _defaultLayer);
			}
		}


		/// <summary>
		/// Reskins a spawned weapon model with an evolve effect, then spawns optional background
		/// prefabs. Opaque renderers are split into scope parts, whose name contains "scope" in any
		/// case, and the rest. Each group has its own shader and float parameter set, and both get
		/// _EffectColor.
		/// </summary>
		private void InitEffect( GameObject go,  PlayerWeaponEffectRef effect)
		{
			// Leaves the model untouched when either the object or the effect is missing.
			if (go == null || effect==null)
			{
				return;
			}

			Color effectColor = NGUIText.ParseColor(effect.effectColor, 0);
			var rendererArray = go.GetComponentsInChildren<Renderer>(true);
			List<Renderer> modelRenderers = new List<Renderer>();
			List<Renderer> scopeRenderers = new List<Renderer>();
			for (int i = 0; i < rendererArray.Length; i++)
			{
				// Renderers whose first material has a Queue tag containing Transparent are left
				// out of both groups; only materials[0] is checked.
				if (!rendererArray[i].materials[0].GetTag("Queue", false).Contains("Transparent"))
				{
					if (rendererArray[i].name.ToLower().Contains("scope"))
						scopeRenderers.Add(rendererArray[i]);
					else
						modelRenderers.Add(rendererArray[i]);
				}
			}

			Material newMaterial;

			if (!String.IsNullOrEmpty(effect.scopeModelShader))
			{
				for (int i = 0; i < scopeRenderers.Count; i++)
				{
					// Each renderer gets a new material copied from its shared one, so the effect
					// shader is applied to a per-renderer copy rather than the shared asset.
					newMaterial = new Material( scopeRenderers[i].sharedMaterial);
					newMaterial.shader = Shader.Find(effect.scopeModelShader);
					Material material = newMaterial;
					material.SetColor("_EffectColor", effectColor);

					foreach (KeyValuePair<string, float> pair in effect.smShaderFloatParametersAndValues)
					{
						material.SetFloat(pair.Key, pair.Value);
					}

					scopeRenderers[i].material = material;
				}
			}
			if (!String.IsNullOrEmpty(effect.modelShader))
			{
				for ( int i = 0; i < modelRenderers.Count; i++)
				{
					newMaterial = new Material(modelRenderers[i].sharedMaterial);
					newMaterial.shader = Shader.Find(effect.modelShader);
					Material material = newMaterial;
					material.SetColor("_EffectColor", effectColor);

					foreach (KeyValuePair<string, float> pair in effect.mShaderFloatParametersAndValues)
					{
						material.SetFloat(pair.Key, pair.Value);
					}

					modelRenderers[i].material = material;
				}

				// Light setups are reinitialised only when the main model shader was replaced.
				foreach (var realLightSetup in go.GetComponentsInChildren<RealLightSetup>(true))
				{
					realLightSetup.Reinit();
				}
			}

			//backGround
		
			if (!String.IsNullOrEmpty(effect.smRotationBGObjects))
			{
				// The rotating background is placed under the model itself, while the static one
				// goes under ModelRotator.StaticPivot.
				GameObject roteteGo = Utils.LoadAndInstantiate(effect.smRotationBGObjects);
				Utils.PlaceUnder(roteteGo, go.transform);
				roteteGo.transform.Reset();
			}

			if (!String.IsNullOrEmpty(effect.smStaticBGPrefab))
			{
				GameObject staticGo = Utils.LoadAndInstantiate(effect.smStaticBGPrefab);
				Utils.PlaceUnder(staticGo, ModelRotator.StaticPivot);
				staticGo.transform.Reset();
			}			
		}


		/// <summary>
		/// Loads the store prefab into ModelRotator when bundle content exists, attaching
		/// InitEffect as a callback for evolved weapons, otherwise clears the rotator; it then
		/// returns the descriptor for the stat plates.
		/// </summary>
		private PlayerWeaponDescriptor InitAsPlayerWeapon(PlayerWeaponRef weapon)
		{
			IconContainer.DestroyChildren();

			if (IsBundleContentAvailable())
			{
				Action<GameObject> evolution = null;
				if (Env.play.rules.IsWeaponEvolved(weapon.id))
				{
					// The callback takes a model object and applies the current evolved weapon
					// effect to it.
					evolution = (obj) => InitEffect(obj, Env.play.GetEvolvedWeaponEffect());
				}
				ModelRotator.Init(weapon.prefab_store, evolution);
			}
			else
			{
				ModelRotator.Clear();
			}
			ModelRotator.gameObject.SetActive(true);

			bool hasWeapon = Env.play.rules.gameState.Inventory.HasWeapon(weapon.id);

			IReference reference = Env.play.reference;
			List<WeaponUpgradeRef> upgradesByWeapon = InventoryUtils.GetUpgradesRef<WeaponUpgradeRef>(reference, Env.play.rules.gameState.Inventory.GetUpgrades(weapon.id));


			// Unowned weapons get a descriptor from reference data plus the upgrades the inventory
			// lists for this id; owned ones use the player's descriptor from GetDescriptor.
			var playerWeaponDescriptor = !hasWeapon ? new PlayerWeaponDescriptor(weapon, upgradesByWeapon) : GetDescriptor();
			ParametersBlock.SetActive(true);
			return playerWeaponDescriptor;
		}

	    /// <summary>
	    /// Maps weapon type to four cyan stat plates; infinity, drone, instrument, melee, grenade
	    /// and unknown types leave the plates as they were. Only plate 0 gets true as the third
	    /// argument. Heavy shows overheat time where assault and sniper show reload time, and
	    /// energy shows charge-based stats.
	    /// </summary>
	    private void FillWeaponParametrsRegular()
        {
            PlayerWeaponRef weapon = (PlayerWeaponRef)cwl.item;
            PlayerWeaponDescriptor descriptor = _playerWeaponDescriptor;
            switch(weapon.Get_type())
            {
                case WeaponType.Infinity:
                    break;
                case WeaponType.CustomSupportDrone:
                    break;
                case WeaponType.Instrument:
                    break;
                case WeaponType.Melee:
                    break;
                case WeaponType.Grenade:
                    break;
                case WeaponType.Assault:
                case WeaponType.Sniper:
                    Parameters[0].InitColored(descriptor, UpgradeType.weapon_parameter_damage, true, TextCianColor);//damage
                    Parameters[1].InitColored(descriptor, UpgradeType.weapon_parameter_fire_rate, false, TextCianColor);//fire rate
                    Parameters[2].InitColored(descriptor, UpgradeType.weapon_parameter_clip_size, false, TextCianColor);//clip size
                    Parameters[3].InitColored(descriptor, UpgradeType.weapon_parameter_reload_time, false, TextCianColor);//reload speed
                    break;
                case WeaponType.Heavy:
                    Parameters[0].InitColored(descriptor, UpgradeType.weapon_parameter_damage, true, TextCianColor);//damage
                    Parameters[1].InitColored(descriptor, UpgradeType.weapon_parameter_fire_rate, false, TextCianColor);//fire rate
                    Parameters[2].InitColored(descriptor, UpgradeType.weapon_parameter_clip_size, false, TextCianColor);//clip size
                    Parameters[3].InitColored(descriptor, UpgradeType.weapon_parameter_overheat_time, false, TextCianColor);//overheat
                    break;
                case WeaponType.Energy:
                    Parameters[0].InitColored(descriptor, UpgradeType.weapon_parameter_damage_per_charge, true, TextCianColor);//damage per charge
                    Parameters[1].InitColored(descriptor, UpgradeType.weapon_parameter_charges_per_second, false, TextCianColor);//speed of charging
                    Parameters[2].InitColored(descriptor, UpgradeType.weapon_parameter_clip_size, false, TextCianColor);//clip size
                    Parameters[3].InitColored(descriptor, UpgradeType.weapon_parameter_max_charges, false, TextCianColor);//max charges
                    break;
                case WeaponType.Unknown:
                    break;
            }
        }

        /// <summary>
        /// Shows the same four robot shield stats in orange for assault, sniper, heavy and energy
        /// weapons; other types leave the plates unchanged.
        /// </summary>
        private void FillWeaponParametrsElite()
        {
            PlayerWeaponRef weapon = (PlayerWeaponRef)cwl.item;
            PlayerWeaponDescriptor descriptor = _playerWeaponDescriptor;
            switch (weapon.Get_type())
            {
                case WeaponType.Infinity:
                    break;
                case WeaponType.CustomSupportDrone:
                    break;
                case WeaponType.Instrument:
                    break;
                case WeaponType.Melee:
                    break;
                case WeaponType.Grenade:
                    break;
                case WeaponType.Assault:
                case WeaponType.Sniper:
                    Parameters[0].InitColored(descriptor, UpgradeType.weapon_parameter_robot_shield_damage, true, TextOrangeColor);
                    Parameters[1].InitColored(descriptor, UpgradeType.weapon_parameter_robot_shield_critical_chance, false, TextOrangeColor);
                    Parameters[2].InitColored(descriptor, UpgradeType.weapon_parameter_robot_shield_critical_damage, false, TextOrangeColor);
                    Parameters[3].InitColored(descriptor, UpgradeType.weapon_parameter_robot_shield_distortion, false, TextOrangeColor);
                    break;
                case WeaponType.Heavy:
                    Parameters[0].InitColored(descriptor, UpgradeType.weapon_parameter_robot_shield_damage, true, TextOrangeColor);
                    Parameters[1].InitColored(descriptor, UpgradeType.weapon_parameter_robot_shield_critical_chance, false, TextOrangeColor);
                    Parameters[2].InitColored(descriptor, UpgradeType.weapon_parameter_robot_shield_critical_damage, false, TextOrangeColor);
                    Parameters[3].InitColored(descriptor, UpgradeType.weapon_parameter_robot_shield_distortion, false, TextOrangeColor);
                    break;
                case WeaponType.Energy:
                    Parameters[0].InitColored(descriptor, UpgradeType.weapon_parameter_robot_shield_damage, true, TextOrangeColor);
                    Parameters[1].InitColored(descriptor, UpgradeType.weapon_parameter_robot_shield_critical_chance, false, TextOrangeColor);
                    Parameters[2].InitColored(descriptor, UpgradeType.weapon_parameter_robot_shield_critical_damage, false, TextOrangeColor);
                    Parameters[3].InitColored(descriptor, UpgradeType.weapon_parameter_robot_shield_distortion, false, TextOrangeColor);
                    break;
                case WeaponType.Unknown:
                    break;
            }
        }

        /// <summary>
        /// Without bundle content the plate is initialised with null instead of the store item.
        /// </summary>
        private void UpdateCraftParts()
		{
			if (IsBundleContentAvailable())
			{
				_craftProgressPlate.Init(cwl);
			}
			else
			{
				_craftProgressPlate.Init(null);
			}
		}

		/// <summary>
		/// Power values are shortened by UIUtil.ToShortString, and the colour depends on whether
		/// the weapon in this inventory slot is upgraded.
		/// </summary>
		private void UpdatePower()
		{
			if (cwl != null)
			{
				long shownPower = Env.play.GetShownPower(cwl.item);
				PowerLabel.color = !Env.play.IsWeaponUpgraded(cwl.item.id, cwl.inventoryIndex) ? PowerColor : UpgradedPowerColor;
				PowerLabelLocalization.nonLocalizedText = UIUtil.ToShortString(shownPower);

				long maxPowerForItem = Env.play.GetMaxPower(cwl.item);
				MaxPowerLabelLocalization.nonLocalizedText = UIUtil.ToShortString(maxPowerForItem);

				WeaponPlateForTypeIcons.Init(((PlayerWeaponRef)cwl.item).Get_type());
				WeaponPlateForTypeIcons.gameObject.SetActive(true);

				Stars.SetCount(cwl.item);
			}
		}

		private void UpdateEvolvePower(bool hasEvolvePower)
		{
			// Does nothing when there is no item or no evolve power, leaving the hidden evolve
			// block as it was.
			if (cwl == null || !hasEvolvePower) return;

			long shownEvolvePower = Env.play.GetShownEvolvePower(cwl.item);
			long maxEvolvePowerForItem = Env.play.GetMaxEvolvePower(cwl.item);

			EvolvePowerLabelLocalization.label.color = TechPowerColor;
			EvolvePowerLabelLocalization.nonLocalizedText = UIUtil.ToShortString(shownEvolvePower);
			MaxEvolvePowerLabelLocalization.nonLocalizedText = UIUtil.ToShortString(maxEvolvePowerForItem);
		}

		private void UpdateTier()
		{
            // A tier of 0, or no item, hides the plate, but the label is still formatted through
            // LID_TIER.
            float tier =  (cwl==null? 0 : Env.play.GetTier(cwl.item.id));
            TierPlate.SetActive(tier > 0);
			TierLabel.nonLocalizedText = Strings.GetStringFormat("LID_TIER", tier);
		}

		/// <summary>
		/// The special note shows only when the item has a special text id and can't be crafted.
		/// Missing colours fall back to a transparent background and yellow text. The label sits at
		/// x -240, or -200 when an icon needs room.
		/// </summary>
		private void UpdateSpecialBlock()
		{			
			if (cwl != null)
			{
				PlayerWeaponRef item = (PlayerWeaponRef)cwl.item;
				SpecialInfoBlock.SetActive(!String.IsNullOrEmpty(item.Get_lid_special()) && !Env.store.CanBeCrafted(cwl));
				if (SpecialInfoBlock.activeSelf)
				{
					SpecialInfoLabel.nonLocalizedText = Strings.GetString(item.Get_lid_special());

					SpecialInfoBack.color = !String.IsNullOrEmpty(item.Get_special_back_color())
						? NGUIText.ParseColor(item.Get_special_back_color(), 0)
						: new Color(0, 0, 0, 0);

					// The old icon is removed before a new one is loaded, so icons don't pile up
					// across refreshes.
					SpecialInfoIconOffset.DestroyChildren();

					var textColor = !String.IsNullOrEmpty(item.Get_special_text_color())
						? NGUIText.ParseColor(item.Get_special_text_color(), 0)
						: Color.yellow;
					var hasSpecialIcon = !String.IsNullOrEmpty(item.Get_icon_special());

					SpecialInfoLabel.transform.SetLocalX(!hasSpecialIcon ? -240 : -200);
					SpecialInfoLabel.gameObject.GetComponent<UILabel>().color = textColor;

					if (hasSpecialIcon)
					{
						var icon = Utils.LoadAndInstantiate(item.Get_icon_special()).transform;
						icon.parent = SpecialInfoIconOffset;
						icon.Reset();

						// Tints every widget of the new icon with the text colour.
						Array.ForEach(SpecialInfoIconOffset.gameObject.GetComponentsInChildren<UIWidget>(), w => w.color = textColor);
					}
				}
			}
			else
			{
				SpecialInfoBlock.SetActive(false);
			}
		}

		/// <summary>
		/// Works out the button set from ownership, equip state, craftability and ingredients for
		/// this inventory slot.
		/// </summary>
		private void UpdateButtons()
		{
			var item = cwl.item.id;
			InventoryData inventory = Env.play.rules.gameState.Inventory;
			bool hasWeapon = inventory.HasItem(item, cwl.inventoryIndex);
			bool equipped = hasWeapon && inventory.IsItemEquipped(item, cwl.inventoryIndex);
			bool canBeCrafted = Env.store.CanBeCrafted(cwl);
			// Ingredients are only checked for craftable items.
			bool isEnoughIngredients = canBeCrafted && Env.store.IsEnoughIngredients(cwl.craftRecipe);

			_redirect = null;
			bool hasRedirect = false;
			// A redirect is considered only for unowned items that lack ingredients and are either
			// craftable or have redirect enabled; GetRedirectInfo then decides whether one exists
			// and supplies its text and action.
			if (!hasWeapon && !isEnoughIngredients &&(canBeCrafted || cwl.Get_redirect_enabled()))
			{
				string text;
				hasRedirect = GetRedirectInfo(cwl, out text, out _redirect);
				RedirectButtonLabel.nonLocalizedText = text;
			}
			RedirectButton.SetActive(hasRedirect);

			// The craft hint appears only when a craftable item has no redirect; otherwise the
			// label is emptied.
			if (!hasRedirect && canBeCrafted)
			{
				InfoLabel.nonLocalizedText = isEnoughIngredients?
					Strings.GetString("LID_CRAFT_PART_ALL_PARTS_GATHERED_CRAFT_NOW"):
					Strings.GetString("LID_CRAFT_PART_UNAVAILABLE");
			}
			else
			{
				InfoLabel.nonLocalizedText = string.Empty;
			}

			// Buy buttons appear only for unowned, addable items with no redirect and no craft
			// recipe; every other case hides them.
			if (hasWeapon)
			{
				HideBuyButtons();
			}
			else if (Env.store.CanBeAdded(item, string.Empty) && !hasRedirect && !canBeCrafted)
			{
				GenerateBuyButtons();
			}
			else
			{
				HideBuyButtons();
			}

			bool showEquip = hasWeapon && !equipped;
			EquipButton.SetActive(showEquip);
			// Re-enables the equip button, since HideAllControls may have disabled it on an
			// earlier update.
			SetButtonEnabled(EquipButton, true);
			EquippedPlate.SetActive(equipped);

			bool showUpgrade = hasWeapon && !TutorialProps.HideWeaponUpgrade;
			SetUpgradeButtonVisible(showUpgrade);

			CraftButton.SetActive(canBeCrafted);
			// The craft button is shown for every craftable item but enabled only when ingredients
			// suffice.
			SetButtonEnabled(CraftButton, isEnoughIngredients);

			// The "or" label sits between equip and upgrade, so it shows only when both are
			// active.
			OrLabel.gameObject.SetActive(EquipButton.activeSelf && UpgradeButton.activeSelf);

			// Without bundle content this runs last and overrides the states set above.
			if (!IsBundleContentAvailable())
			{
				HideAllControls();
			}
		}

		/// <summary>
		/// Also hides the "or" label whenever the buy buttons are hidden.
		/// </summary>
		protected override void HideBuyButtons()
		{
			base.HideBuyButtons();
			OrLabel.gameObject.SetActive(false);
		}

		/// <summary>
		/// Equip and craft buttons are disabled rather than hidden, while the plates and upgrade
		/// button are hidden.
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
			UpgradeButton.SetActive( visible);
		}

		/// <summary>
		/// Player's descriptor for this weapon id, used for owned weapons.
		/// </summary>
		private PlayerWeaponDescriptor GetDescriptor()
		{
			return Env.player.GetWeapon(cwl.item.id);
		}

		/// <summary>
		/// Tab handler that rebuilds the stat plates only when the mode actually changes.
		/// </summary>
		public void OnSelectRegularMode()
		{
			if (_weaponMode != WeaponMode.Regular)
			{
              _weaponMode = WeaponMode.Regular;
              FillWeaponParametrsRegular();
			}
		}

		public void OnSelectEliteMode()
		{
			if (_weaponMode != WeaponMode.Elite)
			{
                _weaponMode = WeaponMode.Elite;
                FillWeaponParametrsElite();
			}
		}

		protected override void OnEquipPressed()
		{
			EquipIfPossible();
			Refresh();
			OnRefreshInvoked();
		}

	    private void EquipIfPossible()
	    {
            EquipIfPossible(cwl.item.id, cwl.inventoryIndex);
	    }

        /// <summary>
        /// Equips only with store approval and bundle content; otherwise it returns without any
        /// change or message.
        /// </summary>
        private void EquipIfPossible(string itemId, int inventoryIndex)
        {
            bool canBeEquipped = Env.store.CanItemBeEquipped(itemId, inventoryIndex);
            if (canBeEquipped)
			{
                if (IsBundleContentAvailable())
				{
                    Env.play.EquipItem(itemId, inventoryIndex);
				}
			}
        }

        /// <summary>
        /// Opens UpgradesScreen and initialises it with the player's descriptor for this weapon.
        /// </summary>
        public void OnUpgrade()
		{

			if (cwl.item is PlayerWeaponRef)
			{
				PlayerWeaponDescriptor descriptor = GetDescriptor();
				Utils.FindObjectOfType<ScreensManager>().SwitchTo<UpgradesScreen>(s =>
				{
					s.Init(descriptor);
				});
			}
		}

		protected override void OnCraftPressed()
		{
			// Does nothing without a recipe or without enough ingredients.
			if (cwl.craftRecipe == null || !Env.store.IsEnoughIngredients(cwl.craftRecipe))
			{
				return;
			}

			// The item and its weapon-type store category are captured before the effect, so the
			// store reopens on that category with the crafted item selected.
			var sItem = cwl;
			var categoryId = (string)Env.play.GetStoreCategoryForWeaponType(((PlayerWeaponRef)sItem.item).Get_type()).id;
			PlayFlameEffect(() =>
			{
				Env.play.CraftItem(cwl);

				ScreensManager.Instance.SwitchTo<StoreScreen>(
					s => StoreScreen.SetupAsDefault(categoryId),
					s => s.SelectAfterUpdate(sItem.item.id));
			});
		}

		public void OnRedirect()
		{
			// Runs the action stored by the last UpdateButtons call, which is null when no
			// redirect was set up.
			LangUtils.InvokeEvent(_redirect);
		}

		public void OnLeaderboardsUpdated()
		{
			Refresh();
		}

        /// <summary>
        /// Refreshes only when the expired watchdog item matches the chapter that locks this store
        /// item.
        /// </summary>
        public void OnLocalWatchdogItemExpired(string itemId)
        {
            if (cwl != null && cwl.Get_locked_by_chapter() == itemId)
            {
                Refresh();
                return;
            }
        }
	}
}
