/*
 * Describes one mission run and turns it into the setup that the spawning code reads: which enemy
 * units appear, at what level, with which stats, abilities and gameplay effects. Each static
 * factory sets the mode flags (PVE, PVP duel, challenge, clan-war duel, sync PVP, walled garden or
 * invasion) and then fills the player and enemy effect lists from contribution, clan-perk and trap
 * levels. Enemy levels come from GetEnemyLevel, which branches on those mode flags. SetRobotsData
 * or SetSpecialists must run before any GetGuardInitialData or GetSentryGunInitialData call that
 * expects substituted specialist units, because until then the specialist cache stays null.
 */
using System;
using System.Collections.Generic;
using Zenmetor;
using Zenmetor.StringInterning;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SentryGun;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MissionDescriptor
	{
		/// <summary>
		/// Maps a unit id to the reference entry that replaces it at the computed level. It is null
		/// until CacheSpecialists gets a non-null list.
		/// </summary>
		private Dictionary<string, DefensiveUnitRef> _cachedSpecialists;
		/// <summary>
		/// Maps a specialist guard id to its robot's lid value, filled by SetRobotsData and read by
		/// GetLidName.
		/// </summary>
		private Dictionary<string, string> _lidNames = new Dictionary<string, string>();
		
		public MissionDescriptor()
		{
		}
		
		/// <summary>
		/// Plain PVE setup: endlessness comes from the mission's type, and only player-side effects
		/// are collected, using the player's own contribution and clan levels.
		/// </summary>
		public static MissionDescriptor CreatePVE(MissionRef missionRef)
		{
			MissionDescriptor descriptor = new MissionDescriptor();
			descriptor.IsPVP = false;
			descriptor.IsChallenge = false;
			descriptor.IsClanWarDuel = false;
			descriptor.IsRevenge = false;
			descriptor.Ref = missionRef;
			descriptor.IsEndless = missionRef.mission_type == MissionType.endless;
			descriptor.playerEffects = new List<GameplayEffect>();
			descriptor.AddPersonalContributionEffects(descriptor.personalContributionLevel, false);
			descriptor.AddClanPerksEffects(descriptor.clanLevel, false);
			return descriptor;
		}
		
		/// <summary>
		/// Duel against a stored base: the boss pair comes from the opponent's powers, and the
		/// mission ref is built from the base's room set with a kill-boss objective. The player's
		/// own levels go into playerEffects, and the opponent's clan and contribution levels go
		/// into enemyEffects.
		/// </summary>
		public static MissionDescriptor CreatePVP(BaseDescriptor baseDesc, string opponentSkin, long sniperPower, long assaultPower, SupportDroneData64 droneData, List<SupportDroneWeaponData64> droneWeaponsData, bool revenge = false, int clanMaxLvl = 0, int personalClanMaxLvl = 0)
		{
			MissionDescriptor descriptor = new MissionDescriptor();
			// Must run before CreateMissionRefFromBase; both read only baseDesc, so their order
			// does not change the result.
			descriptor.pvpBossData = GetBossData(baseDesc, sniperPower, assaultPower, droneData, droneWeaponsData);
			descriptor.OpponentSkinId = opponentSkin;
			descriptor.IsPVP = true;
			descriptor.IsChallenge = false;
			descriptor.IsClanWarDuel = false;
			descriptor.IsRevenge = revenge;
			descriptor.IsWalledGarden = false;
			descriptor.Ref = CreateMissionRefFromBase(baseDesc);
			descriptor.Ref.objective = ObjectiveType.KillBoss;
			descriptor.Power = baseDesc.power;
			descriptor.DroneRef = null;
			descriptor.enemyEffects = new List<GameplayEffect>();
			descriptor.playerEffects = new List<GameplayEffect>();
			descriptor.AddPersonalContributionEffects(descriptor.personalContributionLevel, false);
			descriptor.AddClanPerksEffects(descriptor.clanLevel, false);
			descriptor.AddPersonalContributionEffects(personalClanMaxLvl, true);
			descriptor.AddClanPerksEffects(clanMaxLvl, true);
			return descriptor;
		}

		/// <summary>
		/// Sync PVP keeps IsPVP false, so IsPVPDuel is false for it. GetEnemyLevel therefore uses
		/// the mission's random level range, and IsPVEMission is false because IsSyncPVP is set.
		/// </summary>
		public static MissionDescriptor CreateSyncPVP(MissionRef missionRef, string groupId, PlayerWeaponRef playerWeapon, List<WeaponUpgradeRef> weaponUpgrades)
		{
			MissionDescriptor descriptor = new MissionDescriptor();
			descriptor.IsPVP = false;
			descriptor.IsChallenge = false;
			descriptor.IsClanWarDuel = false;
			descriptor.IsRevenge = false;
			descriptor.Ref = missionRef;
			descriptor.IsEndless = false;
			descriptor.IsSyncPVP = true;

			InitSyncPvp(descriptor, groupId, playerWeapon, weaponUpgrades);

			descriptor.playerEffects = new List<GameplayEffect>();
			descriptor.AddPersonalContributionEffects(descriptor.personalContributionLevel, false);
			descriptor.AddClanPerksEffects(descriptor.clanLevel, false);

			return descriptor;
		}

		/// <summary>
		/// Same build as CreatePVP but flagged as a challenge. The enemy-side effects use the
		/// opponent levels passed in.
		/// </summary>
		public static MissionDescriptor CreateChallengeDuel(BaseDescriptor baseDesc, string opponentSkin, long sniperPower, long assaultPower, SupportDroneData64 droneData, List<SupportDroneWeaponData64> droneWeaponsData, bool revenge, int opponentClanLevel, int opponentPersonalContributionLevel)
		{
			MissionDescriptor descriptor = new MissionDescriptor();
			descriptor.pvpBossData = GetBossData(baseDesc, sniperPower, assaultPower, droneData, droneWeaponsData);
			descriptor.OpponentSkinId = opponentSkin;
			descriptor.IsPVP = false;
			descriptor.IsChallenge = true;
			descriptor.IsClanWarDuel = false;
			descriptor.IsRevenge = revenge;
			descriptor.IsWalledGarden = false;
			descriptor.Ref = CreateMissionRefFromBase(baseDesc);
			descriptor.Ref.objective = ObjectiveType.KillBoss;
			descriptor.Power = baseDesc.power;
			descriptor.DroneRef = null;
			descriptor.enemyEffects = new List<GameplayEffect>();
			descriptor.playerEffects = new List<GameplayEffect>();
			descriptor.AddPersonalContributionEffects(descriptor.personalContributionLevel, false);
			descriptor.AddClanPerksEffects(descriptor.clanLevel, false);
			descriptor.AddPersonalContributionEffects(opponentPersonalContributionLevel, true);
			descriptor.AddClanPerksEffects(opponentClanLevel, true);
			return descriptor;
		}
		
		/// <summary>
		/// Clan-war duel: besides the PVP-style setup, it stores the trap tables and adds the
		/// effects of every activated trap that has a level entry.
		/// </summary>
		public static MissionDescriptor CreateClanWarsDuel(BaseDescriptor baseDesc, string opponentSkin, long sniperPower, long assaultPower, SupportDroneData64 droneData, List<SupportDroneWeaponData64> droneWeaponsData, Dictionary<string, int> trapsLevels, HashSet<string> activatedTraps, HashSet<string> deactivatedTraps, int opponentClanLevel, int opponentPersonalContributionLevel)
		{
			MissionDescriptor descriptor = new MissionDescriptor();
			
			descriptor.pvpBossData = GetBossData(baseDesc, sniperPower, assaultPower, droneData, droneWeaponsData);
			
			// The trap collections are kept by reference, so later changes by the caller show
			// through these properties.
			descriptor.enemyTrapsLevels = trapsLevels;
			descriptor.activatedTraps = activatedTraps;
			descriptor.deactivatedTraps = deactivatedTraps;
			descriptor.OpponentSkinId = opponentSkin;
			descriptor.IsPVP = false;
			descriptor.IsChallenge = false;
			descriptor.IsRevenge = false;
			descriptor.IsWalledGarden = false;
			descriptor.IsClanWarDuel = true;
			descriptor.Ref = CreateMissionRefFromBase(baseDesc);
			descriptor.Ref.objective = ObjectiveType.KillBoss;
			descriptor.Power = baseDesc.power;
			descriptor.DroneRef = null;
			descriptor.enemyEffects = new List<GameplayEffect>();
			descriptor.playerEffects = new List<GameplayEffect>();
			descriptor.AddPersonalContributionEffects(descriptor.personalContributionLevel, false);
			descriptor.AddClanPerksEffects(descriptor.clanLevel, false);
			descriptor.AddPersonalContributionEffects(opponentPersonalContributionLevel, true);
			descriptor.AddClanPerksEffects(opponentClanLevel, true);
		
			// caching player's traps gameplay effects
			if(trapsLevels != null && activatedTraps != null)
			{
				foreach(string trapId in activatedTraps)
				{
					if (!trapsLevels.ContainsKey(trapId))
					{
						continue;
					}
		
					// Trap effects go to playerEffects at the trap's level, because AddTrapEffects
					// always passes enemyEffect false.
					descriptor.AddTrapEffects(trapId, trapsLevels[trapId]);
				}
			}
			
			return descriptor;
		}

		/// <summary>
		/// Walled-garden PVP has no drone data, and ID overrides the generated mission id. The AI
		/// and sentry-gun levels come from the current walled-garden bot rather than from the base,
		/// and they overwrite what CreateMissionRefFromBase copied.
		/// </summary>
		public static MissionDescriptor CreatePVPWalledGarden(BaseDescriptor baseDesc, string opponentSkin, long sniperPower, long assaultPower, string ID)
		{
			MissionDescriptor descriptor = new MissionDescriptor();
			descriptor.pvpBossData = GetBossData(baseDesc, sniperPower, assaultPower, null, null);
			descriptor.OpponentSkinId = opponentSkin;
			descriptor.IsPVP = true;
			descriptor.IsRevenge = false;
			descriptor.IsWalledGarden = true;
			descriptor.IsChallenge = false;
			descriptor.IsClanWarDuel = false;
			descriptor.Ref = CreateMissionRefFromBase(baseDesc);
			descriptor.Ref.objective = ObjectiveType.KillBoss;
			descriptor.Ref.id = ID;
			descriptor.DroneRef = null;
			descriptor.playerEffects = new List<GameplayEffect>();
			descriptor.AddPersonalContributionEffects(descriptor.personalContributionLevel, false);
			descriptor.AddClanPerksEffects(descriptor.clanLevel, false);
			PVPWalledGardenBotRef bot = Env.play.rules.GetCurrentWalledGardenBot();
			descriptor.Ref.ai_level = bot.ai_level;
			descriptor.Ref.sentry_gun_level = bot.sentry_gun_level;
			descriptor.Power = baseDesc.power;
			return descriptor;
		}
		
		public string OpponentSkinId{get; private set;}
		public bool IsWalledGarden{get; private set;}
		public bool IsPVP{get; private set;}
		public bool IsChallenge{get; private set;}
		public bool IsClanWarDuel { get; private set; }
		public bool IsRevenge{get; private set;}
		/// <summary>
		/// Reads Ref directly, so it needs Ref to be set.
		/// </summary>
		public bool IsWeaponTrial { get { return Ref.mission_type == MissionType.trial; } }
		public bool IsEndless { get; private set; }
		public bool IsSyncPVP { get; private set; }
		public long Power { get; private set; }
		public PVPBossData pvpBossData{get; private set;}
		public MissionRef Ref{get; private set;}
		/// <summary>
		/// Null-safe, so it returns false before Ref is set.
		/// </summary>
		public bool IsElite { get { return Ref != null && Ref.IsElite; } }
		public List<GameplayEffect> playerEffects{get; private set;} 
		public List<GameplayEffect> enemyEffects{get; private set;}
		public Dictionary<string, int> enemyTrapsLevels{get; private set;}
		public HashSet<string> activatedTraps{get; private set;}
		public HashSet<string> deactivatedTraps{get; private set;}
		/// <summary>
		/// Stores the sync PVP weapon, its upgrades and the group id on the descriptor;
		/// CreateSyncPVP calls it before the effects are added.
		/// </summary>
		static void InitSyncPvp(MissionDescriptor md, string groupId, PlayerWeaponRef playerWeapon, List<WeaponUpgradeRef> weaponUpgrades)
		{
			md.syncPvPWeapon = playerWeapon;
			md.syncPvPWeaponUpgrades = weaponUpgrades;
			md.syncPvpGroupId = groupId;
		}

		/// <summary>
		/// Compared with Ref.unique_rooms_count in GetIntroCutsceneTag to decide whether the
		/// mission's own intro plays.
		/// </summary>
		public int uniqueRoomsCount { get; set; }
		public TicketRef ticket { get; set; }
		public PlayerWeaponRef syncPvPWeapon { get; set; }
		public List<WeaponUpgradeRef> syncPvPWeaponUpgrades { get; set; }
		public string syncPvpGroupId { get; set; }

		/// <summary>
		/// Read from the rules on every access, so the factories use the player's level at the
		/// moment they run.
		/// </summary>
		public int personalContributionLevel
		{
			get
			{
				PersonalContributionLevelRef contributionLevelRef = Env.play.rules.GetPersonalRules().GetContributionLevelRef();
				return contributionLevelRef.level;
			}
		}

		public int clanLevel { get { return Env.clan.rules.GetClanLevel(); } }


		public DroneRef DroneRef { get; private set; }

		/// <summary>
		/// True for every one-on-one base fight: PVP, challenge or clan-war duel.
		/// </summary>
		public bool IsPVPDuel
		{
			get
			{
				return IsPVP || IsChallenge || IsClanWarDuel;
			}
		}

		/// <summary>
		/// Endless runs count as PVE even if another flag is set. Otherwise, duels, sync PVP and
		/// invasions are excluded.
		/// </summary>
		public bool IsPVEMission
		{
			get
			{
				return IsEndless || (!IsPVPDuel && !IsSyncPVP && !IsInvasionMission);
			}
		}
		
		/// <summary>
		/// Invasion and duel modes return fixed levels from the descriptor or the mission ref, and
		/// explosives use the AI level. PVE draws a random level. Types with no case give -1.
		/// </summary>
		public int GetEnemyLevel(UpgradableType upgradableType)
		{
			if (IsInvasionMission)
			{
				switch (upgradableType)
				{
					case UpgradableType.ai: return _invasionAILevel;
					case UpgradableType.sentry_gun: return _invasionSGLevel;
					case UpgradableType.explosives: return _invasionAILevel;
					default: return -1;
				}
			}
			else if(IsPVPDuel)
			{
				switch(upgradableType)
				{
					case UpgradableType.ai:
						return Ref.ai_level;
					case UpgradableType.sentry_gun:
						return Ref.sentry_gun_level;
					case UpgradableType.explosives:
						return Ref.ai_level;
					default:
					break;
				}
			}
			else
			{
				// The integer Random.Range excludes its upper bound, hence the +1. For example,
				// min 3 and max 5 yields 3, 4 or 5, so repeated calls may differ.
				return UnityEngine.Random.Range(Ref.enemies_level_min, Ref.enemies_level_max + 1);
			}

			return -1;
		}
		
		/// <summary>
		/// Checked in priority order: an endless run with a ticket has no intro, a clan-war duel
		/// uses the reference's traps cutscene (empty if that key is missing), and otherwise the
		/// mission's own intro plays only when the unique-room counts match.
		/// </summary>
		public string GetIntroCutsceneTag()
		{
			if (this.IsEndless && this.ticket != null)
			{
				return string.Empty;
			}
			else if(trapsWasActivated)
			{
				return Env.play.reference.GetStringOrDefault("traps_intro_cutscene", string.Empty);
			}
			else if (Ref != null && Ref.unique_rooms_count == uniqueRoomsCount)
			{
				return Ref.intro_cut_scene;
			}
			
			return string.Empty;
		}
		
		/// <summary>
		/// Equivalent to IsClanWarDuel; every clan-war duel is treated as having traps active.
		/// </summary>
		public bool trapsWasActivated
		{
			get
			{
				return IsClanWarDuel;
			}
		}			
		
		/// <summary>
		/// Picks the strongest boss template of each class that does not exceed the given power, in
		/// reference order. For example, if the sniper entries have powers 100, 200 and 300 and
		/// sniperPower is 250, FindLast returns the 200 entry. With 50, nothing matches, and the
		/// first sniper entry is used regardless of power.
		/// </summary>
		static PVPBossData GetBossData(BaseDescriptor baseDescriptor, long sniperPower, long assaultPower, SupportDroneData64 droneData, List<SupportDroneWeaponData64> droneWeaponsData)
		{
			List<GuardRef> guards = Env.play.reference.GetAll<GuardRef>();
			GuardRef sniper = guards.FindLast(gr => (gr.template_ref.enemyClass.Equals("sniper_boss_pvp") && gr.template_ref.power <= sniperPower));
			GuardRef assault = guards.FindLast(gr => (gr.template_ref.enemyClass.Equals("assault_boss_pvp") && gr.template_ref.power <= assaultPower));

			if (sniper == null)	sniper = guards.Find(gr => (gr.template_ref.enemyClass.Equals("sniper_boss_pvp")));
			if(assault == null)	assault = guards.Find(gr => (gr.template_ref.enemyClass.Equals("assault_boss_pvp")));

			// The order is fixed: sniper id first, then assault id.
			string[] refs = new string[] {sniper.id, assault.id};
			return new PVPBossData(baseDescriptor.player_health, refs, droneData, droneWeaponsData);
		}
		
		/// <summary>
		/// Each entry is a robot id mapped to its evolve level. The guard of that evolve becomes a
		/// specialist, and the robot's lid is remembered under the guard id. For the first guard
		/// id, the first lid recorded wins.
		/// </summary>
		public void SetRobotsData(Dictionary<string, int> robots)
		{
			if (robots == null) return;
			
			List<DefensiveUnitRef> specialists = new List<DefensiveUnitRef>();
			
			foreach (KeyValuePair<string, int> pair in robots)
			{
				RobotRef robotRef = Env.play.reference.Get<RobotRef>(pair.Key);
				RobotEvolveRef evolveRef = RobotRules.GetEvolveRef(robotRef, pair.Value);
				
				specialists.Add(evolveRef.guardRef);
				
				if (!_lidNames.ContainsKey(evolveRef.guardRef.id))
				{
					_lidNames.Add(evolveRef.guardRef.id, robotRef.lid);
				}
			}
			
			// An empty dictionary passes null, which CacheSpecialists ignores, so any earlier
			// cache stays in place.
			SetSpecialists(specialists.Count > 0 ? specialists : null);
		}
		
		/// <summary>
		/// Returns null for units not added through SetRobotsData.
		/// </summary>
		public string GetLidName(string unitId)
		{
			if (_lidNames.ContainsKey(unitId)) return _lidNames[unitId];
			return null;
		}

		public void SetSpecialists(IEnumerable<DefensiveUnitRef> specialists)
		{
			CacheSpecialists(specialists);
		}
		
		/// <summary>
		/// Calling CacheSpecialists with no argument returns at once, so this stays null until
		/// specialists are set.
		/// </summary>
		public Dictionary<string, DefensiveUnitRef> GetEnemySpecialists()
		{
			if (_cachedSpecialists == null) CacheSpecialists();

			return _cachedSpecialists;
		}

		/// <summary>
		/// Resolves each specialist to the reference entry with the same enemy class whose level
		/// equals the level this mission gives that unit type. The result is keyed by the
		/// specialist's own id.
		/// </summary>
		private void CacheSpecialists(IEnumerable<DefensiveUnitRef> specialists = null)
		{
			if (specialists == null) return;

			_cachedSpecialists = new Dictionary<string, DefensiveUnitRef>();
			Dictionary<string, KeyValuePair<DefensiveUnitRef, int>> map = new Dictionary<string, KeyValuePair<DefensiveUnitRef, int>>();

			foreach (DefensiveUnitRef unitRef in specialists)
			{
				// Level and class both come from the elite or normal template, chosen by IsElite.
				// In PVE the level is random, so recaching can pick different entries.
				int level = GetEnemyLevel(GetTemplateRef(unitRef).upgradable_type);
				InternedString enemyClass = GetTemplateRef(unitRef).enemyClass;
				// Dictionary.Add throws if two specialists share an enemy class, so the list must
				// hold at most one specialist per class.
				map.Add(enemyClass, new KeyValuePair<DefensiveUnitRef, int>(unitRef, level));
			}

			List<DefensiveUnitRef> refs = Env.play.reference.GetAll<DefensiveUnitRef>();

			foreach (DefensiveUnitRef unitRef in refs)
			{
				// Stops scanning once every class has been resolved.
				if(map.Count == 0)	break;

				KeyValuePair<DefensiveUnitRef, int> pair;
				if (!map.TryGetValue(GetTemplateRef(unitRef).enemyClass, out pair)) continue;
				
				if (unitRef.level != pair.Value) continue;
				_cachedSpecialists.Add(pair.Key.id, unitRef);
				// Removing the class keeps only the first matching entry in reference order. For
				// example, with ai_level 5, the first class-matching entry at level 5 is cached,
				// and any later level-5 entries of that class are skipped.
				map.Remove(GetTemplateRef(unitRef).enemyClass);
			}
		}

		public DefensiveUnitTemplateRef GetTemplateRef(DefensiveUnitRef unitRef)
		{
			return GetTemplateRef(unitRef, IsElite);
		}

		/// <summary>
		/// Elite missions read stats and classes from the elite template.
		/// </summary>
		public DefensiveUnitTemplateRef GetTemplateRef(DefensiveUnitRef unitRef, bool elite)
		{
			return elite ? unitRef.elite_template_ref : unitRef.template_ref;
		}

		/// <summary>
		/// Stats come from the cached specialist replacement when one exists for this unit id;
		/// otherwise they come from the unit itself. The replacement must be a GuardRef for the
		/// cast to work.
		/// </summary>
		public GuardInitialData GetGuardInitialData(GuardRef unitRef, GuardTemplateRef guardTemplateRef, bool elite)
		{
			Dictionary<string, DefensiveUnitRef> specialists = GetEnemySpecialists();

			DefensiveUnitRef specialistRef;
			if (specialists == null || !specialists.TryGetValue(unitRef.id, out specialistRef))
			{
				specialistRef = unitRef;
			}

			GuardRef fieldRef = specialistRef as GuardRef;
			// Null outside invasions. In an invasion, a robot guard of the same class supplies the
			// shield settings and forces the shield on.
			GuardRef overrideRef = FindOverrideUnitInInvasion(guardTemplateRef.enemyClass);
			
			GuardInitialData data = new GuardInitialData();
			data.Level = fieldRef.level;
		    data.Health = elite ? fieldRef.health_elite : fieldRef.health;
			data.Damage = elite ? fieldRef.damage_value_elite : fieldRef.damage_value;
		    data.DamageThroughCover = elite ? fieldRef.cover_damage_value_elite : fieldRef.cover_damage_value;
			data.WithShield = overrideRef == null ? guardTemplateRef.with_shield : true;
			// Without an override, the shield values come from unitRef, the unit as placed, not
			// from the specialist that supplied the stats.
			data.RobotShieldCapacity = overrideRef == null ? unitRef.robot_shield_capacity : overrideRef.robot_shield_capacity;
			data.RobotShieldRecoveryDelaySec = overrideRef == null ? unitRef.robot_shield_recovery_delay_sec : overrideRef.robot_shield_recovery_delay_sec;
			data.RobotShieldRecoveryBaseN = overrideRef == null ? unitRef.robot_shield_recovery_base_n : overrideRef.robot_shield_recovery_base_n;
			return data;
		}
		
		/// <summary>
		/// Returns null for anything that is not a guard. Invasions take the ability from the
		/// override robot, which may also be null. Other modes map a few enemy classes to fixed
		/// defaults and otherwise use the template's own ability.
		/// </summary>
		public AbilityRef FindAbilityForUnit(DefensiveUnitRef unitRef, DefensiveUnitTemplateRef templateRef)
		{
			GuardRef enemyRef = unitRef as GuardRef;
			if (enemyRef == null) return null;

			GuardTemplateRef guardTemplateRef = templateRef as GuardTemplateRef;

			if (IsInvasionMission)
			{
				return FindAbilityForUnitInInvasion(guardTemplateRef.enemyClass);
			}

			switch ((string)guardTemplateRef.enemyClass)
			{
				case "recruit":
					return Env.play.playConsts.defaultRecruitAbility;
				case "armored_sg":
				case "armored_mg":
					return Env.play.playConsts.defaultArmoredAbility;
				case "mercenary":
					return Env.play.playConsts.defaultMercenaryAbility;
				case "sniper":
					return Env.play.playConsts.defaultSniperAbility;
				case "rocket_elite":
					return Env.play.playConsts.defaultRocketeerAbility;
				case "juggernaut":
					return Env.play.playConsts.defaultJuggernautAbility;
				default:
					return guardTemplateRef.ability_ref;
			}
		}

		/// <summary>
		/// Like GetGuardInitialData, but elite status comes from IsElite, and every shield value
		/// comes from the resolved specialist or unit.
		/// </summary>
		public SentryGunInitialData GetSentryGunInitialData(SentryGunRef unitRef)
		{
			Dictionary<string, DefensiveUnitRef> specialists = GetEnemySpecialists();

			DefensiveUnitRef specialistRef;
			if (specialists == null || !specialists.TryGetValue(unitRef.id, out specialistRef))
			{
				specialistRef = unitRef;
			}

			SentryGunRef fieldRef = specialistRef as SentryGunRef;
			SentryGunTemplateRef templateRef = fieldRef.template_ref as SentryGunTemplateRef;

			SentryGunInitialData data = new SentryGunInitialData();
			data.Level = fieldRef.level;
			data.Health = IsElite ? fieldRef.health_elite : fieldRef.health;
			data.Damage = IsElite ? fieldRef.damage_value_elite : fieldRef.damage_value;
			data.DamageThroughCover = IsElite ? fieldRef.damage_through_cover_elite : fieldRef.damage_through_cover;
			data.DamageReduced = IsElite ? fieldRef.damage_reduced_elite : fieldRef.damage_reduced;
			data.WithShield = templateRef.with_shield;
			data.RobotShieldCapacity = fieldRef.robot_shield_capacity;
			data.RobotShieldRecoveryDelaySec = fieldRef.robot_shield_recovery_delay_sec;
			data.RobotShieldRecoveryBaseN = fieldRef.robot_shield_recovery_base_n;
			return data;
		}
		
		/// <summary>
		/// Skips empty ids, unknown traps and traps with no effect list; each effect of the trap is
		/// added at the same trap level.
		/// </summary>
		private void AddTrapEffects(string trapId, int trapLevel)
		{
			if (string.IsNullOrEmpty(trapId)) return;
			
			TrapRef trapRef = Env.play.reference.Find<TrapRef>(trapId);
			if (trapRef == null || trapRef.gameplayEffects == null) return;
			
			for (int i=0; i<trapRef.gameplayEffects.Count; i++)
			{
				AddGameplayEffect(trapRef.gameplayEffects[i], trapLevel, false);
			}
		}
		
		/// <summary>
		/// Every id from the personal-rules contribution list is added at the given level. A level
		/// of 0 or below adds nothing, so an opponent with no contribution contributes no enemy
		/// effects.
		/// </summary>
		void AddPersonalContributionEffects(int level, bool enemyEffect)
		{
			List<string> effectIds = (Env.play.rules.GetPersonalRules() as ClientPersonalRules).GetGameplayEffectsFromContribution();
			if (effectIds.Count == 0 || level <= 0) return;
			
			for (int i=0; i<effectIds.Count; i++)
			{
				AddGameplayEffect(effectIds[i], level, enemyEffect);
			}
		}
		
		/// <summary>
		/// Same pattern as AddPersonalContributionEffects, using the clan perk effect ids.
		/// </summary>
		void AddClanPerksEffects(int level, bool enemyEffect)
		{
			List<string> effectIds = Env.clan.rules.GetGameplayEffectsFromPerks();
			if (effectIds.Count == 0 || level <= 0) return;
		
			for (int i=0; i<effectIds.Count; i++)
			{
				AddGameplayEffect(effectIds[i], level, enemyEffect);
			}
		}
		
		/// <summary>
		/// Unknown ids resolve to null through Find and are dropped by the overload below.
		/// </summary>
		void AddGameplayEffect(String effectId, int effectLevel, bool enemyEffect)
		{
			if (string.IsNullOrEmpty(effectId)) return;
			GameplayEffectRef effect = Env.play.reference.Find<GameplayEffectRef>(effectId);
			AddGameplayEffect(effect, effectLevel, enemyEffect);
		}

		void AddGameplayEffect(GameplayEffectRef effect, int effectLevel, bool enemyEffect)
		{
			if (effect == null)	return;

			// The target list must have been created by the factory; the enemy list is used only
			// when enemyEffect is true.
			List<GameplayEffect> effects = enemyEffect ? enemyEffects : playerEffects;
			effects.Add(new GameplayEffect(effect, effectLevel));
		}

		/// <summary>
		/// The mission takes its rooms and intro from the base's room set, and its AI and
		/// sentry-gun levels from the base. In duels, these levels are what GetEnemyLevel returns.
		/// </summary>
		static MissionRef CreateMissionRefFromBase(BaseDescriptor baseDesc)
		{
			BaseRoomSetRef roomSetRef = Env.play.reference.Get<BaseRoomSetRef>(baseDesc.RoomSetId);
			MissionRef mr = CreateFromPVPData(roomSetRef);
			mr.ai_level = baseDesc.ai_level;
			mr.sentry_gun_level = baseDesc.sentry_gun_level;

			return mr;
		}

		static MissionRef CreateMissionRefFromIds(List<string> roomIds)
		{
			return CreateFromIDsData(roomIds);
		}

		/// <summary>
		/// Builds a mission with one wave set per room id and a fixed sniper, assault, knife and
		/// rocket loadout. Chapter, location and rewards are borrowed from the first mission that
		/// contains a wave set for the first room.
		/// </summary>
		static MissionRef CreateFromIDsData(List<string> roomIds)
		{
			MissionRef mr = new MissionRef();
			mr.room_wave_sets = new List<RoomWaveSetRef>();

			List<RoomWaveSetRef> missionsRT = new List<RoomWaveSetRef>();

			foreach (string roomId in roomIds)
			{
				RoomWaveSetRef missionRT = new RoomWaveSetRef();
				missionRT.id = roomId + "CHEAT_TEST";
				missionRT.Room = roomId;
				missionRT.Weapon1 = WeaponType.Sniper;
				missionRT.Weapon2 = WeaponType.Assault;
				missionRT.Consumable1 = CountableItemType.knife;
				missionRT.Consumable2 = CountableItemType.law_rocket;
				missionsRT.Add(missionRT);
			}

			RoomWaveSetRef analogWaveSetRef = Env.play.reference.GetAll<RoomWaveSetRef>().Find(m => m.Room == roomIds[0]);
			if (analogWaveSetRef != null)
			{
				MissionRef analogMission = Env.play.reference.GetAll<MissionRef>().Find(m => m.room_wave_set_ids != null && m.room_wave_set_ids.Contains(analogWaveSetRef.id));
				if (analogMission != null)
				{
					mr.chapter_id = analogMission.chapter_id;
					mr.location_id = analogMission.location_id;
					mr.reward_id_win = analogMission.reward_id_win;
					mr.reward_id_lose = analogMission.reward_id_lose;

					// Runs only when such a mission was found, after the copied ids are set.
					mr.CacheReference(Env.play.reference);
				}
			}

			// The generated wave sets are appended last, after the lookup.
			mr.room_wave_sets.AddRange(missionsRT);

			return mr;
		}

		static MissionRef CreateFromPVPData(BaseRoomSetRef baseRoomSet)
		{
			MissionRef mr = new MissionRef();
			// The room set's list is assigned, not copied, so the mission and the base room set
			// share one list.
			mr.room_wave_sets = baseRoomSet.roomSets;
			mr.intro_cut_scene = baseRoomSet.intro_cut_scene;

			return mr;
		}



		/// <summary>
		/// The invasion levels are stored in private fields, and GetEnemyLevel and
		/// FindOverrideUnitInInvasion read them in place of the mission ref's levels.
		/// </summary>
		public static MissionDescriptor CreateInvasionMission(MissionRef missionRef, int invasion_ai_level, int invasion_sg_level, int invasion_robot_level)
		{
			MissionDescriptor descriptor = new MissionDescriptor();
			descriptor.IsInvasionMission = true;
			descriptor.Ref = missionRef;
			descriptor.DroneRef = null;
			descriptor._invasionAILevel = invasion_ai_level;
			descriptor._invasionSGLevel = invasion_sg_level;
			descriptor._invasionRobotLevel = invasion_robot_level;
			descriptor.enemyEffects = new List<GameplayEffect>();
			descriptor.playerEffects = new List<GameplayEffect>();
			descriptor.AddPersonalContributionEffects(descriptor.personalContributionLevel, false);
			descriptor.AddClanPerksEffects(descriptor.clanLevel, false);

			return descriptor;
		}
		/// <summary>
		/// Also used as the explosives level in GetEnemyLevel.
		/// </summary>
		int _invasionAILevel;
		int _invasionSGLevel;
		/// <summary>
		/// Evolve index used to pick the override robot's guard.
		/// </summary>
		int _invasionRobotLevel;

		public bool IsInvasionMission { get; private set; }

		public AbilityRef FindAbilityForUnitInInvasion(InternedString enemyClass)
		{
			if (!IsInvasionMission) return null;

			GuardRef overrideRef = FindOverrideUnitInInvasion(enemyClass);
			if (overrideRef == null)
				return null;

			return (overrideRef.template_ref as GuardTemplateRef).ability_ref;
		}

		/// <summary>
		/// Finds the first robot whose first evolve guard has this enemy class, then takes the
		/// evolve at the invasion robot level, capped at the last index. For example, a robot with
		/// 3 evolves and level 5 uses index 2.
		/// </summary>
		GuardRef FindOverrideUnitInInvasion(InternedString enemyClass)
		{
			if (!IsInvasionMission) return null;

			List<RobotRef> guards = Env.play.reference.GetAll<RobotRef>();
			RobotRef overrideRef = guards.Find(r => r.robotEvolves[0].guardRef.template_ref.enemyClass == enemyClass);
			if (overrideRef == null) return null;

			int robotLevel = _invasionRobotLevel;
			if (robotLevel > overrideRef.robotEvolves.Count - 1)
				robotLevel = overrideRef.robotEvolves.Count - 1;
			GuardRef overrideRobotRef = overrideRef.robotEvolves[robotLevel].guardRef;
			return overrideRobotRef;
		}
	}
}
