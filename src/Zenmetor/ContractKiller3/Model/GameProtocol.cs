/*
 * Defines reference-data entity types, nearly all deriving from EntityRef, for missions, room wave
 * sets, bots, drops, PVP events and rewards, appearances, skins, player levels, game state and
 * rewards. Most are plain field holders filled from loaded data. Several override CacheReference,
 * which calls the base first and then uses the IReference to turn stored id strings into linked
 * entity objects, or parses comma-separated and converted-list strings into collections. Derived
 * lists such as rewards, currencies and parsed game-state arrays stay unset or empty until
 * CacheReference has run, and any sorting of them happens inside it.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class MissionsSetRef : EntityRef, IAlwaysAddableRef, IOverridableRef
	{
		public System.Collections.Generic.List<MissionRef> missions { get; private set; }

		public MissionsSetRef()
		{
		}

		/// <summary>
		/// Rebuilds missions from scratch each call: every MissionRef known to the inherited
		/// reference whose missions_set_id equals this set's id, then sorted with MissionRef's own
		/// comparison. The inherited reference must already be available, and missions stays null
		/// until the first call.
		/// </summary>
		public void Refresh()
		{
			missions = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(reference.GetAll<MissionRef>(), (MissionRef m) => m.missions_set_id == id));
			missions.Sort();
		}
	}

	public class RoomWaveSetRef : EntityRef
	{
		/// <summary>
		/// Treats two wave sets as equal when room, node set, both weapons and both consumables all
		/// match, ignoring every other field.
		/// </summary>
		public class EqualityComparer : System.Collections.Generic.IEqualityComparer<RoomWaveSetRef>
		{
			public EqualityComparer()
			{
			}
			public bool Equals(RoomWaveSetRef a, RoomWaveSetRef b)
			{
				return a.Weapon1 == b.Weapon1 && a.Weapon2 == b.Weapon2 && a.Consumable1 == b.Consumable1 && a.Consumable2 == b.Consumable2 && a.Room == b.Room && a.NodeSet == b.NodeSet;
			}

			/// <summary>
			/// Folds the six compared fields together with multiply-by-397-then-XOR; a null NodeSet
			/// contributes 0. Equal fields always give equal hashes, and overflow simply wraps
			/// because C# arithmetic is unchecked by default.
			/// </summary>
			public int GetHashCode(RoomWaveSetRef rws)
			{
				int hashCode = rws.Room.GetHashCode();
				hashCode = hashCode * 397 ^ ((rws.NodeSet != null) ? rws.NodeSet.GetHashCode() : 0);
				hashCode = hashCode * 397 ^ (int)rws.Weapon1;
				hashCode = hashCode * 397 ^ (int)rws.Weapon2;
				hashCode = hashCode * 397 ^ (int)rws.Consumable1;
				return hashCode * 397 ^ (int)rws.Consumable2;
			}
		}

		public enum RoomSetType
		{
			ShortRange,
			LongRange
		}

		/// <summary>
		/// Stateless, so one shared instance serves every caller.
		/// </summary>
		public static RoomWaveSetRef.EqualityComparer Comparer = new RoomWaveSetRef.EqualityComparer();

		public Zenmetor.StringInterning.InternedString Room;
		public string NodeSet;
		public WeaponType Weapon1;
		public WeaponType Weapon2;
		public CountableItemType Consumable1;
		public CountableItemType Consumable2;

		/// <summary>
		/// Always returns two entries, even when both weapons are the same type.
		/// </summary>
		public WeaponType[] GetAvailableWeapons()
		{
			return new WeaponType[]
			{
				Weapon1,
				Weapon2
			};
		}

		/// <summary>
		/// Drops the duplicate when both slots hold the same type, so Consumable1 = Consumable2 = X
		/// gives [X], while X and Y gives [X, Y].
		/// </summary>
		public CountableItemType[] GetAvailableConsumables()
		{
			if (Consumable1 == Consumable2)
			{
				return new CountableItemType[]
				{
					Consumable1
				};
			}
			return new CountableItemType[]
			{
				Consumable1,
				Consumable2
			};
		}

		/// <summary>
		/// Decided by Weapon1 alone: Assault gives ShortRange, any other type gives LongRange, and
		/// Weapon2 is not looked at.
		/// </summary>
		public RoomWaveSetRef.RoomSetType GetRoomSetType()
		{
			if (Weapon1 == WeaponType.Assault)
			{
				return RoomWaveSetRef.RoomSetType.ShortRange;
			}
			return RoomWaveSetRef.RoomSetType.LongRange;
		}

		public RoomWaveSetRef()
		{
		}
	}

	public class BotRef : EntityRef
	{
		public const int tcSupply = 0;

		public const int AP = 0;

		public string name;

		public int VP;

		public int score;

		public string room_set_id;

		public string unit_set_id;

		public int tcVault;

		public System.Collections.Generic.List<string> weapons;

		public System.Collections.Generic.List<string> weapon_upgrades;

		public System.Collections.Generic.List<string> base_upgrades;

		public BotRef()
		{
		}
	}

	public class ChallengeRefillRef : EntityRef, IAlwaysAddableRef
	{
		public ChallengeRefillRef()
		{
		}
	}

	public class ChallengeRewardsRef : EntityRef
	{
		public float base_tier
		{
			get;
			set;
		}

		public string dropGroup_id
		{
			get;
			set;
		}

		public ChallengeRewardsRef()
		{
		}

		/// <summary>
		/// Passes the stored field as the default to the inherited GetOverrideOrDefault under the
		/// key "dropGroup_id"; PVPDropRef does the same.
		/// </summary>
		public string Get_dropGroup_id()
		{
			return base.GetOverrideOrDefault<string>("dropGroup_id", this.dropGroup_id);
		}
	}

	public class PVPDropRef : EntityRef, ITierRef
	{
		public float tier
		{
			get;
			set;
		}

		public string dropGroup_id
		{
			get;
			set;
		}

		public PVPDropRef()
		{
		}

		public string Get_dropGroup_id()
		{
			return base.GetOverrideOrDefault<string>("dropGroup_id", this.dropGroup_id);
		}
	}

	public class PVPWalledGardenBotRef : MissionRef
	{
		public int order;

		public System.Collections.Generic.List<string> names;

		public int level;

		public int VP;

		public string room_set_id;

		public string unit_set_id;

		public int power;

		public PVPWalledGardenBotRef()
		{
		}

		/// <summary>
		/// Empty overrides replace MissionRef's behaviour without calling the base, so caching and
		/// refreshing do nothing for this type.
		/// </summary>
		protected override void CacheCommonData()
		{
		}

		public override void Refresh()
		{
		}
	}

	public class StaticBotRef : EntityRef
	{
		public string name;

		public StaticBotRef()
		{
		}
	}

	public class BoostRef : EntityRef, IAlwaysAddableRef, ICountableRef
	{
		public CurveRef boostsBonusesCurve { get; private set; }

		public string curveId;

		public BoostRef()
		{
		}

		public override void CacheReference(IReference ireference)
		{
			base.CacheReference(ireference);
			// curveId is converted to an InternedString for the lookup, and the result is held in
			// boostsBonusesCurve.
			this.boostsBonusesCurve = ireference.Get<CurveRef>((Zenmetor.StringInterning.InternedString)this.curveId);
		}
	}

	public class PVPEventBracketRef : EntityRef
	{
		public System.Collections.Generic.List<PVPEventRewardRef> rewards = new System.Collections.Generic.List<PVPEventRewardRef>();

		public int minVP;

		public float minSpentMoney;

		public int minAPInParentEvent;

		public string parentEventID;

		public string specialEventID;

		public Zenmetor.StringInterning.InternedString leagueId;

		public System.Collections.Generic.List<Zenmetor.StringInterning.InternedString> reward_ids;

		public PVPEventBracketRef()
		{
		}

		public override void CacheReference(IReference ireference)
		{
			base.CacheReference(ireference);
			// Ids that Find cannot resolve are skipped; resolved rewards are appended in id order
			// and sorted afterwards.
			for (int i = 0; i < this.reward_ids.Count; i++)
			{
				Zenmetor.StringInterning.InternedString id = this.reward_ids[i];
				PVPEventRewardRef reward = ireference.Find<PVPEventRewardRef>(id);
				if (reward != null)
				{
					this.rewards.Add(reward);
				}
			}
			this.rewards.Sort(new System.Comparison<PVPEventRewardRef>(PVPEventBracketRef.CompareByScoreThenPlace));
		}

		/// <summary>
		/// Higher score sorts first: scores 100 and 50 put 100 ahead. When both scores are 0, the
		/// smaller place_from sorts first, so places 3 and 1 put 1 ahead. Every other case returns
		/// -1.
		/// </summary>
		private static int CompareByScoreThenPlace(PVPEventRewardRef x, PVPEventRewardRef y)
		{
			if (x.score < y.score)
			{
				return 1;
			}
			if (x.score == 0L && y.score == 0L && x.place_from > y.place_from)
			{
				return 1;
			}
			return -1;
		}
	}

	public class PVPEventLeagueRef : EntityRef, ILocRef
	{
		[LocalizableField]
		public string lid
		{
			get;
			set;
		}

		public string icon_path;

		public int priority;

		public PVPEventLeagueRef()
		{
		}
	}

	public class PVPEventRef : EntityRef, ILocRef
	{
		public System.Collections.Generic.List<int> ap_win;

		public int ap_lose;

		public System.Collections.Generic.List<PVPEventRewardRef> rewards = new System.Collections.Generic.List<PVPEventRewardRef>();

		public System.Collections.Generic.List<PVPEventRewardRef> clanRewards = new System.Collections.Generic.List<PVPEventRewardRef>();

		public System.Collections.Generic.List<Zenmetor.StringInterning.InternedString> reward_ids;

		public System.Collections.Generic.List<Zenmetor.StringInterning.InternedString> clan_reward_ids;

		public EventType eventType;

		public string rules_prefab;

		[LocalizableField]
		public string lid
		{
			get;
			set;
		}

		[LocalizableField]
		public string lid_rules_title;

		public string clan_rules_prefab;

		[LocalizableField]
		public string lid_clan
		{
			get;
			set;
		}

		[LocalizableField]
		public string clan_lid_rules_title;

		public Zenmetor.StringInterning.InternedString facebook_win_story_id;

		public Zenmetor.StringInterning.InternedString facebook_win_streak_story_id;

		public FacebookShareRef facebookWinStory;

		public FacebookShareRef facebookWinStreakStory;

		public Zenmetor.StringInterning.InternedString invasion_bot_id;

		public InvasionBotRef invasionBotRef;

		public PVPEventRef()
		{
		}

		public override void CacheReference(IReference ireference)
		{
			base.CacheReference(ireference);
			// reward_ids and clan_reward_ids may each be null; in that case the matching list
			// stays empty but is still sorted.
			if (this.reward_ids != null)
			{
				for (int i = 0; i < this.reward_ids.Count; i++)
				{
					Zenmetor.StringInterning.InternedString id = this.reward_ids[i];
					PVPEventRewardRef reward = ireference.Find<PVPEventRewardRef>(id);
					if (reward != null)
					{
						this.rewards.Add(reward);
					}
				}
			}
			// Regular rewards use the score-then-place order, while clan rewards use place order
			// only.
			this.rewards.Sort(new System.Comparison<PVPEventRewardRef>(PVPEventRef.CompareByScoreThenPlace));
			if (this.clan_reward_ids != null)
			{
				for (int j = 0; j < this.clan_reward_ids.Count; j++)
				{
					Zenmetor.StringInterning.InternedString clanRewardId = this.clan_reward_ids[j];
					PVPEventRewardRef clanReward = ireference.Find<PVPEventRewardRef>(clanRewardId);
					if (clanReward != null)
					{
						this.clanRewards.Add(clanReward);
					}
				}
			}
			this.clanRewards.Sort(new System.Comparison<PVPEventRewardRef>(PVPEventRef.CompareByPlace));
			// The share stories and the invasion bot are optional and are only looked up when
			// their id is set; otherwise the linked field stays null.
			if (!Zenmetor.StringInterning.InternedString.IsNullOrEmpty(this.facebook_win_story_id))
			{
				this.facebookWinStory = ireference.Find<FacebookShareRef>(this.facebook_win_story_id);
			}
			if (!Zenmetor.StringInterning.InternedString.IsNullOrEmpty(this.facebook_win_streak_story_id))
			{
				this.facebookWinStreakStory = ireference.Find<FacebookShareRef>(this.facebook_win_streak_story_id);
			}
			if (!Zenmetor.StringInterning.InternedString.IsNullOrEmpty(this.invasion_bot_id))
			{
				this.invasionBotRef = ireference.Get<InvasionBotRef>(this.invasion_bot_id);
			}
		}

		private static int CompareByScoreThenPlace(PVPEventRewardRef x, PVPEventRewardRef y)
		{
			if (x.score < y.score)
			{
				return 1;
			}
			if (x.score == 0L && y.score == 0L && x.place_from > y.place_from)
			{
				return 1;
			}
			return -1;
		}

		/// <summary>
		/// Ascending place_from, so places 5 and 1 put 1 first; equal places return -1.
		/// </summary>
		private static int CompareByPlace(PVPEventRewardRef x, PVPEventRewardRef y)
		{
			if (x.place_from <= y.place_from)
			{
				return -1;
			}
			return 1;
		}
	}

	public class PVPEventRewardRef : PlacedRewardRef
	{
		/// <summary>
		/// Compared against 0L by the sorting rules in PVPEventRef and PVPEventBracketRef.
		/// </summary>
		public long score;

		public float progress;

		public System.Collections.Generic.List<string> event_tags = new System.Collections.Generic.List<string>();

		public PVPEventRewardRef()
		{
		}
	}

	public class ArmorRef : EntityRef, IAlwaysAddableRef
	{
		public float damage_reduction;

		public int durability;

		public ArmorRef()
		{
		}
	}

	public class BaseParameterRef : EntityRef, ILocRef
	{
		[LocalizableField]
		public string lid
		{
			get;
			set;
		}

		public BaseParameterRef()
		{
		}
	}

	public class BodyPartsSetRef : EntityRef
	{
		public System.Collections.Generic.List<string> parts_prefabs;

		public BodyPartsSetRef()
		{
		}
	}

	public class CategoryRef : EntityRef, ILocRef
	{
		[LocalizableField]
		public string lid
		{
			get;
			set;
		}

		[LocalizableField]
		public string lid_description;

		[LocalizableField]
		public string lid_higher_power_required;

		public bool in_store;

		public string icon_path;

		public CategoryRef()
		{
		}
	}

	public class ChaseItemsRef : EntityRef
	{
		public System.Collections.Generic.List<ScoreRewardRef> rewards = new System.Collections.Generic.List<ScoreRewardRef>();

		public System.Collections.Generic.List<string> rewardsList;

		public ChaseItemsRef()
		{
		}

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			// Every id in rewardsList is resolved with Get; after that the rewards are sorted by
			// ascending score, so scores 50, 10, 100 end up as 10, 50, 100.
			for (int i = 0; i < this.rewardsList.Count; i++)
			{
				this.rewards.Add(iReference.Get<ScoreRewardRef>((Zenmetor.StringInterning.InternedString)this.rewardsList[i]));
			}
			this.rewards.Sort(delegate(ScoreRewardRef a, ScoreRewardRef b)
			{
				return a.score.CompareTo(b.score);
			});
		}
	}

	public class DroneAppearanceRef : EntityRef, IMultiplePacksRef
	{
		public string enemy_appearance_tag;

		public string navmesh_id;

		public string prefab_id;

		public System.Collections.Generic.List<Zenmetor.StringInterning.InternedString> pack_id { get; set; }

		public DroneAppearanceRef()
		{
		}
	}

	public class Bodyparts
	{
		public string Head;

		public string Body;

		public string Legs;

		public Bodyparts()
		{
		}
	}

	public class EnemyAppearanceRef : EntityRef, IMultiplePacksRef
	{
		public System.Collections.Generic.List<Zenmetor.StringInterning.InternedString> pack_id { get; set; }

		public string enemy_appearance_tag;

		public string navmesh_id;

		public Zenmetor.StringInterning.InternedString chapter_id;

		public string heads_set_id;

		public string bodies_set_id;

		public string legs_set_id;

		public EnemyAppearanceRef()
		{
		}

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(this.reference);
			// Empty ids are turned into nulls, so an empty value and a missing one look the same
			// afterwards.
			EnemyAppearanceRef.MakeNullIfEmpty(ref this.navmesh_id);
			EnemyAppearanceRef.MakeNullIfEmpty(ref this.chapter_id);
		}

		/// <summary>
		/// An empty string becomes null; null and non-empty strings are left as they are.
		/// </summary>
		private static void MakeNullIfEmpty(ref string s)
		{
			if (s != null && s.Length == 0)
			{
				s = null;
			}
		}

		/// <summary>
		/// Turns InternedString.Empty into InternedString.Null.
		/// </summary>
		private static void MakeNullIfEmpty(ref Zenmetor.StringInterning.InternedString s)
		{
			if (s == Zenmetor.StringInterning.InternedString.Empty)
			{
				s = Zenmetor.StringInterning.InternedString.Null;
			}
		}
	}

	public class EnergyRef : EntityRef, IAlwaysAddableRef, ICountableRef
	{
		public int restored_energy_count;

		public EnergyRef()
		{
		}
	}

	public class GameStateRef : EntityRef
	{
		public System.Collections.Generic.List<CurrencyAmount> currencies;

		[ConvertedList(typeof(CurrencyAmount))]
		public string convertedList;

		public int xp;

		public int level;

		public int level_percent;

		public int pvp_energy;

		public int supply_count;

		public string base_unit_set;

		public string weapons;

		public string weapon_upgrades;

		public string body_skins;

		public string consumables;

		public string completed_missions;

		public string tutorial_step;

		private string[] _weapons;

		private string[] _bodySkins;

		private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> _weaponUpgrades;

		private System.Collections.Generic.Dictionary<string, int> _consumables;

		private string[] _completedMissions;

		public GameStateRef()
		{
		}

		/// <summary>
		/// The GameStateRef getters return the parsed fields, which stay null until CacheReference
		/// has run.
		/// </summary>
		public System.Collections.Generic.IEnumerable<string> GetWeapons()
		{
			return this._weapons;
		}

		public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetWeaponUpgrades()
		{
			return this._weaponUpgrades;
		}

		public System.Collections.Generic.IEnumerable<string> GetConsumables()
		{
			return this._consumables.Keys;
		}

		public System.Collections.Generic.IEnumerable<string> GetBodySkins()
		{
			return this._bodySkins;
		}

		public System.Collections.Generic.IEnumerable<string> GetCompletedMissions()
		{
			return this._completedMissions;
		}

		/// <summary>
		/// A consumable that is not present gives 0, because TryGetValue leaves the result at its
		/// default on a miss.
		/// </summary>
		public int GetConsumableCount(string consumable)
		{
			int result = 0;
			this._consumables.TryGetValue(consumable, out result);
			return result;
		}

		public override void CacheReference(IReference ireference)
		{
			base.CacheReference(ireference);
			// The raw converted-list string is parsed into currencies and then cleared. The Cache
			// methods that follow each parse one raw string field on its own.
			this.currencies = RefUtils.ReadAll<CurrencyAmount>(this.convertedList);
			this.convertedList = null;
			this.CacheWeapons();
			this.CacheWeaponUpgrades();
			this.CacheConsumables();
			this.CacheSkins();
			this.CacheCompletedMissions();
		}

		private void CacheWeapons()
		{
			// Set before parsing so that a null field or an exception still leaves an empty array.
			// Empty entries are dropped, so "a,,b" gives [a, b].
			this._weapons = new string[0];
			try
			{
				if (this.weapons != null)
				{
					this._weapons = this.weapons.Split(new char[]
					{
						','
					}, System.StringSplitOptions.RemoveEmptyEntries);
				}
			}
			catch (System.Exception)
			{
			}
		}

		private void CacheSkins()
		{
			this._bodySkins = new string[0];
			try
			{
				if (this.body_skins != null)
				{
					this._bodySkins = this.body_skins.Split(new char[]
					{
						','
					}, System.StringSplitOptions.RemoveEmptyEntries);
				}
			}
			catch (System.Exception)
			{
			}
		}

		private void CacheWeaponUpgrades()
		{
			// Entries are separated by ';' and each one is "weapon,upgrade":
			// "rifle,scope;rifle,ammo" gives rifle mapped to [scope, ammo]. An entry without a
			// comma throws after its weapon key may already have been added with an empty list.
			// The exception is swallowed, so later entries are lost but earlier ones are kept.
			this._weaponUpgrades = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
			try
			{
				if (this.weapon_upgrades != null)
				{
					string[] pairs = this.weapon_upgrades.Split(new char[]
					{
						';'
					}, System.StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < pairs.Length; i++)
					{
						string pair = pairs[i];
						string[] weaponAndUpgrade = pair.Split(new char[]
						{
							','
						});
						System.Collections.Generic.List<string> upgrades;
						if (!this._weaponUpgrades.TryGetValue(weaponAndUpgrade[0], out upgrades))
						{
							upgrades = new System.Collections.Generic.List<string>();
							this._weaponUpgrades.Add(weaponAndUpgrade[0], upgrades);
						}
						upgrades.Add(weaponAndUpgrade[1]);
					}
				}
			}
			catch (System.Exception)
			{
			}
		}

		private void CacheConsumables()
		{
			// Entries look like "name=count": "a=3,b=5" gives {a:3, b:5}. A repeated name or a
			// count that is not a number makes Add or int.Parse throw. That stops parsing and
			// keeps only the entries read so far.
			this._consumables = new System.Collections.Generic.Dictionary<string, int>();
			try
			{
				if (this.consumables != null)
				{
					string[] entries = this.consumables.Split(new char[]
					{
						','
					}, System.StringSplitOptions.RemoveEmptyEntries);
					for (int i = 0; i < entries.Length; i++)
					{
						string entry = entries[i];
						string[] nameAndCount = entry.Split(new char[]
						{
							'='
						});
						this._consumables.Add(nameAndCount[0], int.Parse(nameAndCount[1]));
					}
				}
			}
			catch (System.Exception)
			{
			}
		}

		private void CacheCompletedMissions()
		{
			this._completedMissions = new string[0];
			try
			{
				if (this.completed_missions != null)
				{
					this._completedMissions = this.completed_missions.Split(new char[]
					{
						','
					}, System.StringSplitOptions.RemoveEmptyEntries);
				}
			}
			catch (System.Exception)
			{
			}
		}
	}

	public class PersonalContributionLevelRef : EntityRef, ILevelRef, ILocRef
	{
		public int level
		{
			get;
			set;
		}

		public long xp_req;

		public int maxBridgesCount;

		[LocalizableField]
		public string lid
		{
			get;
			set;
		}

		public PersonalContributionLevelRef()
		{
		}
	}

	public class PlacedRewardRef : RewardRef
	{
		public long place_from;

		public long place_to;

		public PlacedRewardRef()
		{
		}

		public override void CacheReference(IReference ireference)
		{
			base.CacheReference(ireference);
		}
	}

	public class PlayerBodySkinRef : EntityRef, IPackRef
	{
		public Zenmetor.StringInterning.InternedString pack_id { get; set; }

		public Zenmetor.StringInterning.InternedString profile_pack_id { get; set; }

		public VoiceoverRef voiceover { get; private set; }

		public string carcassPrefab;

		public string rendererPrefab;

		public string handsPrefab;

		public string spvpOppCarcassPrefab;

		public bool modelInLanding;

		public string landingModelPrefab;

		public string landingIconPrefab;

		public string storeBannerPrefab;

		public string mmIconPrefab;

		public string profileIconPrefab;

		[ConvertedList(typeof(PlayerBodySkinRef.CutsceneSettings))]
		public string convertedList;

		[LocalizableField]
		public string lid_description;

		public Zenmetor.StringInterning.InternedString skinAppearance;

		public string skinAsOpponentIconPrefab;

		public Zenmetor.StringInterning.InternedString voiceoverId;

		public System.Collections.Generic.List<PlayerBodySkinRef.CutsceneSettings> cutscenesMap;

		public PlayerBodySkinRef()
		{
		}

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);
			// The skin's cutscene settings are parsed from convertedList. voiceover stays null
			// when voiceoverId is null or empty, and is looked up with Get otherwise.
			this.cutscenesMap = RefUtils.ReadAll<PlayerBodySkinRef.CutsceneSettings>(this.convertedList);
			this.voiceover = (Zenmetor.StringInterning.InternedString.IsNullOrEmpty(this.voiceoverId) ? null : reference.Get<VoiceoverRef>(this.voiceoverId));
		}

		public class CutsceneSettings
		{
			public string type_tag;

			public string settings_tag;

			public CutsceneSettings()
			{
			}
		}
	}

	public class PlayerLevelRef : EntityRef
	{
		public int level_index;

		public int level_experience;

		public long level_health;

		public string level_reward_id;

		public System.Collections.Generic.List<int> pvp_find_prices;

		public bool hidden;

		public RewardRef level_reward;

		public PlayerLevelRef()
		{
		}

		/// <summary>
		/// Passes the hidden flag as the default to the inherited GetOverrideOrDefault under the
		/// key "hidden"; GetAllSorted relies on this.
		/// </summary>
		public bool Get_hidden()
		{
			return base.GetOverrideOrDefault<bool>("hidden", this.hidden);
		}

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);
			// The literal id "none" means the level has no reward, so level_reward is null; any
			// other id is resolved as a RewardRef.
			if (this.level_reward_id.Equals("none"))
			{
				this.level_reward = null;
			}
			else
			{
				this.level_reward = reference.Get<RewardRef>((Zenmetor.StringInterning.InternedString)this.level_reward_id);
			}
		}

		/// <summary>
		/// Orders levels by level_index. Anything that is not a PlayerLevelRef, null included,
		/// compares as equal.
		/// </summary>
		public override int CompareTo(EntityRef another)
		{
			PlayerLevelRef playerLevelRef = another as PlayerLevelRef;
			if (playerLevelRef == null)
			{
				return 0;
			}
			return this.level_index.CompareTo(playerLevelRef.level_index);
		}

		public static System.Collections.Generic.List<PlayerLevelRef> GetAllSorted(IReference reference)
		{
			System.Collections.Generic.List<PlayerLevelRef> all = reference.GetAll<PlayerLevelRef>();
			// Works on a new list, so removing hidden levels leaves the reference's own list
			// untouched. What remains is sorted by ascending level_index through CompareTo.
			System.Collections.Generic.List<PlayerLevelRef> list = new System.Collections.Generic.List<PlayerLevelRef>(all);
			list.RemoveAll(delegate(PlayerLevelRef l)
			{
				return l.Get_hidden();
			});
			list.Sort();
			return list;
		}
	}

	public class PlayerRef : EntityRef
	{
		public string value;

		public PlayerRef()
		{
		}

		/// <summary>
		/// Looks up the PlayerRef whose id is param and returns its value string unchanged.
		/// </summary>
		public static string GetString(IReference reference, string param)
		{
			return reference.Get<Zenmetor.ContractKiller3.Model.PlayerRef>((Zenmetor.StringInterning.InternedString)param).value;
		}

		/// <summary>
		/// Splits the value on commas without dropping empty entries, so "a,,b" gives ["a", "",
		/// "b"]. A null value makes Split throw; the exception is caught and null is returned.
		/// </summary>
		public static string[] GetList(IReference reference, string param)
		{
			string paramValue = Zenmetor.ContractKiller3.Model.PlayerRef.GetString(reference, param);
			string[] result = null;
			try
			{
				result = paramValue.Split(new char[]
				{
					','
				});
			}
			catch (System.Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Returns the parsed integer, or 0 when parsing throws: "12" gives 12, while "abc" or a
		/// null value give 0.
		/// </summary>
		public static int GetInt(IReference reference, string param)
		{
			string paramValue = Zenmetor.ContractKiller3.Model.PlayerRef.GetString(reference, param);
			int result = 0;
			try
			{
				result = int.Parse(paramValue);
			}
			catch (System.Exception)
			{
			}
			return result;
		}
	}

	public class RewardRef : EntityRef
	{
		public System.Collections.Generic.List<CurrencyAmount> currencies;

		[ConvertedList(typeof(CurrencyAmount))]
		public string convertedList;

		public int xp;

		public int vp;

		public System.Collections.Generic.List<Zenmetor.StringInterning.InternedString> store_item_ids;

		public string reward_dialog_prefab_path;

		public System.Collections.Generic.List<StoreItemRef> store_items;

		public RewardRef()
		{
		}

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);
			this.currencies = RefUtils.ReadAll<CurrencyAmount>(this.convertedList);
			this.convertedList = null;
			// store_items ends up non-null in both branches, and it is empty when there are no
			// ids. Each id is read through the dictionary indexer, so an id missing from the
			// StoreItemRef dictionary throws KeyNotFoundException.
			if (this.store_item_ids != null && this.store_item_ids.Count > 0)
			{
				this.store_items = new System.Collections.Generic.List<StoreItemRef>();
				System.Collections.Generic.Dictionary<Zenmetor.StringInterning.InternedString, EntityRef> refDict = reference.GetRefDict<StoreItemRef>();
				foreach (Zenmetor.StringInterning.InternedString storeItemId in this.store_item_ids)
				{
					this.store_items.Add((StoreItemRef)refDict[storeItemId]);
				}
			}
			else
			{
				this.store_items = new System.Collections.Generic.List<StoreItemRef>(0);
			}
		}
	}
}
