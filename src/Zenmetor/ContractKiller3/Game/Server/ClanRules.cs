#define LOGGER
#define NON_OVERLAPPING_SEGMENTS
#define LINE_OF_COMBAT
#define HEALTH_LABEL
#define HUD_CASTLE_COUNTDOWN
#define HUD_CLAN
#define WAR_STARS
#define REDUCE_STARS
#define RELEASE_MODE
#define ZIP_REPLAY_BUCKET
#define NEW_BUCKETS_TEST
#if (UNITY_IPHONE || UNITY_ANDROID) && !UNITY_EDITOR
    #undef LOGGER
    #undef ENABLE_PROFILER
#endif

using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;
using BackingStore = System.Byte;
using Bid = System.UInt64;
using BucketFileId = System.UInt64;
using BucketFolderId = System.UInt64;
using CoinsType = System.Int32;
using ContractId = System.Byte;
using CoordsType = System.Int32;
using DefenderLoseCount = System.Int32;
using Duration = System.UInt32;
using GuildFID = System.Int64;
using GuildVID = System.Int64;
using IFace = zenmetor.Telbeto.Telbeto;
using KillingsType = System.Int32;
using LevelId = System.UInt32;
using Loot = System.UInt32;
using LootType = System.UInt32;
using NocturnalOptionInt = System.UInt32;
using NukedType = System.Int32;
using Score = System.Int32;
using ServerAgeSecs = System.Int64;
using StarOptionInt = System.UInt32;
using TrapIDType = System.Byte;
using UpgradeId = System.Byte;
using WavesType = System.UInt16;
using UpdatedStates = System.Collections.Generic.Dictionary<zenmetor.Telbeto.DocumentType , zenmetor.Telbeto.TelbetoDocument>;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class ClanRules
	{
		protected readonly PlayRules _playRules;

		protected ClanWarRules _warRules = null;
		protected ClanInventoryRules _clanInventoryRules = null;

		public ClanState state { get; protected set; }

		public ClanRules(PlayRules playRules)
		{
			_playRules = playRules;
		}

		public void Init(ClanWarRules warRules, ClanInventoryRules inventoryRules)
		{
			_warRules = warRules;
			_clanInventoryRules = inventoryRules;
		}

		public ClanState CreateClan(long creation_time, string name, string description, 
		                            string announcement, ClanState.JoinType joinType, 
		                            int minLevel, long minVP, PlayerInfo currentInfo)
		{
			AssertPlayerNotInClan();

			ClanState state = ClanState.CreateEmpty(currentInfo);
			state.name = name;
			state.desc = description;
			state.ann = announcement;
			state.exp = 0;
			state.join_type = joinType;
			state.min_level = minLevel;
			state.min_vp = minVP;
			state.members_count = 1;
			state.creation_time = creation_time;
			state.clanInventory = new ClanInventoryData();
			state.version = "5.0.0";
			state.trapsState = new ClanWarTrapsState();
			state.trapsState.SetTraps(new Dictionary<string, ClanWarTrapsState.TrapsDict>());
			state.trapsState.SetDeactivationSkippedCount(new Dictionary<string, int>());
			
			ClanMapUtils.SetDefaultField(state.clanInventory, _playRules.reference);
			
			return state;
		}

		public void LeaveClan(string userId, DateTime clanLeaveTime)
		{
			AssertPlayerInClan();

			if(_warRules.GetDefenderRules().IsManagementLockedBy(userId))
			{
				_warRules.GetDefenderRules().UnlockBaseManagement();
			}

			_playRules.updateClanLeaveTime(clanLeaveTime);

			state = null;
		}

		public void JoinClan()
		{
		}

		public virtual void KickFromClan(string userId)
		{
			var member = GetMember(userId);
			if(member != null)
			{
				if(_warRules.GetDefenderRules().IsManagementLockedBy(userId))
				{
					_warRules.GetDefenderRules().UnlockBaseManagement();
				}

				state.members_count--;
				state.members.Remove(member);
			}
		}

		public void AddToClan(ClanMemberState member)
		{
			state.members_count++;
			state.members.Add(member);
			state.SortMembers();
		}

		public void ValidateMemberWithNewRank(ClanMemberState member)
		{
			if(_warRules.GetDefenderRules().IsManagementLockedBy(member.player_info.playerId) &&
			   !ICanEditClanWarBase(member))
			{
				_warRules.GetDefenderRules().UnlockBaseManagement();
			}
		}

		public ClanMemberState.Rank GetRankAfterChangeClanLeader()
		{
			return ClanMemberState.Rank.Officer;
		}

		public void SetClanMessageOfTheDay(string ann)
		{
			state.ann = ann;
		}

		public void SetClanAttributes(string desc, ClanState.JoinType joinType, int minLevel, long minVP)
		{
			state.desc = desc;
			state.join_type = joinType;
			state.min_level = minLevel;
			state.min_vp = minVP;
		}
		
		public void SetClanAttributesFromJSON(string attributes)
		{
			state.FillAttributesFromJSON(attributes);
		}
	
		public Coord AcceptJoinRequest(ClanMemberState newMember)
		{
			state.members_count++;
			state.members.Add(newMember);
			state.SortMembers();
			
			return _warRules.GetDefenderRules().AssignToFreeCell(newMember);
		}

		public void AddCurrentMemberVP(int addedVP)
		{
			GetCurrentMember().vp += addedVP;
			state.vp += addedVP;
		}

		public int GetCreateClanPrice()
		{
			return RefUtils.GetIntOrDefault(_playRules.reference, "clan_create_cost", 20);
		}

		public virtual void PayCreatedClan()
		{
			int _createClanPrice = GetCreateClanPrice();
			if(_createClanPrice > 0)
			{
				_playRules.ConsumeCurrency(_playRules.GetCurrencyRules().GetCreateClanCurrency(),
				                           _createClanPrice);
			}
		}

		public bool IsInClan()
		{
			return (state != null);
		}

		public bool IsClanLeader()
		{
			AssertPlayerInClan();
			return state.owner_info.playerId == GetCurrentPlayerInfo().playerId;
		}

		public string GetClanName()
		{
			AssertPlayerInClan();
			return state.name;
		}

		public string GetClanChannelName()
		{
			AssertPlayerInClan();
			return state.name + state.creation_time;
		}

		public ClanState GetClanState()
		{
			AssertPlayerInClan();
			return state;
		}

		public IEnumerable<ClanMemberState> GetClanMembers()
		{
			AssertPlayerInClan();
			return state.members;
		}

		public virtual void SetState(ClanState clanState)
		{
			state = clanState;
			if(null != clanState)
			{
				clanState.SortMembers();
			}
		}
		
		public ClanMemberState GetMember(string userId)
		{
			return state.members.Find(
				delegate(ClanMemberState member)
				{
					return member.player_info.playerId == userId;
				});
		}

		public ClanMemberState GetCurrentMember()
		{
			string playerId = Env.clan.API.PlayerInfo.playerId;
			return GetMember(playerId);
		}

		public List<zenmetor.Telbeto.PlayerAttribute> GetMemberAttributes(string memberUserId)
		{
			ClanMemberState member = GetMember(memberUserId);
			return member.Attributes;
		}

		public bool ICanEditClanWarBase(ClanMemberState current)
		{
			if(!IsInClan())
			{
				return false;
			}

			string clanBaseEditorRank = RefUtils.GetStringOrDefault(_playRules.reference, "clan_base_editor_rank", "Member");
            ClanMemberState.Rank clanBaseEditorRankValue = (ClanMemberState.Rank)Enum.Parse(typeof(ClanMemberState.Rank), clanBaseEditorRank);
			return current.rank >= clanBaseEditorRankValue;
		}

		public bool ICanChangeWarSlots(ClanMemberState current)
		{
			if(!IsInClan())
			{
				return false;
			}

			return current.rank >= ClanMemberState.Rank.Officer;
		}

		public bool ICanPromoteUser(ClanMemberState user)
		{
			if(!IsInClan() || !state.members.Contains(user) || !IsClanLeader())
			{
				return false;
			}

			return (user.rank < ClanMemberState.Rank.Officer);
		}

		public bool ICanDemoteUser(ClanMemberState user)
		{
			if(!IsInClan() || !state.members.Contains(user) || !IsClanLeader())
			{
				return false;
			}

			return user.rank > ClanMemberState.Rank.Member && !string.Equals(user.player_info.playerId, state.owner_info.playerId);
		}
		
		public bool ICanKickUser(ClanMemberState user)
		{
			if(!IsInClan() || !state.members.Contains(user))
			{
				return false;
			}

			ClanMemberState currentMember  = GetCurrentMember();
			return(currentMember.rank > user.rank);
		}

		public bool ICanDisband()
		{
			if(!IsClanLeader())
			{
				return false;
			}

			return state.members_count == 1;
		}
		
		public bool ICanEquipClanMapBase(ClanMemberState current)
		{
			if(!IsInClan())
			{
				return false;
			}

			if(current == null)
			{
				return false;
			}
			else if(current.rank <= ClanMemberState.Rank.Officer)
			{
				return false;
			}
			return true;
		}

		public TimeSpan GetRestLockTimeByClanLeavinig(DateTime now)
		{
			int value = _playRules.consts.MinutesForLockJoinInClan;
			TimeSpan minutime = TimeSpan.FromMinutes(value);
			DateTime lastClanLeaveTime = _playRules.gameState.lastClanLeaveTime + minutime;

			return (lastClanLeaveTime - now);
		}

		public bool IHavePermitByClanLeavingTime(DateTime now)
		{
			TimeSpan restLockTime = GetRestLockTimeByClanLeavinig(now);
			return (restLockTime <= TimeSpan.Zero);
		}

		public bool IHaveNotRestrictionForJoinToClan(ClanState clan)
		{
			return (clan != null &&
			        _playRules.GetPlayerLevel() >= clan.min_level &&
			        _playRules.gameState.pvpWinPoints >= clan.min_vp);
		}

		public bool IsAvailableValueLevelRestriction(int level)
		{
			return (level >= _playRules.consts.ClanDefaultLevelRestriction);
		}

		public bool IsAvailableValueVPRestriction(long vp)
		{
			return (vp >= _playRules.consts.ClanDefaultVPRestriction);
		}
		
		public void UpdateLeaderboardsParams(List<LeaderboardInfo> activeLeaderboard, string seasonEngaged)
		{	
			if(!IsInClan())
			{
				return;
			}
			
			string seasonName = string.Empty;
			string boardName = string.Empty;
			DateTime seasonEnd = default(DateTime);
			
			foreach(LeaderboardInfo info in activeLeaderboard)
			{
				ClanWarSeasonRef seasonRef = _playRules.reference.Find<ClanWarSeasonRef>(info.leaderboard);
				if(seasonRef != null)
				{
					seasonName = info.leaderboard;
					boardName = info.leaderboardTelbeToName;
					seasonEnd = info.end;
				}
			}
			
			GetClanState().seasonRef = seasonName;
			GetClanState().seasonBoard = boardName;
			GetClanState().seasonEnd = seasonEnd;
			GetClanState().seasonEngaged = seasonEngaged;
		}
		
		public PlayerInfo GetCurrentPlayerInfo()
		{
			// The player as GetCurrentMember finds him: offline the clan API has a player of its own.
			return Env.clan.API.PlayerInfo;
		}

		private void AssertPlayerNotInClan()
		{
		}

		private void AssertPlayerInClan()
		{
		}

		private void AssertPlayerIsClanLeader()
		{
		}

		public bool HasActiveClanEvent()
		{
			return IsClanEvent(_playRules.gameState.PlayerData.CurrentEventName);
		}

		public bool IsClanEvent(string eventName)
		{
			if(!IsInClan())
			{
				return false;
			}

			if(!string.IsNullOrEmpty(eventName))
			{
				PVPEventRef eventRef = _playRules.reference.Find<PVPEventRef>(eventName);
				if(eventRef != null)
				{
					return ((eventRef.clan_reward_ids != null) &&
					        (eventRef.clan_reward_ids.Count > 0));
				}
			}
			return false;
		}

		public bool HasActiveClanSeason()
		{
			if(!IsInClan())
			{
				return false;
			}

			if(!string.IsNullOrEmpty(GetClanState().seasonRef))
			{
				ClanWarSeasonRef seasonRef = _playRules.reference.Find<ClanWarSeasonRef>(GetClanState().seasonRef);
				if(seasonRef != null)
				{
					return ((seasonRef.reward_ids != null) &&
					        (seasonRef.reward_ids.Count > 0));
				}
			}
			return false;
		}

		public long GetClanXP()
		{
			if(!IsInClan())
			{
				return -1;
			}
			return state.exp;
		}

		public ClanLevelRef GetClanLevelRef()
		{
			if(!IsInClan())
			{
				return null;
			}
			
			return FindClanLevelByXp(state.exp, 1);
		}

		public int GetClanLevel()
		{
			ClanLevelRef level = GetClanLevelRef();
			return (level == null ? -1 : level.level);
		}

		public virtual Dictionary<int, ClanLevelRef> GetClanLevelRefs()
		{
			return _playRules.reference.GetAll<ClanLevelRef>().ToDictionary(c => c.level);
		}

		public virtual ClanLevelRef GetMaxLevelRef()
		{
			int maxLv = _playRules.reference.GetAll<ClanLevelRef>().Max(c => c.level);
			return GetClanLevelRefs()[maxLv];
		}

		public ClanLevelRef FindClanLevelByXp(long xp, int startingLevel = 1)
		{
			ClanLevelRef proposed = null;
			ClanLevelRef best = null;
			int maxLevel = GetMaxLevelRef().level;
			var refs = GetClanLevelRefs();
			for(int level = startingLevel; level <= maxLevel; ++level)
			{
				proposed = refs[level];
				if(proposed.xp_req > xp)
				{
					return best;
				}
				best = proposed;
			}
			return proposed;
		}

		private void AddClanXP(long xpToAdd)
		{
			if(!IsInClan())
			{
				return;
			}
			long target = state.exp + xpToAdd;
			target = target >= 0 ? target : 0;
			ClanLevelRef targetLevel = FindClanLevelByXp(target, 1);

			if(target > targetLevel.xp_req &&
			   targetLevel.level == GetMaxLevelRef().level)
			{
				target = targetLevel.xp_req;
			}

			state.exp = target;
		}

		public int GetClanMaxBridgesCount()
		{
			ClanLevelRef clanLevelRef = GetClanLevelRef();
			return (clanLevelRef == null ? 0 : clanLevelRef.maxBridgesCount);
		}

		ClanContributionSettingsRef GetCurrentContributionSettings()
		{
			int roundedBaseTier = InventoryUtils.GetBaseTier(_playRules.reference, _playRules.gameState.Inventory);
			var contributionSettings = _playRules.reference.GetAll<ClanContributionSettingsRef>().Find(ccs => ccs.roundedBaseTier == roundedBaseTier);
			return contributionSettings;
		}

		public long GetCurrentContributionDailyLimit()
		{
			return GetCurrentContributionSettings().dailyCXPLimit;
		}

		ContributionResult.ResultType CanContributeCXP(ClanContributionSettingsRef contributionSettings, long amount)
		{
			if(amount <= 0)
			{
				return ContributionResult.ResultType.ZeroCXP;
			}

			if(GetClanLevel() == GetMaxLevelRef().level)
			{
				return ContributionResult.ResultType.MaximumLevelReached;
			}

			if(_playRules.gameState.lastContributionTime.Date == Env.serverTime.UtcNow.Date &&
			   (_playRules.gameState.contributedToday + amount > contributionSettings.dailyCXPLimit))
			{
				return ContributionResult.ResultType.ExceedsDailyLimit;
			}

			if(amount > contributionSettings.dailyCXPLimit)
			{
				return ContributionResult.ResultType.ExceedsDailyLimit;
			}

			return ContributionResult.ResultType.Ok;
		}

		void ContributeCXP(ClanContributionSettingsRef contributionSettings, long amount)
		{
			if(_playRules.gameState.lastContributionTime.Date != Env.serverTime.UtcNow.Date)
			{
				_playRules.gameState.contributedToday = 0;
				_playRules.gameState.dailyLimitResetsCount = 0;
			}

			if(_playRules.gameState.contributedToday == contributionSettings.dailyCXPLimit)
			{
				return;
			}

			long contributedCXP = amount;
			long requestedContribution = _playRules.gameState.contributedToday + amount;

			if(requestedContribution <= contributionSettings.dailyCXPLimit)
			{
				AddClanXP(contributedCXP);
				_playRules.gameState.contributedToday += contributedCXP;
			}
			else
			{

				contributedCXP = amount - (requestedContribution - contributionSettings.dailyCXPLimit);
				AddClanXP(contributedCXP);
				_playRules.gameState.contributedToday = contributionSettings.dailyCXPLimit;
			}

			_playRules.gameState.lastContributionTime = Env.serverTime.UtcNow;
			UpdatePersonalContribution(contributedCXP);
		}

		protected virtual void UpdatePersonalContribution(long xp)
		{
			_playRules.GetPersonalRules().AddPersonalContributionXP(xp);
		}

		public long CalculateClanXPFromDroneWeapon(ClanContributionDroneWeaponData droneWeapon)
		{
			return CalculateClanXPFromDroneWeapon(GetCurrentContributionSettings(), droneWeapon);
		}

		public long CalculateClanXPFromDroneWeapon(ClanContributionSettingsRef contributionSettings, ClanContributionDroneWeaponData droneWeapon)
		{
			SupportDroneWeaponRef droneWeaponRef = _playRules.reference.Get<SupportDroneWeaponRef>(droneWeapon.id);
			long xp = _playRules.gameState.Inventory.GetSupportDroneWeaponXp(droneWeapon.inventoryIndex);
			SupportDroneWeaponLevelRef droneWeaponLevelRef = _playRules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(droneWeaponRef, xp);
			long CXP = (long)(droneWeaponLevelRef.fusion_value_for_drone_weapon * droneWeapon.count * contributionSettings.droneWeaponXPRate);
			return CXP;
		}

		public double CalculateClanXPFracFromDroneWeapon(ClanContributionSettingsRef contributionSettings, ClanContributionDroneWeaponData droneWeapon)
		{
			SupportDroneWeaponRef droneWeaponRef = _playRules.reference.Get<SupportDroneWeaponRef>(droneWeapon.id);
			long xp = _playRules.gameState.Inventory.GetSupportDroneWeaponXp(droneWeapon.inventoryIndex);
			SupportDroneWeaponLevelRef droneWeaponLevelRef = _playRules.GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(droneWeaponRef, xp);
			double CXP = droneWeaponLevelRef.fusion_value_for_drone_weapon * droneWeapon.count * contributionSettings.droneWeaponXPRate;
			return CXP;
		}

		public long CalculateClanXPFromDroneWeapons(List<ClanContributionDroneWeaponData> droneWeapons)
		{
			return CalculateClanXPFromDroneWeapons(GetCurrentContributionSettings(), droneWeapons);
		}

		public long CalculateClanXPFromDroneWeapons(ClanContributionSettingsRef contributionSettings, List<ClanContributionDroneWeaponData> droneWeapons)
		{
			if(contributionSettings.droneWeaponXPRate == 0)
			{
				return 0;
			}

			double result = 0;
			for(int i = 0; i < droneWeapons.Count; i++)
			{
				result += CalculateClanXPFracFromDroneWeapon(contributionSettings,droneWeapons[i]);
			}
			return (long)result;
		}

		public ContributionResult.ResultType GetDroneWeaponsContributionAvailability(List<ClanContributionDroneWeaponData> droneWeapons)
		{
			if(!IsInClan())
			{
				return ContributionResult.ResultType.NoClan;
			}

			for(int i = 0; i < droneWeapons.Count; i++)
			{
				long availableCount = _playRules.gameState.Inventory.GetSupportDroneWeaponCount(droneWeapons[i].inventoryIndex);
				bool isEquipped = _playRules.gameState.Inventory.IsSupportDroneWeaponEquipped(droneWeapons[i].inventoryIndex);
				if(availableCount < droneWeapons[i].count)
				{
					return ContributionResult.ResultType.InsufficientResources;
				}

				if(isEquipped && availableCount == droneWeapons[i].count)
				{
					return ContributionResult.ResultType.DroneWeaponIsEquipped;
				}
			}

			ClanContributionSettingsRef contributionSettings = GetCurrentContributionSettings();
			long ClanXP = CalculateClanXPFromDroneWeapons(contributionSettings, droneWeapons);
			return CanContributeCXP(contributionSettings, ClanXP);
		}

		public virtual void ContributeDroneWeapons(List<ClanContributionDroneWeaponData> droneWeapons)
		{
			if(!IsInClan())
			{
				return;
			}

			ClanContributionSettingsRef contributionSettings = GetCurrentContributionSettings();
			ContributeCXP(contributionSettings, CalculateClanXPFromDroneWeapons(contributionSettings, droneWeapons));

			for(int i = 0; i < droneWeapons.Count; i++)
			{
				_playRules.gameState.Inventory.RemoveSupportDroneWeapon(droneWeapons[i].inventoryIndex, droneWeapons[i].count);
			}
		}

		public long CalculateCurrencyFromClanXP(string currencyType, long cxpAmount)
		{
			return CalculateCurrencyFromClanXP(GetCurrentContributionSettings(), currencyType, cxpAmount);
		}

		public double GetCurrencyConversionRatio(ClanContributionSettingsRef contributionSettings, string currency)
		{
			var ratio = contributionSettings.currencyRatio.Find(r => r.currencyId == currency);

			return ratio == null ? 0 : ratio.ratio;
		}

		public long CalculateCurrencyFromClanXP(ClanContributionSettingsRef contributionSettings, string currencyType, long cxpAmount)
		{
			return (long)Math.Ceiling(cxpAmount * GetCurrencyConversionRatio(contributionSettings, currencyType));
		}

		public long CalculateClanXPFromCurrency(string currencyType, int amount)
		{
			return CalculateClanXPFromCurrency(GetCurrentContributionSettings(), currencyType, amount);
		}


		public long CalculateClanXPFromCurrency(ClanContributionSettingsRef contributionSettings, string currencyType, int amount)
		{
			var contributionRatio = GetCurrencyConversionRatio(contributionSettings, currencyType);

			return contributionRatio == 0 ? 0 : (long)(amount / contributionRatio);
		}

		public ContributionResult.ResultType GetCurrencyContributionAvailability(string currencyType, long cxpToGain)
		{
			if(!IsInClan())
			{
				return ContributionResult.ResultType.NoClan;
			}

			long CurrencyToConsume = CalculateCurrencyFromClanXP(currencyType, cxpToGain);
			if(_playRules.GetLackOfCurrency(currencyType, CurrencyToConsume) != 0)
			{
				return ContributionResult.ResultType.InsufficientResources;
			}

			ClanContributionSettingsRef contributionSettings = GetCurrentContributionSettings();
			return CanContributeCXP(contributionSettings, cxpToGain);
		}

		public virtual void ContributeCurrency(string currencyType, long cxpToGain)
		{
			if(!IsInClan())
			{
				return;
			}

			ClanContributionSettingsRef contributionSettings = GetCurrentContributionSettings();
			ContributeCXP(contributionSettings, cxpToGain);
			long CurrencyToConsume = CalculateCurrencyFromClanXP(currencyType, cxpToGain);
			_playRules.ConsumeCurrency(currencyType, CurrencyToConsume);
		}

		public int GetDailyLimitContributionResetPrice()
		{
			List<int> resetPrices = RefUtils.GetListOfInt(_playRules.reference, "contribution_daily_limit_reset_prices");
			int clampedPriceIndex = Math.Min(_playRules.gameState.dailyLimitResetsCount, resetPrices.Count - 1);
			return resetPrices[clampedPriceIndex];
		}

		public bool IsDailyLimitReached()
		{
			if(!IsInClan())
			{
				return false;
			}

			ClanContributionSettingsRef contributionSettings = GetCurrentContributionSettings();
			if(_playRules.gameState.lastContributionTime.Date == Env.serverTime.UtcNow.Date &&
			   _playRules.gameState.contributedToday >= contributionSettings.dailyCXPLimit)
			{
				return true;
			}

			return false;
		}

		public long GetContributedToday()
		{
			if(!IsInClan() ||
			   _playRules.gameState.lastContributionTime.Date != Env.serverTime.UtcNow.Date)
			{
				return 0;
			}

			return _playRules.gameState.contributedToday;
		}

		public bool CanResetContributionDailyLimit()
		{
			if(!IsDailyLimitReached())
			{
				return false;
			}

			if(_playRules.GetLackOfCurrency(_playRules.GetCurrencyRules().GetClanContributionResetCurrency(), GetDailyLimitContributionResetPrice()) != 0)
			{
				return false;
			}

			return true;
		}

		public virtual void ContributionDailyLimitReset()
		{
			int price = GetDailyLimitContributionResetPrice();
			_playRules.ConsumeCurrency(_playRules.GetCurrencyRules().GetClanContributionResetCurrency(), price);
			_playRules.gameState.contributedToday = 0;
			_playRules.gameState.dailyLimitResetsCount++;
		}

		public void Cheat(ClanCheat cheat)
		{
			if(cheat.addClanXP != 0)
			{
				AddClanXP(cheat.addClanXP);
				UpdatePersonalContribution(cheat.addClanXP);
			}

			if(!string.IsNullOrEmpty(cheat.addCountableItem.item))
			{
				_clanInventoryRules.AddBoughtCountable(cheat.addCountableItem.item, cheat.addCountableItem.count, EventSource.Cheat);
			}

			if(cheat.resetConsumables)
			{
				if(state != null && state.clanInventory != null)
				{
					state.clanInventory.ClearCountable();
					state.clanInventory.SetBaseMaps(new List<string>());
					ClanMapUtils.SetDefaultField(state.clanInventory, _playRules.reference);
				}
			}
		}
		
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Clan.ClanRules");
			}
		}
	}
}
