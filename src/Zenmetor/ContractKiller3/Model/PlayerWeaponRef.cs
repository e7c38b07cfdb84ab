/*
 * Holds a player weapon's data and resolves it against the reference store. CacheReference looks
 * up the template, effect, upgrade template, store items and weapon type by id; after that most
 * stats and the four overridden combat values are read straight from the template. Custom upgrades
 * can be added with AddCustomUpgrade before Refresh runs PostCache. PostCache merges them with the
 * template's upgrades, sorts them by level and builds per-level and total power figures.
 * GetSumUpgradeForParameterId then caches one merged upgrade per parameter. The static scratch
 * dictionaries are shared by all instances and reset at the start of each PostCache pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
	public class PlayerWeaponRef : WeaponRef, IEvolvePowerRef, ILocRef, IOverridableRef, IPackRef, IPowerRef, IStarsRef, IUpgradableRef
	{
		public PlayerWeaponRef()
		{

		}

		/// <summary>
		/// Scratch map from parameter id (cast to int) to the highest power seen among non-evolved
		/// upgrades; the next one does the same for evolved ones. Being static, both are cleared at
		/// the start of each PostCache and hold meaningful data only during it.
		/// </summary>
		private static readonly Dictionary<int, long> _tempMaxPowers = new Dictionary<int, long>();
		private static readonly Dictionary<int, long> _tempMaxEvolvePowers = new Dictionary<int, long>();
        
		public string prefab_charge_effect;
		public string prefab_third_view;
		public string prefab_store;
		public string prefab_with_hands;
		public string prefab_for_oppponent;
		public string icon_hud;
		public string icon_upgrades;
		public string hud_scope;
		public InternedString effect_id;
		public string effect_color;
		public WeaponUpgradeEntityRef upgradeTemplate;
		public List<WeaponUpgradeEntityRef> upgradeStoreItemsLink;
		/// <summary>
		/// Filled lazily by GetSumUpgradeForParameterId, one entry per requested parameter.
		/// </summary>
		private Dictionary<UpgradeType, WeaponUpgradeRef> _sumUpgradePerParameter;
		/// <summary>
		/// Set at the end of a full PostCache pass; once true, Refresh does nothing more.
		/// </summary>
		private bool _cached;

		private PlayerWeaponTypeRef _typeRef;

		/// <summary>
		/// Holds custom upgrades first; after PostCache it also holds the template's upgrades,
		/// sorted by level.
		/// </summary>
		public List<WeaponUpgradeRef> upgrades { get; set; }

		/// <summary>
		/// Indexed by upgrade level; each slot holds the highest power among upgrades of tier at
		/// most 1 at that level.
		/// </summary>
		public List<long> upgradePowerByLevel { get; private set; }

		/// <summary>
		/// The same per-level maximum, but of evolvePower for upgrades above tier 1; stays null
		/// when no upgrade has a tier above 1.
		/// </summary>
		public List<long> upgradeEvolvePowerByLevel { get; private set; }

		public long maxPower { get; private set; }

		public long maxEvolvePower { get; private set; }

		public WeaponTemplateRef templateRef { get; private set; }

		public PlayerWeaponEffectRef effectRef { get; private set; }

		/// <summary>
		/// The setters drop any value given, so a loaded or assigned value never sticks. Reading
		/// needs templateRef to have been set by CacheReference; the same holds for the three
		/// overrides below.
		/// </summary>
		public override bool is_stun
		{
			//silence all stuns on weapons, the value comes from the template
			get { return templateRef.is_stun; }
			set { }
		}

		public override float human_multiplier
		{
			//silence human_multiplier's, the value comes from the template
			get { return templateRef.human_multiplier; }
			set { }
		}

		public override float turrets_multiplier
		{
			//silence turrets_multiplier's, the value comes from the template
			get { return templateRef.turrets_multiplier; }
			set { }
		}

		public override float explosives_multiplier
		{
			//silence explosives_multiplier's, the value comes from the template
			get { return templateRef.explosives_multiplier; }
			set { }
		}

		/// <summary>
		/// Null until CacheReference runs, and null when no type entry matches the template's
		/// weapon type.
		/// </summary>
		public PlayerWeaponTypeRef typeRef
		{
			get { return this._typeRef; }
		}

		/// <summary>
		/// Reads _typeRef directly, so it needs a matching type to have been found in
		/// CacheReference.
		/// </summary>
		public string typeLid
		{
			get { return this._typeRef.lid; }
		}

		/// <summary>
		/// Unlike the other robot shield values, these two damage values are stored on this object
		/// and not taken from the template.
		/// </summary>
		public float robot_shield_basic_damage { get; set; }

		public float robot_shield_damage { get; set; }

		/// <summary>
		/// This getter and the ones below return the matching template value unchanged, so all of
		/// them need templateRef set by CacheReference.
		/// </summary>
		public float Get_fire_rate()
		{
			return templateRef.fire_rate;
		}

		public int Get_clip_size()
		{
			return templateRef.clip_size;
		}

		public float Get_reload_time()
		{
			return templateRef.reload_time;
		}

		public float Get_crit_chance()
		{
			return templateRef.crit_chance;
		}

		public float Get_crit_damage_multiplier()
		{
			return templateRef.crit_damage_multiplier;
		}

		public float Get_crit_cooldown()
		{
			return templateRef.crit_cooldown;
		}

		public float Get_headshot_damage_multiplier()
		{
			return templateRef.headshot_damage_multiplier;
		}

		public float Get_dispersion()
		{
			return templateRef.dispersion;
		}

		public float Get_maxDispersion()
		{
			return templateRef.maxDispersion;
		}

		public float Get_dispersion_inc_by_shot()
		{
			return templateRef.dispersion_inc_by_shot;
		}

		public float Get_dispersion_inc_by_moving()
		{
			return templateRef.dispersion_inc_by_moving;
		}

		public float Get_dispersion_dec_per_sec()
		{
			return templateRef.dispersion_dec_per_sec;
		}

		public float Get_zoom_dispersion()
		{
			return templateRef.zoom_dispersion;
		}

		public float Get_zoom_maxDispersion()
		{
			return templateRef.zoom_maxDispersion;
		}

		public float Get_zoom_dispersion_inc_by_shot()
		{
			return templateRef.zoom_dispersion_inc_by_shot;
		}

		public float Get_zoom_dispersion_inc_by_moving()
		{
			return templateRef.zoom_dispersion_inc_by_moving;
		}

		public float Get_zoom_dispersion_dec_per_sec()
		{
			return templateRef.zoom_dispersion_dec_per_sec;
		}

		public float Get_crosshair_wander()
		{
			return templateRef.crosshair_wander;
		}

		public float Get_crosshair_wander_min()
		{
			return templateRef.crosshair_wander_min;
		}

		public float Get_crosshair_wander_slowdown()
		{
			return templateRef.crosshair_wander_slowdown;
		}

		public float Get_recoil_vertical()
		{
			return templateRef.recoil_vertical;
		}

		public float Get_recoil_vertical_max()
		{
			return templateRef.recoil_vertical_max;
		}

		public float Get_recoil_horizontal()
		{
			return templateRef.recoil_horizontal;
		}

		public float Get_recoil_horizontal_max()
		{
			return templateRef.recoil_horizontal_max;
		}

		public float Get_recoil_dec_per_sec()
		{
			return templateRef.recoil_dec_per_sec;
		}

		public float Get_zoom_recoil_vertical()
		{
			return templateRef.zoom_recoil_vertical;
		}

		public float Get_zoom_recoil_vertical_max()
		{
			return templateRef.zoom_recoil_vertical_max;
		}

		public float Get_zoom_recoil_horizontal()
		{
			return templateRef.zoom_recoil_horizontal;
		}

		public float Get_zoom_recoil_horizontal_max()
		{
			return templateRef.zoom_recoil_horizontal_max;
		}

		public float Get_zoom_recoil_dec_per_sec()
		{
			return templateRef.zoom_recoil_dec_per_sec;
		}

		public int Get_bullets_per_shot()
		{
			return templateRef.bullets_per_shot;
		}

		public int Get_bullets_in_burst()
		{
			return templateRef.bullets_in_burst;
		}

		public float Get_damage_delta()
		{
			return templateRef.damage_delta;
		}

		public float Get_zooming_fov()
		{
			return templateRef.zooming_fov;
		}

		public float Get_zooming_fov_max()
		{
			return templateRef.zooming_fov_max;
		}

		public float Get_fake_zooming_fov_min_multiplier()
		{
			return templateRef.fake_zooming_fov_min_multiplier;
		}

		public float Get_fake_zooming_fov_max_multiplier()
		{
			return templateRef.fake_zooming_fov_max_multiplier;
		}

		public float Get_bullet_speed()
		{
			return templateRef.bullet_speed;
		}

		public float Get_timeBeforeReloadOnScope()
		{
			return templateRef.timeBeforeReloadOnScope;
		}

		public float Get_overheat_time()
		{
			return templateRef.overheat_time;
		}

		public float Get_cooling_time()
		{
			return templateRef.cooling_time;
		}

		public float Get_rotate_speed_in_shooting()
		{
			return templateRef.rotate_speed_in_shooting;
		}

		public float Get_delay_before_start_shooting()
		{
			return templateRef.delay_before_start_shooting;
		}

		public float Get_delay_after_stop_shooting()
		{
			return templateRef.delay_after_stop_shooting;
		}

		public InternedString Get_explosion_sound_id()
		{
			return templateRef.explosion_sound_id;
		}

		public float Get_explosion_radius()
		{
			return templateRef.explosion_radius;
		}

		public string Get_throwing_object_path()
		{
			return templateRef.throwing_object_path;
		}

		public float Get_throwing_object_lifetime()
		{
			return templateRef.throwing_object_lifetime;
		}

		public float Get_throw_strength()
		{
			return templateRef.throw_strength;
		}

		public bool Get_have_scope()
		{
			return templateRef.have_scope;
		}

		public bool Get_break_scope_on_shot()
		{
			return templateRef.break_scope_on_shot;
		}

		public CountableItemType Get_consumableType()
		{
			return templateRef.consumableType;
		}

		public string Get_prefab_slider()
		{
			return this.templateRef.prefab_slider;
		}

		public string Get_prefab_silencer()
		{
			return this.templateRef.prefab_silencer;
		}

		public InternedString Get_shoot_sound_id()
		{
			return this.templateRef.shoot_sound_id;
		}

		public InternedString Get_silenced_shoot_sound_id()
		{
			return this.templateRef.silenced_shoot_sound_id;
		}

		public InternedString Get_reload_sound_id()
		{
			return this.templateRef.reload_sound_id;
		}

		public InternedString Get_shell_case_sound_id()
		{
			return this.templateRef.shell_case_sound_id;
		}

		public string Get_icon_special()
		{
			return this.templateRef.icon_special;
		}

		public string Get_lid_special()
		{
			return this.templateRef.lid_special;
		}

		public InternedString Get_special_back_color()
		{
			return this.templateRef.special_back_color;
		}

		public InternedString Get_special_text_color()
		{
			return this.templateRef.special_text_color;
		}

		public FireType Get_fire_type()
		{
			return this.templateRef.fire_type;
		}

		public WeaponType Get_type()
		{
			return this.templateRef.type;
		}

		public WeaponType type
		{
			get { return Get_type(); }
		}

		public float Get_charges_per_second()
		{
			return this.templateRef.charges_per_second;
		}

		public float Get_damage_multiplier_per_charge()
		{
			return this.templateRef.damage_multiplier_per_charge;
		}

		public float Get_damage_multiplier_uncharged()
		{
			return this.templateRef.damage_multiplier_uncharged;
		}

		public int Get_max_charges()
		{
			return this.templateRef.max_charges;
		}

		public float Get_chargingRadius()
		{
			return this.templateRef.chargingRadius;
		}

		public float Get_robot_shield_basic_damage()
		{
			return this.robot_shield_basic_damage;
		}

		public float Get_robot_shield_damage()
		{
			return this.robot_shield_damage;
		}

		public float Get_robot_shield_critical_chance()
		{
			return this.templateRef.robot_shield_critical_chance;
		}

		public float Get_robot_shield_critical_damage()
		{
			return this.templateRef.robot_shield_critical_damage;
		}

		public float Get_robot_shield_distortion()
		{
			return this.templateRef.robot_shield_distortion;
		}

		public float Get_robot_shield_bleed_through()
		{
			return this.templateRef.robot_shield_bleed_through;
		}

		/// <summary>
		/// Gives the unupgraded value of a robot shield parameter. Before evolution only shield
		/// damage has a base, robot_shield_basic_damage. After evolution, damage uses
		/// robot_shield_damage and the other four come from the template. For example, critical
		/// chance gives 0 when isEvolved is false and the template's robot_shield_critical_chance
		/// when it is true; any other parameter gives 0.
		/// </summary>
		public float GetBaseRobotParameterValue(UpgradeType parameterId, bool isEvolved)
		{
			UpgradeType upgradeType = parameterId;
			switch (upgradeType)
			{
				case UpgradeType.weapon_parameter_robot_shield_damage:
					return (!isEvolved) ? this.Get_robot_shield_basic_damage() : this.Get_robot_shield_damage();
				case UpgradeType.weapon_parameter_robot_shield_critical_damage:
					return (!isEvolved) ? 0f : this.Get_robot_shield_critical_damage();
				case UpgradeType.weapon_parameter_robot_shield_critical_chance:
					return (!isEvolved) ? 0f : this.Get_robot_shield_critical_chance();
				case UpgradeType.weapon_parameter_robot_shield_bleed_through:
					return (!isEvolved) ? 0f : this.Get_robot_shield_bleed_through();
				case UpgradeType.weapon_parameter_robot_shield_distortion:
					return (!isEvolved) ? 0f : this.Get_robot_shield_distortion();
				default:
					return 0f;
			}
		}

		/// <summary>
		/// Id of the WeaponUpgradeEntityRef that is resolved into upgradeTemplate; PostCache needs
		/// that template.
		/// </summary>
		public InternedString upgrade_template_id { get; set; }

		/// <summary>
		/// Ids of upgrade store entities; CacheReference places each one in upgradeStoreItemsLink
		/// at its tier.
		/// </summary>
		public List<InternedString> upgrade_store_id { get; set; }

		[LocalizableField]
		public string lid { get; set; }

		public float stars { get; set; }

		public InternedString pack_id { get; set; }

		/// <summary>
		/// Resolved into templateRef with Find in CacheReference.
		/// </summary>
		public InternedString template_id { get; set; }

		public float damage_per_charge { get; set; }

		/// <summary>
		/// Resolves the id fields into references after the base class caches its own. The optional
		/// ids (effect, store list, upgrade template) are looked up only when set. template_id is
		/// looked up unconditionally, and the weapon type is then picked from all
		/// PlayerWeaponTypeRef entries.
		/// </summary>
		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);

			if (!InternedString.IsNullOrEmpty(this.effect_id))
			{
				this.effectRef = iReference.Get<PlayerWeaponEffectRef>(this.effect_id);
			}

			if (this.upgrade_store_id != null)
			{
				// Rebuilt on every call. Each item is written at the index equal to its tier, so
				// list position means tier; when two items share a tier, the later one is kept.
				this.upgradeStoreItemsLink = new List<WeaponUpgradeEntityRef>(1);

				for (int i = 0; i < this.upgrade_store_id.Count; i++)
				{
					InternedString id = this.upgrade_store_id[i];
					WeaponUpgradeEntityRef storeItem = iReference.Get<WeaponUpgradeEntityRef>(id);

					// Resize is given tier + 1 so that index tier exists for the assignment below.
					ListUtils.Resize<WeaponUpgradeEntityRef>(this.upgradeStoreItemsLink, storeItem.tier + 1);
					
					this.upgradeStoreItemsLink[storeItem.tier] = storeItem;
				}
			}

			if (!InternedString.IsNullOrEmpty(this.upgrade_template_id))
			{
				this.upgradeTemplate = iReference.Get<WeaponUpgradeEntityRef>(this.upgrade_template_id);
			}

			templateRef = iReference.Find<WeaponTemplateRef>(this.template_id);
			// FirstOrDefault takes the first type whose weapon_type equals the template's type, or
			// null if none does.
			this._typeRef = this.reference.GetAll<PlayerWeaponTypeRef>().FirstOrDefault(t => t.weapon_type == this.templateRef.type);
		}

		/// <summary>
		/// On the first request for a parameter, builds a new WeaponUpgradeRef with that parameter
		/// id, passes every entry of upgrades to its Add and caches the result. Later calls return
		/// the cached object even if upgrades has changed since. upgrades must be non-null at the
		/// first call for each parameter.
		/// </summary>
		public WeaponUpgradeRef GetSumUpgradeForParameterId(UpgradeType parameter_type)
		{
			if (this._sumUpgradePerParameter == null)
			{
				this._sumUpgradePerParameter = new Dictionary<UpgradeType, WeaponUpgradeRef>();
			}
			WeaponUpgradeRef weaponUpgradeRef;
			if (!this._sumUpgradePerParameter.TryGetValue(parameter_type, out weaponUpgradeRef))
			{
				weaponUpgradeRef = new WeaponUpgradeRef();
				weaponUpgradeRef.parameter_id = parameter_type;
				this.upgrades.ForEach(delegate(WeaponUpgradeRef u)
				{
					weaponUpgradeRef.Add(u);
				}
				);
				this._sumUpgradePerParameter[parameter_type] = weaponUpgradeRef;
			}
			return weaponUpgradeRef;
		}

		/// <summary>
		/// Upgrades added after a completed PostCache do not show up in the power lists or totals,
		/// because PostCache runs only once.
		/// </summary>
		public void AddCustomUpgrade(WeaponUpgradeRef upgrade)
		{
			if (this.upgrades == null)
			{
				this.upgrades = new List<WeaponUpgradeRef>();
			}

			this.upgrades.Add(upgrade);
		}

		/// <summary>
		/// Repeat calls do nothing once a pass has completed. A call made before upgrades and
		/// upgradeTemplate both exist returns without setting the cached flag, so a later call can
		/// still do the work.
		/// </summary>
		public void Refresh()
		{
			PostCache();
		}

		private long GetMaxLong(long valueA, long valueB)
		{
			return valueA > valueB ? valueA : valueB;
		}

		/// <summary>
		/// Merges custom upgrades with the template's, then computes per-level and total power. If
		/// upgrades or upgradeTemplate is missing, it leaves everything unchanged.
		/// </summary>
		private void PostCache()
		{
			if (this._cached)
			{
				return;
			}

			if (this.upgrades == null || this.upgradeTemplate == null)
			{
				return;
			}

			_tempMaxPowers.Clear();
			_tempMaxEvolvePowers.Clear();

			if (this.upgrades.Count > 0)
			{
				//remove custom upgrades that the template already defines
				this.upgrades.RemoveAll((customUpgrade) =>
				{
					var founded = this.upgradeTemplate.upgrades.Find(u =>
					{
						return u.parameter_id == customUpgrade.parameter_id && 
							u.level == customUpgrade.level && 
							u.tier == customUpgrade.tier;
					});

					return founded != null;
				});
			}

			// The template's upgrades are appended after the removal above, so for a matching
			// parameter, level and tier the template's entry replaces the custom one.
			// upgradeTemplate.upgrades must be non-null here and in the Find above.
			this.upgrades.AddRange(this.upgradeTemplate.upgrades);
            
			// Sorted by level for UpdateLevelLinks below; List.Sort is not stable, so order among
			// equal levels may change.
			this.upgrades.Sort((u1, u2) => u1.level.CompareTo(u2.level));
            
			// Highest tier and highest level across all upgrades, evolution tier entries included;
			// with no upgrades both stay -1.
			int evoleMaxTier = -1;
			for (int i = 0; i < this.upgrades.Count; i++)
			{
				evoleMaxTier = Mathf.Max(this.upgrades[i].tier, evoleMaxTier);
			}

			int usualLevelsCount = -1;
			for (int i = 0; i < this.upgrades.Count; i++)
			{
				usualLevelsCount = Mathf.Max(this.upgrades[i].level, usualLevelsCount);
			}

			// levels is the highest level plus one, so every level value is a valid index. With an
			// empty list levels is 0 and neither list is created.
			int levels = usualLevelsCount + 1;
			if (levels > 0)
			{
				// The evolve list is created only when some tier exceeds 1, which is exactly when
				// the loop below writes to it.
				if (evoleMaxTier > 1)
				{
					upgradeEvolvePowerByLevel = new List<long>(levels);
					ListUtils.Resize(upgradeEvolvePowerByLevel, levels);
				}

				upgradePowerByLevel = new List<long>(levels);
				ListUtils.Resize(upgradePowerByLevel, levels);

			}

			for (int i = 0; i < this.upgrades.Count; i++)
			{
				WeaponUpgradeRef upgrade = this.upgrades[i];

				// Evolution tier entries count toward the level and tier maxima above but add no
				// power.
				if (upgrade.parameter_id == UpgradeType.weapon_parameter_evolution_tier)
				{
					continue;
				}

				int tier = upgrade.tier;
				int level = upgrade.level;

				// A tier above 1 counts as evolved: its evolvePower feeds the evolve figures;
				// otherwise its power feeds the normal ones.
				if (upgrade.tier > 1)
				{
					upgradeEvolvePowerByLevel[level] = GetMaxLong(upgrade.evolvePower, upgradeEvolvePowerByLevel[level]);
				}
				else
				{
					upgradePowerByLevel[level] = GetMaxLong(upgrade.power, upgradePowerByLevel[level]);
				}

				if (upgrade.tier > 1)
				{
					// Keeps the highest evolvePower seen per parameter: the first entry is stored,
					// and later larger ones replace it; the power branch below does the same.
					long evolvePower;
					if (!_tempMaxEvolvePowers.TryGetValue((int)upgrade.parameter_id, out evolvePower))
					{
						evolvePower = upgrade.evolvePower;
						_tempMaxEvolvePowers.Add((int)upgrade.parameter_id, upgrade.evolvePower);
					}

					if (evolvePower < upgrade.evolvePower)
					{
						_tempMaxEvolvePowers[(int)upgrade.parameter_id] = upgrade.evolvePower;
					}
				}
				else
				{
					long power;
					if (!_tempMaxPowers.TryGetValue((int)upgrade.parameter_id, out power))
					{
						power = upgrade.power;
						_tempMaxPowers.Add((int)upgrade.parameter_id, upgrade.power);
					}

					if (power < upgrade.power)
					{
						_tempMaxPowers[(int)upgrade.parameter_id] = upgrade.power;
					}
				}
			}

			// The total is the sum of the per-parameter maxima, times the number of parameters,
			// plus the weapon's own power. For a fresh object with parameter A at a maximum of 20
			// and B at 5, this gives (20 + 5) × 2 = 50, plus power.
			foreach (var weaponParameterMaxPower in _tempMaxPowers)
			{
				maxPower += weaponParameterMaxPower.Value;
			}

			maxPower *= _tempMaxPowers.Count;
			maxPower += this.power;

			// The evolve total works the same way: one parameter with a maximum of 7 gives 7 × 1 +
			// evolvePower.
			foreach (var weaponParameterMaxEvolvePower in _tempMaxEvolvePowers)
			{
				maxEvolvePower += weaponParameterMaxEvolvePower.Value;
			}

			maxEvolvePower *= _tempMaxEvolvePowers.Count;
			maxEvolvePower += this.evolvePower;

			// Each upgrade receives the full merged and sorted list, so this step must come after
			// the merge and sort.
			for (int i = 0; i < this.upgrades.Count; i++)
			{
				this.upgrades[i].UpdateLevelLinks(this.upgrades);
			}
            
			this._cached = true;
		}

		/// <summary>
		/// Falls back to a fixed default prefab path when the field is null; an empty string is
		/// returned as it is.
		/// </summary>
		public string GetPrefabWithHands()
		{
			if (this.prefab_with_hands == null)
			{
				return "Assets/AssetBundles/Weapons/Sniper_SPVPSR1/Prefabs/Sniper_SPVPSR1_Anim.prefab";
			}

			return this.prefab_with_hands;
		}

		/// <summary>
		/// Uses the same null fallback, with a different fixed path.
		/// </summary>
		public string GetPrefabForOppponent()
		{
			if (this.prefab_for_oppponent == null)
			{
				return "Assets/AssetBundles/AIWeapons/AIWeapon_SniperRifle.prefab";
			}

			return this.prefab_for_oppponent;
		}
    }
}
