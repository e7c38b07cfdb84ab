/*
 * Wraps one player weapon's reference data together with a list of owned weapon upgrades, so that
 * each stat is reported as its base value plus any merged upgrade. The list of upgrades is held by
 * reference. AddUpgrade and RemoveUpgrades change it, and every upgradable stat is recomputed from
 * it through GetValue, MergeUpgrades, GetUpgradedValue and GetInitialValue on each read. The same
 * object also serves the upgrade store screens. It supplies localized names, upgrade refs grouped
 * by tier, the extra power of each upgrade, store items and watchdog ids, and it buys upgrades
 * through Env.play. A static helper builds temporary descriptors with no upgrades to find the
 * highest fully upgraded value among available weapons of one type.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Implements both provider interfaces, so the store and upgrade UI can handle weapons the same
	/// way as other upgradable items. The upgrade-specific answers come from the weapon ref and the
	/// owned upgrade list.
	/// </summary>
	public class PlayerWeaponDescriptor : IParameterInfoProvider, IUpgradableParameterInfoProvider
	{
		public InternedString Id
		{
			get
			{
				return _ref.id;
			}
		}

		/// <summary>
		/// Returns the same object as WeaponRef, typed as the interface that the upgrade screens
		/// use.
		/// </summary>
		public IUpgradableRef Ref
		{
			get
			{
				return _ref;
			}
		}

		public PlayerWeaponRef WeaponRef
		{
			get
			{
				return _ref;
			}
		}

		private PlayerWeaponRef _ref;

		/// <summary>
		/// Owned upgrades, stored as the caller's list without copying. Adding or clearing here
		/// also changes that caller's list.
		/// </summary>
		private List<WeaponUpgradeRef> _upgrades;

		/// <summary>
		/// Lazily built cast copy of _ref.upgrades, filled on the first call to GetRefs.
		/// </summary>
		private List<UpgradeRef> _allUpgrades;

		/// <summary>
		/// Scratch set shared by every instance. AddUpgrade clears it and refills it on each
		/// whole-tier call.
		/// </summary>
		private static readonly HashSet<UpgradeRef> _doNotAddUpgradeRefs = new HashSet<UpgradeRef>();

		private AccuracyDataProvider _accuracyDataProvider;

		/// <summary>
		/// Star rating from the ref. It is separate from UpgradeTier, which is counted through
		/// upgrades.
		/// </summary>
		public float Tier
		{
			get { return _ref.stars; }
		}
		
		/// <summary>
		/// The evolution tier starts at 1 in GetInitialValue and rises with merged evolution-tier
		/// upgrades. The cast to int truncates any fraction.
		/// </summary>
		public int UpgradeTier
		{
			get { return (int)GetValue(UpgradeType.weapon_parameter_evolution_tier); }
		}

		public bool IsEvolved
		{
			get { return Env.play.rules.IsWeaponEvolved(_ref.id); }
		}

		public BottomBoard.Category BottomBoardCategory
		{
			get { return BottomBoard.Category.None; }
		}

		public PlayerWeaponDescriptor(InternedString id, List<WeaponUpgradeRef> upgrades)
		{
			// Looks the ref up by id. The other constructor takes an already-resolved ref.
			_ref = Env.play.reference.Get<PlayerWeaponRef>(id);
			_upgrades = upgrades;
			// Built once per descriptor from this instance and the ref. The hip and zoom accuracy
			// sets are read through it.
			_accuracyDataProvider = new AccuracyDataProvider(this, _ref);
		}

		public PlayerWeaponDescriptor(PlayerWeaponRef weaponRef, List<WeaponUpgradeRef> upgrades)
		{
			_ref = weaponRef;
			_upgrades = upgrades;
			_accuracyDataProvider = new AccuracyDataProvider(this, _ref);
		}

		public void Release()
		{
		}

		public string GetLocalizedName()
		{
			return Strings.GetString(Ref.lid);
		}

		public string GetCategoryName()
		{
			return Strings.GetString(Env.play.GetWeaponTypeLid(_ref.Get_type()));
		}

		public string GetUpgradeScreenName()
		{
			return Strings.GetString("LID_UPGRADE_WEAPON");
		}

		public string GetPowerName()
		{
			return Strings.GetString("LID_WEAPON_POWER");
		}

		public string GetTierName()
		{
			return string.Empty;
		}

		public bool CanShowLastTierUpgrades()
		{
			// True once the tier is 2 or higher, meaning at least one evolution step above the
			// base tier of 1.
			return UpgradeTier > 1;
		}

		public string GetUpgradeScreenTitle()
		{
			return Strings.GetString("LID_UPGRADES_SCREEN_TITLE");
		}

		public void Buy(UpgradeRef upgrade, StoreItemRef sItem, string currency, long price, bool withConversion, System.Action finishBuyProcedure)
		{
			// The buy call receives finishBuyProcedure, and the bought-upgrade message below is
			// sent right after it.
			Env.play.BuyWeaponUpgrade(_ref, upgrade as WeaponUpgradeRef, sItem, currency, price, withConversion, finishBuyProcedure);
			var timeCurrency = Env.play.rules.GetCurrencyRules().GetTimeConversionCurrency();
			// The message goes out only when the store item has no timer, or when the price was
			// paid in the time-conversion currency. A timed purchase in any other currency sends
			// no message from here.
			if (sItem.Get_timer() <= 0f || currency == timeCurrency)
			{
				GameMessenger.Get<MessageWeaponUpgradeBought>().Send(_ref, upgrade as WeaponUpgradeRef);
			}
		}

		public string GetUpgradeIconPath()
		{
			return icon_upgrades;
		}

		public void ModifyUpgradeIcon(GameObject go)
		{
			if (CanShowLastTierUpgrades())
			{
				// Applies the evolved-weapon effect to the icon object, only for weapons whose
				// upgrade tier allows showing the last-tier upgrades.
				UIUtil.ModifyPlayerWeaponStoreIcon(Env.play.GetEvolvedWeaponEffect(), go, go, null, true, 1.5f);
			}
		}

		public string GetUpgradeParameterShortName(UpgradeType parameter_type)
		{
			// Strips the enum prefix, for example weapon_parameter_damage becomes damage.
			return parameter_type.ToString().Replace("weapon_parameter_", string.Empty);
		}

		public bool IsBottomBoardSection()
		{
			return false;
		}

		public UpgradeRef GetParent(UpgradeRef upgradeRef)
		{
			return InventoryUtils.GetWeaponUpgradeParent(upgradeRef as WeaponUpgradeRef);
		}

		/// <summary>
		/// Reports only the power this upgrade adds over its parent. For example, an upgrade worth
		/// 120 whose parent is worth 100 gives 20. With no parent, the full power is returned.
		/// </summary>
		public long GetAdditionalUpgradePower(UpgradeRef upgrade)
		{
			var power = InventoryUtils.GetWeaponUpgradePower(_ref, upgrade);
			var parent = GetParent(upgrade);
			if (parent != null)
			{
				power = power - InventoryUtils.GetWeaponUpgradePower(_ref, parent);
			}
			return power;
		}

		public StoreItemRef GetStoreItemForUpgrade(UpgradeRef upgradeRef)
		{
			return Env.play.rules.GetStoreItemForWeaponUpgrade(_ref, upgradeRef as WeaponUpgradeRef);
		}

		public WatchdogItem GetWatchdogItem(InternedString upgradeId)
		{
			var upgradeRef = Env.play.reference.Get<WeaponUpgradeRef>(upgradeId);
			return GetWatchdogItem(null, upgradeRef);
		}
		
		public WatchdogItem GetWatchdogItem(StoreItemRef sItem, UpgradeRef upgradeRef)
		{
			return Env.watchdog.GetItem(GetWatchdogItemId(sItem, upgradeRef));
		}

		/// <summary>
		/// The store item argument is not used; the id depends only on the weapon and the upgrade.
		/// This is why the id-based overload can pass null.
		/// </summary>
		public InternedString GetWatchdogItemId(StoreItemRef sItem, UpgradeRef upgradeRef)
		{
			return Env.play.rules.GetWatchdogItemIdForWeaponUpgrade(_ref, upgradeRef);
		}

		public IEnumerable<UpgradeRef> GetRefs()
		{
			// Built once and never refreshed, so later changes to _ref.upgrades are not seen by
			// this instance.
			if(_allUpgrades == null)
				_allUpgrades = _ref.upgrades.Cast<UpgradeRef>().ToList();
			return _allUpgrades;
		}


		public UpgradeRequirementsRef GetUpgradeRequirementsForCurrentTier()
		{
			return GetUpgradeRequirementsForTier(UpgradeTier);
		}

		public UpgradeRequirementsRef GetUpgradeRequirementsForTier(int tier)
		{
			// First throws InvalidOperationException when no upgrade ref has the requested tier.
			return GetRefs().First( u => u.tier == tier).GetUpgradeRequirements();
		}

		public UpgradeRef GetTierUpgradeRef()
		{
			var tier = UpgradeTier;
			// Returns null when no evolution-tier upgrade exists for the current tier.
			return GetRefs().FirstOrDefault(u => u.parameter_id == UpgradeType.weapon_parameter_evolution_tier && u.tier == tier);
		}

		public double GetValue(UpgradeType parameter_type)
		{
			// Every call merges the whole owned list again into a new WeaponUpgradeRef. So all the
			// upgradable properties below recompute on each read.
			return GetUpgradedValue(parameter_type, GetUpgrades(parameter_type));
		}

		public string GetLocalizedName(UpgradeType parameter_type)
		{
			var s = parameter_type.ToString();
			var param = Env.play.reference.Get<WeaponParameterRef>(s);
			// Falls back to the raw enum name when no parameter ref exists under that name.
			return param != null ? Strings.GetString(Env.play.reference.Get<WeaponParameterRef>(parameter_type.ToString()).lid) : s;
		}

		public string GetTitleLocalizedName(UpgradeType parameter_type)
		{
			return GetLocalizedName(parameter_type);
		}

		public bool IsInfinityParameter(UpgradeType parameter_type)
		{
			// A clip size of zero after upgrades is treated as an infinite clip.
			return parameter_type == UpgradeType.weapon_parameter_clip_size && GetValue(parameter_type) == 0;
		}

		public WeaponUpgradeRef GetUpgrades(UpgradeType parameter_type)
		{
			return MergeUpgrades(_upgrades, parameter_type);
		}

		public int CountUpgradesLeftForTier(int tier)
		{
			// Starts from the number of visible refs in the tier. It then subtracts what the
			// inventory already holds.
			var tierCount = GetRefs().Count(ur => ur.tier == tier && !Env.play.IsUpgradeHidden(ur)); // get count of upgrades on current tier
			var existing = Env.play.rules.gameState.Inventory.GetUpgrades(Id);
			var available = InventoryUtils.GetUpgradesRef<UpgradeRef>(Env.play.reference, existing); // take all upgrades from ref
			foreach (var upRef in available)
			{
				// take only upgrades with current tier and only visible upgrades. Decrement parents count and the upgrade itself
				if(upRef.tier != tier || Env.play.IsUpgradeHidden(upRef)) continue; 
				// An owned upgrade stands for itself plus its parent chain. For example, a tier
				// with 6 visible refs, and one owned upgrade with parent_levels_count 2, leaves 6
				// − 3 = 3.
				tierCount -= upRef.parent_levels_count + 1;  
			}
			return tierCount;
		}

		public void AddUpgrade(WeaponUpgradeRef upRef)
		{
			// A whole-tier upgrade expands into every visible WeaponUpgradeRef of its tier,
			// instead of being stored itself.
			if (upRef.parameter_id == UpgradeType.weapon_upgrade_whole_tier)
			{
				// Snapshots the current list so refs already owned are not added a second time.
				// Without this, AddRange would duplicate them.
				_doNotAddUpgradeRefs.Clear();
				foreach (WeaponUpgradeRef upgrade in _upgrades)
				{
					_doNotAddUpgradeRefs.Add(upgrade);
				}
				
				// Materializes the filtered refs before appending them to _upgrades.
				_upgrades.AddRange(GetRefs().Where(upgrade => upgrade is WeaponUpgradeRef 
				                                              && upgrade.tier == upRef.tier 
				                                              && Env.play.IsUpgradeHidden(upgrade) == false
				                                              && _doNotAddUpgradeRefs.Contains(upgrade) == false)
					.Cast<WeaponUpgradeRef>());
			}
			else
			{
				_upgrades.Add(upRef);
			}
		}

		public int GetUpgradesCount()
		{
			return _upgrades.Count;
		}

		public int GetUpgradesCount(UpgradeType parameter_type)
		{
			return _upgrades.Count(u => u.parameter_id == parameter_type);
		}

		public void RemoveUpgrades()
		{
			_upgrades.Clear();
		}

		/// <summary>
		/// Returns 0 when no available weapon matches the type, or when no value exceeds 0.
		/// </summary>
		public static double GetMaxValueForType(UpgradeType parameter_type, WeaponType type)
		{
			var mostPowerfull = 0d;
			var weapons =
				Env.play.reference.GetAll<PlayerWeaponRef>().Where(w => w.Get_type() == type && Env.store.IsItemAvailable(w));
			// One empty list is shared by every temporary descriptor. GetMaxValue reads the ref's
			// summed upgrade and never touches this list.
			var upgrades = new List<WeaponUpgradeRef>();
			foreach (var weapon in weapons)
			{
				var wpn = new PlayerWeaponDescriptor(weapon, upgrades);
				var val = wpn.GetMaxValue(parameter_type);
				if (val > mostPowerfull)
				{
					mostPowerfull = val;
				}
			}
			return mostPowerfull;
		}

		private double GetMaxValue(UpgradeType parameter_type)
		{
			// Uses the ref's sum of all its upgrades for the parameter, not the owned list. This
			// gives the fully upgraded value.
			var sumUpgrade = _ref.GetSumUpgradeForParameterId(parameter_type);
			return GetUpgradedValue(parameter_type, sumUpgrade);
		}

		private double GetUpgradedValue(UpgradeType parameter_type, WeaponUpgradeRef upgradeRef)
		{
			var initialValue = GetInitialValue(parameter_type);
			// Upgrade values count only when the merged upgrade targets the requested parameter.
			// For example, base damage 10 with a merged damage upgrade carrying parameter_value 5
			// yields 15.
			if (upgradeRef.parameter_id == parameter_type)
			{
				initialValue += upgradeRef.parameter_value;
			}
			return initialValue;
		}

		private WeaponUpgradeRef MergeUpgrades(List<WeaponUpgradeRef> upgrades, UpgradeType parameter_type)
		{
			// A fresh ref is used as the accumulator, so the refs in the list are not changed by
			// the merge.
			WeaponUpgradeRef resultUpgrade = new WeaponUpgradeRef();
			resultUpgrade.parameter_id = parameter_type;
			// With an empty list the count stays 0.
			resultUpgrade.parent_levels_count = upgrades.Count > 0 ? -1 : 0; // do not count upgrade but set him as last to apply correct percent calculations
			foreach (WeaponUpgradeRef upgrade in upgrades)
			{
				resultUpgrade.Add(upgrade);
			}
			return resultUpgrade;
		}
		
		private double GetInitialValue(UpgradeType parameter_type)
		{
			double parameter_value = 0;
			// Cache consulted only for the robot-shield parameters below.
			var ev = Env.play.evolvedWeaponParametersCache;
			// Parameter types without a case return 0 as their base value.
			switch (parameter_type)
			{
				case UpgradeType.weapon_parameter_evolution_tier:
					// The evolution tier has no field on the ref. Every weapon starts at tier 1.
					parameter_value = 1;
					break;
				case UpgradeType.weapon_parameter_damage:
					parameter_value = _ref.damage_value;
					break;
				case UpgradeType.weapon_parameter_fire_rate:
					parameter_value = _ref.Get_fire_rate();
					break;
				case UpgradeType.weapon_parameter_reload_time:
					parameter_value = _ref.Get_reload_time();
					break;
				case UpgradeType.weapon_parameter_clip_size:
					parameter_value = _ref.Get_clip_size();
					break;
				case UpgradeType.weapon_parameter_crit_chance:
					parameter_value = _ref.Get_crit_chance();
					break;
				case UpgradeType.weapon_parameter_crit_damage:
					parameter_value = _ref.Get_crit_damage_multiplier();
					break;
				case UpgradeType.weapon_parameter_overheat_time:
					parameter_value = _ref.Get_overheat_time();
					break;
				case UpgradeType.weapon_parameter_damage_per_charge:
					parameter_value = _ref.damage_per_charge;
					break;
				case UpgradeType.weapon_parameter_charges_per_second:
					parameter_value = _ref.Get_charges_per_second();
					break;
				case UpgradeType.weapon_parameter_max_charges:
					parameter_value = _ref.Get_max_charges();
					break;
				case UpgradeType.weapon_parameter_robot_shield_damage:
				case UpgradeType.weapon_parameter_robot_shield_critical_chance:
				case UpgradeType.weapon_parameter_robot_shield_critical_damage:
				case UpgradeType.weapon_parameter_robot_shield_distortion:
				case UpgradeType.weapon_parameter_robot_shield_bleed_through:
					// Takes the cached value when the cache supplies one. Otherwise it falls back
					// to the ref's base robot value for the weapon's current evolved state.
					if (!ev.GetQuaziEvolutedParameter(_ref, parameter_type, out parameter_value))
					{
						parameter_value = _ref.GetBaseRobotParameterValue(parameter_type, Env.play.rules.IsWeaponEvolved(_ref.id));
					}
					break;
				case UpgradeType.weapon_parameter_zooming_fov:
					parameter_value = _ref.Get_zooming_fov();
					break;
				case UpgradeType.weapon_parameter_zomming_fov_max:
					parameter_value = _ref.Get_zooming_fov_max();
					break;
				case UpgradeType.weapon_parameter_recoil_vertical:
					parameter_value = _ref.Get_recoil_vertical();
					break;
				case UpgradeType.weapon_parameter_recoil_horizontal:
					parameter_value = _ref.Get_recoil_horizontal();
					break;
				case UpgradeType.weapon_parameter_zoom_recoil_vertical:
					parameter_value = _ref.Get_zoom_recoil_vertical();
					break;
				case UpgradeType.weapon_parameter_zoom_recoil_horizontal:
					parameter_value = _ref.Get_zoom_recoil_horizontal();
					break;
				case UpgradeType.weapon_parameter_crosshair_wander:
					parameter_value = _ref.Get_crosshair_wander();
					break;
				case UpgradeType.weapon_parameter_crosshair_wander_slowdown:
					parameter_value = _ref.Get_crosshair_wander_slowdown();
					break;
			}
			return parameter_value;
		}
		
		#region Properties

		/// <summary>
		/// Same value as Id.
		/// </summary>
		public InternedString id
		{
			get { return _ref.id; }
		}

		public string lid
		{
			get { return _ref.lid; }
		}

		public string prefab_third_view
		{
			get { return _ref.prefab_third_view; }
		}

		public string prefab_silencer
		{
			get { return _ref.Get_prefab_silencer(); }
		}

		public string prefab_slider
		{
			get { return _ref.Get_prefab_slider(); }
		}
        
		public string icon_upgrades
		{
			get { return _ref.icon_upgrades; }
		}

		public string icon_hud
		{
			get { return _ref.icon_hud; }
		}

		public string hud_scope
		{
			get { return _ref.hud_scope; }
		}

		public InternedString shoot_sound_id
		{
			get { return _ref.Get_shoot_sound_id(); }
		}

		public InternedString silenced_shoot_sound_id
		{
			// Returns this fixed literal, not a value read from the ref.
			get { return "some empty string.added to avoid exception in PlayerWeaponwhen reverting 'silecencer removed' commits to keepbundles unchanged in 1.0.1 -> 1.1.0"; }
		}

		public InternedString reload_sound_id
		{
			get { return _ref.Get_reload_sound_id(); }
		}

		public WeaponType type
		{
			get { return _ref.Get_type(); }
		}

		public FireType fire_type
		{
			get { return _ref.Get_fire_type(); }
		}

		public bool is_stun
		{
			get { return _ref.is_stun; }
		}

		public int bullets_per_shot
		{
			get { return _ref.Get_bullets_per_shot(); }
		}

		public float damage_delta
		{
			get { return _ref.Get_damage_delta(); }
		}

		public float zooming_fov
		{
			get { return _ref.Get_zooming_fov(); }
		}

		public float zooming_fov_max
		{
			get { return _ref.Get_zooming_fov_max(); }
		}

		public float fake_zooming_fov_min_multiplier
		{
			get { return _ref.Get_fake_zooming_fov_min_multiplier(); }
		}

		public float fake_zooming_fov_max_multiplier
		{
			get { return _ref.Get_fake_zooming_fov_max_multiplier(); }
		}

		public float bullet_speed
		{
			get { return _ref.Get_bullet_speed(); }
		}

		public float timeBeforeReloadOnScope
		{
			get { return _ref.Get_timeBeforeReloadOnScope(); }
		}

		/// <summary>
		/// Like the other properties that go through GetValue, this includes owned upgrades.
		/// Properties that read _ref directly give base data only.
		/// </summary>
		public float overheat_time
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_overheat_time); }
		}

		public float cooling_time
		{
			get { return _ref.Get_cooling_time(); }
		}

		public float rotate_speed_in_shooting
		{
			get { return _ref.Get_rotate_speed_in_shooting(); }
		}

		public float delay_before_start_shooting
		{
			get { return _ref.Get_delay_before_start_shooting(); }
		}

		public float delay_after_stop_shooting
		{
			get { return _ref.Get_delay_after_stop_shooting(); }
		}

		public InternedString explosion_sound_id
		{
			get { return _ref.Get_explosion_sound_id(); }
		}

		public float explosion_radius
		{
			get { return _ref.Get_explosion_radius(); }
		}

		public string throwing_object_path
		{
			get { return _ref.Get_throwing_object_path(); }
		}

		public float throwing_object_lifetime
		{
			get { return _ref.Get_throwing_object_lifetime(); }
		}

		public float throw_strength
		{
			get { return _ref.Get_throw_strength(); }
		}

		public float crit_cooldown
		{
			get { return _ref.Get_crit_cooldown(); }
		}

		public float headshot_damage_multiplier
		{
			get { return _ref.Get_headshot_damage_multiplier(); }
		}

		public float crosshair_wander
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_crosshair_wander); }
		}

		public float crosshair_wander_min
		{
			get { return _ref.Get_crosshair_wander_min(); }
		}

		public float crosshair_wander_slowdown
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_crosshair_wander_slowdown); }
		}

		public bool have_scope
		{
			get { return _ref.Get_have_scope(); }
		}

		public bool break_scope_on_shot
		{
			get { return _ref.Get_break_scope_on_shot(); }
		}

		public CountableItemType consumableType
		{
			get { return _ref.Get_consumableType(); }
		}

		public float damage_multiplier_uncharged
		{
			get { return _ref.Get_damage_multiplier_uncharged(); }
		}

		public float damage_multiplier_per_charge
		{
			get { return _ref.Get_damage_multiplier_per_charge(); }
		}

		public int bullets_in_burst
		{
			get { return _ref.Get_bullets_in_burst(); }
		}

		public bool silenced
		{
			get { return _ref.silenced; }
		}

		public float human_multiplier
		{
			get { return _ref.human_multiplier; }
		}

		public float turrets_multiplier
		{
			get { return _ref.turrets_multiplier; }
		}

		public float explosives_multiplier
		{
			get { return _ref.explosives_multiplier; }
		}

		public float fire_rate
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_fire_rate); }
		}

		public float damage_value
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_damage); }
		}

		public float reload_time
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_reload_time); }
		}

		public float crit_chance
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_crit_chance); }
		}

		public float crit_damage_multiplier
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_crit_damage); }
		}

		public float damage_per_charge
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_damage_per_charge); }
		}

		public float charges_per_second
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_charges_per_second); }
		}

		public float chargingRadius
		{
			get { return _ref.Get_chargingRadius(); }
		}

		public int clip_size
		{
			// The cast truncates. A result of 0 is reported as an infinite clip by
			// IsInfinityParameter.
			get { return (int)GetValue(UpgradeType.weapon_parameter_clip_size); }
		}

		public int max_charges
		{
			get { return (int)GetValue(UpgradeType.weapon_parameter_max_charges); }
		}

		public AccuracyDataSet accuracy_data_set_hip
		{
			// Both accuracy sets come from the provider built in the constructor.
			get { return _accuracyDataProvider.hip; }
		}

		public AccuracyDataSet accuracy_data_set_zoom
		{
			get { return _accuracyDataProvider.zoom; }
		}

		/// <summary>
		/// The robot-shield stats start from the evolved-parameter cache or from the base robot
		/// value, and then add the merged upgrades.
		/// </summary>
		public float robot_shield_damage
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_robot_shield_damage); }
		}

		public float robot_shield_critical_chance
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_robot_shield_critical_chance); }
		}

		public float robot_shield_critical_damage
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_robot_shield_critical_damage); }
		}

		public float robot_shield_distortion
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_robot_shield_distortion); }
		}

		public float robot_shield_bleed_through
		{
			get { return (float)GetValue(UpgradeType.weapon_parameter_robot_shield_bleed_through); }
		}

		#endregion
	}
}
