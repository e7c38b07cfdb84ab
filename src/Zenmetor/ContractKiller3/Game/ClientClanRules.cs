/*
 * Client-side layer over the clan rules that keeps the local clan state in step with server pushes
 * and adds analytics events and UI messages around the base class's economy actions. The
 * constructor subscribes OnPushReceived to the server push feed, and ShutDown must be called to
 * unsubscribe and drop the cached level references. Each push subject goes to a handler that
 * decodes the JSON body and calls a public mutation method such as ClanJoin, ClanLeaveUser or
 * ClanMemberChanged. That method edits the shared state and then sends GameMessenger messages so
 * views can refresh.
 */
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game
{
	public class ClientClanRules : ClanRules
	{
		/// <summary>
		/// Reference-data key for the list of strings that GetGameplayEffectsFromPerks returns.
		/// </summary>
		private const string PERKS_GAMEPLAY_EFFECTS_LIST_COMMON_REF_ID = "clan_perks_gameplay_effects_list";

		private IClanAPI _api;
		/// <summary>
		/// Filled on the first GetClanLevelRefs call and reused afterwards; ShutDown clears it.
		/// </summary>
		private Dictionary<int, ClanLevelRef> _clanLevelMap;
		private ClanLevelRef _maxClanLevelRef;

		public ClientClanRules(PlayRules playRules, IClanAPI api)
			: base(playRules)
		{
			_api = api;
			// This subscription keeps the handler firing for the life of the push feed until
			// ShutDown removes it.
			Env.serverPushes.pushProcessed += OnPushReceived;
		}

		public void ShutDown()
		{
			Env.serverPushes.pushProcessed -= OnPushReceived;

			if (_clanLevelMap != null)
			{
				_clanLevelMap.Clear();
			}
			_clanLevelMap = null;

			_maxClanLevelRef = null;
		}

		/// <summary>
		/// Returns false outside a clan. Otherwise the current member's rank must be above zero, so
		/// the rank with underlying value 0 cannot invite.
		/// </summary>
		public bool ICanSendInvite()
		{
			if (!IsInClan())
			{
				return false;
			}

			ClanMemberState myMemberState = GetCurrentMember();
			return myMemberState.rank > 0;
		}

		/// <summary>
		/// Does nothing outside a clan. Otherwise the base class applies the cheat, and each
		/// affected area then gets its change message.
		/// </summary>
		public void Cheat(ClanCheat cheat)
		{
			if (!IsInClan())
			{
				return;
			}

			base.Cheat(cheat);

			if (!String.IsNullOrEmpty(cheat.addCountableItem.item))
			{
				GameMessenger.Get<MessageCountableAmountChanged>().Send(cheat.addCountableItem.item, cheat.addCountableItem.count);
			}

			if (cheat.addClanXP != 0)
			{
				GameMessenger.Get<MessageClanXPChanged>().Send();
			}

			if (cheat.resetConsumables)
			{
				// A reset has no single item, so the change message goes out with an empty item
				// name and a count of zero, followed by the equipped-base map.
				GameMessenger.Get<MessageCountableAmountChanged>().Send(String.Empty, 0);
				GameMessenger.Get<MessageItemEquipped>().Send(state.clanInventory.GetEquippedBaseMap());
			}
		}

		private void OnPushReceived(ServerPushPacket packet)
		{
			// Until pushes are accepted, only join pushes get through. For example, an early
			// ClanLeave_Push is dropped, while a ClanJoin_Push is still handled.
			if (!Env.clan.pushesAccepted && !String.Equals(packet.subject, "ClanJoin_Push"))
			{
				return;
			}

			// Exceptions from decoding or handling are logged as handled and not rethrown, so a
			// bad packet does not escape into the push dispatcher.
			try
			{
				// Packets with an empty body are ignored for every subject, and unknown subjects
				// match no case and have no effect.
				if (!String.IsNullOrEmpty(packet.body))
				{
					switch (packet.subject)
					{
						case "ClanLeave_Push":
							ProcessEvent_ClanLeave(packet.body);
							break;
						case "ClanJoin_Push":
							ProcessEvent_ClanJoin(packet.body);
							break;
						case "ClanMemberChanged_Push":
							ProcessEvent_MemberChanged(packet.body);
							break;
						case "ClanMemberNicknameChanged_Push":
							ProcessEvent_Member_NickName_Changed(packet.body);
							break;
						case "ClanMemberTrapsUpdate_Push":
							ProcessTrapLevelsChangedEvent(packet.fromPlayerInfo, packet.body);
							break;
						case "ClanAttributesChanged_Push":
							ProcessEvent_ClanAttributesChanged(packet.body);
							break;
						case "ClanMemberContributed_Push":
							ProcessEvent_ClanMemberContributed(packet.body, packet.fromPlayerInfo.playerId);
							break;
					}
				}
			}
			catch (Exception e)
			{
				Zenmetor.Crittercism.Crittercism.LogHandledException(e);
			}
		}

		private void ProcessEvent_ClanLeave(string userIdBody)
		{
			ClanLeaveUserBody body = JSONCodec.Decode<ClanLeaveUserBody>(userIdBody, "Zenmetor.ContractKiller3.Game.Server.");
			string userId = body.userId;
			DateTime clanLeaveTime = body.clanLeaveClan;
			ClanLeaveUser(userId, clanLeaveTime);
		}

		private void ProcessEvent_ClanJoin(string memberStateBody)
		{
			JoinClanMemberStateBody body = JSONCodec.Decode< JoinClanMemberStateBody >(memberStateBody, "Zenmetor.ContractKiller3.Game.Server.");

			// When another player joins, that one member is added locally. When the local player
			// is the one joining, the whole clan is fetched again.
			if (!String.Equals(body.member.player_info.playerId, Telbeto.Instance.playerInfo.playerId))
			{
				// I'm NOT joining this clan
				ClanJoin(body.member, body.coord);
			}
			else
			{
				// I'm joining this clan
				ForceUpdateClan();
			}
		}

		private void ProcessEvent_MemberChanged(string memberStateBody)
		{
			var body = JSONCodec.Decode<ChangedClanMemberStateBody>(memberStateBody, "Zenmetor.ContractKiller3.Game.Server.");
			ClanMemberState member = body.member;
			ClanMemberChanged(member);
		}

		private void ProcessTrapLevelsChangedEvent(PlayerInfo sender, string bodyStr)
		{
			TrapLevelsChangedBody body = JSONCodec.Decode<TrapLevelsChangedBody>(bodyStr, "Zenmetor.ContractKiller3.Game.Server.");
			// The member is found by the packet sender's id, not by the body. A sender who is not
			// a known member is ignored.
			ClanMemberState member = GetMember(sender.playerId);
			if (member != null)
			{
				member.trapLevels = body.newTrapLevels;
				ClanMemberChanged(member);
			}
		}

		private void ProcessEvent_Member_NickName_Changed(string memberStateBody)
		{
			var body = JSONCodec.Decode<ChangedClanMemberNicknameBody>(memberStateBody, "Zenmetor.ContractKiller3.Game.Server.");
			// A nickname push for a player who is not in the member list is ignored.
			ClanMemberState member = GetMember(body.playerInfo.playerId);
			if (member != null)
			{
				member.player_info = body.playerInfo;
				ClanMemberChanged(member);
			}
		}

		private void ProcessEvent_ClanAttributesChanged(string attributesBody)
		{
			var body = JSONCodec.Decode<ClanAttributesBody>(attributesBody, "Zenmetor.ContractKiller3.Game.Server.");
			ClanAttributesChanged(body.newClanState);
		}

		private void ProcessEvent_ClanMemberContributed(string messageBody, string playerId)
		{
			var body = JSONCodec.Decode<ClanMemberContributedBody>(messageBody, "Zenmetor.ContractKiller3.Game.Server.");
			// The same delta is applied to the clan total and to the contributing player's
			// personal total.
			ClanMemberContributed(body.deltaCXP);
			ClanMemberPersonalContributed(body.deltaCXP, playerId);
		}

		/// <summary>
		/// Shows a modal wait dialog while the clan status is fetched. Success sends
		/// MessageClanChanged and hides the dialog. Failure only hides it, so no change message is
		/// sent.
		/// </summary>
		private void ForceUpdateClan()
		{
			DialogWait.ShowModal();

			Action onComplete = delegate
			{
				GameMessenger.Get<MessageClanChanged>().Send();
				DialogWait.HideModal();
			};

			Env.clan.ForceUpdateStatus(onComplete, DialogWait.HideModal);
		}

		protected override void UpdatePersonalContribution(long xp)
		{
			// After the base update, the local player's member entry gets the same xp added, with
			// its personal-contribution message.
			base.UpdatePersonalContribution(xp);

			ClanMemberPersonalContributed(xp, Telbeto.Instance.playerInfo.playerId);
		}

		/// <summary>
		/// A war counts as new only when its end time differs from the stored one and its status is
		/// Started. A repeated update for the same war does not increment playedCW again. Null
		/// stats, log or cell data in the response keep their previous values.
		/// </summary>
		public void UpdateClanWar(UpdateClanWarCmdResponse response)
		{
			if (state.war.endTime != response.warState.endTime && response.warState.status == ClanWarStatus.Started)
			{
				state.playedCW += 1;
				_warRules.SetDefaultValuesForNewWar();
			}

			state.war = response.warState;
			state.warStats = response.warStats ?? state.warStats;
			state.warFightsLog = response.warFightsLog ?? state.warFightsLog;
			state.warCellData = response.warCellData ?? state.warCellData;

			SetState(state);
		}

		public void AddCurrentMemberExperience(int addedExp)
		{
			ClanMemberState me = GetCurrentMember();
			// Converts level plus percent into total experience, adds the gain, then converts
			// back, so a gain can move the member up a level.
			int currentExp = _playRules.GetPlayerExpNew(me.level, me.levelPercent);
			int currentExpPlusAdded = currentExp + addedExp;
			LevelData levelData = _playRules.SetLevelByExp(currentExpPlusAdded);
			me.level = levelData.level;
			me.levelPercent = levelData.levelPercent;
		}

		public override void PayCreatedClan()
		{
			// The price is read before the base call pays it, then logged as a currency sink.
			int price = GetCreateClanPrice();
			base.PayCreatedClan();
			Env.gameAnalytics.ECO__CURRENCY_SINK_TO_CREATE_CLAN(price, _playRules.GetCurrencyRules().GetCreateClanCurrency());
		}

		public override void ContributionDailyLimitReset()
		{
			int price = GetDailyLimitContributionResetPrice();
			base.ContributionDailyLimitReset();
			Env.gameAnalytics.ECO__CURRENCY_SINK_TO_RESET_DAILY_CONTRIBUTION_LIMIT(price, _playRules.GetCurrencyRules().GetClanContributionResetCurrency());
		}

		public override void ContributeCurrency(string currencyType, long cxpToGain)
		{
			if (!IsInClan())
			{
				return;
			}

			// the currency
			long cost = CalculateCurrencyFromClanXP(currencyType, cxpToGain);
			base.ContributeCurrency(currencyType, cxpToGain);

			Env.gameAnalytics.ECO__CURRENCY_SINK_CONTRIBUTION(cost, currencyType);
		}

		public override void ContributeDroneWeapons(List<ClanContributionDroneWeaponData> droneWeapons)
		{
			if (!IsInClan())
			{
				return;
			}

			// Each weapon is logged as a separate sink event before the base contribution runs.
			for (int i = 0; i < droneWeapons.Count; i++)
			{
				Env.gameAnalytics.ECO__SINK_DRONE_WEAPON_CONTRIBUTION(droneWeapons[i]);
			}

			base.ContributeDroneWeapons(droneWeapons);
		}

		/// <summary>
		/// Ignored outside a clan, for a null or empty id, or for a user not in the member list. If
		/// the leaver holds the base-management lock, it is released first. When the id matches the
		/// API's player, only the left-clan and changed messages are sent. Otherwise the current
		/// member's id decides between LeaveClan and KickFromClan.
		/// </summary>
		public void ClanLeaveUser(string userId, DateTime clanLeaveTime)
		{
			if (!IsInClan())
			{
				return;
			}

			if (!String.IsNullOrEmpty(userId))
			{

				var lockerPlayerId = state.baseLockerPlayerId;
				if (lockerPlayerId == userId )
				{
					_warRules.GetDefenderRules().UnlockBaseManagement();
				}

				ClanMemberState myState = state.members.Find(m => m.player_info.playerId == userId);
				if (myState != null)
				{
					Env.clan.defenderRules.PlayerLeavedClan(userId);

					if (userId == _api.PlayerInfo.playerId)
					{
						GameMessenger.Get<MessagePlayerLeftClan>().Send(clanLeaveTime);
						GameMessenger.Get<MessageClanChanged>().Send();
					}
					else
					{
						ClanMemberState leavingMember = GetCurrentMember();
						if (userId == leavingMember.player_info.playerId)
						{
							LeaveClan(userId, clanLeaveTime);
						}
						else
						{
							KickFromClan(userId);
						}

						GameMessenger.Get<MessageClanChanged>().Send();
					}
				}
			}
		}

		public override void KickFromClan(string userId)
		{
			base.KickFromClan(userId);

			// Defender removal only runs when the kicked player has at least one defended
			// coordinate.
			List<Coord> coords = Env.clan.defenderRules.GetCoordsOfDefender(userId);
			if (coords != null && coords.Count > 0)
			{
				Env.clan.defenderRules.RemoveDefender(userId);
			}
		}

		public void ClanJoin(ClanMemberState member, Coord coord)
		{
			// With no clan state held, the join cannot be applied to a member list, so the whole
			// clan is fetched again.
			if (state == null)
			{
				ForceUpdateClan();
				return;
			}

			if (member != null)
			{
				// Null entries in the list are skipped. A member already present is not added
				// twice, so duplicate join pushes have no effect.
				ClanMemberState myState = state.members.Find(m => (m != null) && (m.player_info.playerId == member.player_info.playerId));
				if (myState == null)
				{
					AddToClan(member);

					Env.clan.defenderRules.PlayerJoinedClan(coord, member.player_info.playerId);

					GameMessenger.Get<MessageClanPlayerChanged>().Send(member.player_info.playerId);
					GameMessenger.Get<MessageClanChanged>().Send();
				}
			}
		}

		public void SetRankInClan(string userId, ClanMemberState.Rank rank)
		{
			// Captured before any change so the old leader can be notified after ownership moves.
			string oldLeaderId = state.owner_info.playerId;

			// The userId must belong to a member, because the result is used without a null check.
			var member = GetMember(userId);
			member.rank = rank;

			// Promoting someone who is not the owner to leader moves ownership and demotes the
			// previous owner to the rank from GetRankAfterChangeClanLeader. Both members are then
			// validated and the list is re-sorted.
			if (member.rank == ClanMemberState.Rank.ClanLeader &&
				state.owner_info.playerId != member.player_info.playerId)
			{
				var currentOwner = GetMember(state.owner_info.playerId);
				// make the new owner
				state.owner_info = member.player_info;
				// revert the old one
				currentOwner.rank = GetRankAfterChangeClanLeader();
				ValidateMemberWithNewRank(currentOwner);
			}
			ValidateMemberWithNewRank(member);
			state.SortMembers();

			if (rank == ClanMemberState.Rank.ClanLeader)
			{
				GameMessenger.Get<MessageClanPlayerChanged>().Send(oldLeaderId);
			}
			GameMessenger.Get<MessageClanPlayerChanged>().Send(userId);
		}

		public void UpdateMemberState(ClanMemberState updatedMember)
		{
			ClanMemberState oldMemberState = GetMember(updatedMember.player_info.playerId);
			if (oldMemberState != null)
			{
				// Rank changes go through SetRankInClan first so that a leader swap also updates
				// the owner. The remaining fields are copied afterwards.
				if (oldMemberState.rank != updatedMember.rank)
				{
					SetRankInClan(oldMemberState.player_info.playerId, updatedMember.rank);
				}
				oldMemberState.FillFrom(updatedMember);
			}

			state.SortMembers();
		}

		public void ClanMemberChanged(ClanMemberState member)
		{
			if (member != null)
			{
				ClanMemberState myState = GetMember(member.player_info.playerId);
				// Only a state newer than the stored one is applied, so stale or repeated pushes
				// leave the member unchanged.
				if (member.IsNewerThan(myState))
				{
					UpdateMemberState(member);

					if (member != null)
					{
						GameMessenger.Get<MessageClanPlayerChanged>().Send(member.player_info.playerId);
						GameMessenger.Get<MessageClanChanged>().Send();
					}
				}
			}
		}

		public void ClanAttributesChanged(ClanState newState)
		{
			if (newState != null)
			{
				// The incoming state carries clan attributes only, so the local member list and
				// count are copied into it before it replaces the current state.
				newState.members = state.members;
				newState.members_count = state.members_count;
				Env.clan.SetState(newState);
				GameMessenger.Get<MessageClanChanged>().Send();
			}
		}

		public void ClanMemberContributed(long deltaCXP)
		{
			// Clamped at zero. For example, exp 100 with delta -250 gives 0.
			state.exp = (long)Mathf.Max(0, state.exp + deltaCXP);
			GameMessenger.Get<MessageClanXPChanged>().Send();
		}

		public void ClanMemberPersonalContributed(long deltaCXP, string playerId)
		{
			ClanMemberState member = GetMember(playerId);
			if (member != null)
			{
				member.contribExp = (long)Mathf.Max(0, member.contribExp + deltaCXP);
				GameMessenger.Get<MessagePersonalContributionChanged>().Send(playerId);
			}
		}

		public override Dictionary<int, ClanLevelRef> GetClanLevelRefs()
		{
			// Computed by the base class once, then served from the cache until ShutDown.
			if (_clanLevelMap == null)
			{
				_clanLevelMap = base.GetClanLevelRefs();
			}

			return _clanLevelMap;
		}

		public override ClanLevelRef GetMaxLevelRef()
		{
			if (_maxClanLevelRef == null)
			{
				_maxClanLevelRef = base.GetMaxLevelRef();
			}

			return _maxClanLevelRef;
		}

		public ClanLevelRef GetClanLevelRefByLevel(int level)
		{
			Dictionary<int, ClanLevelRef> levelRefDict = GetClanLevelRefs();
			// Returns null for a level that has no reference.
			return !levelRefDict.ContainsKey (level) ? null : levelRefDict[level];
		}

		/// <summary>
		/// Returns -1 outside a clan. Otherwise it returns the level after the current one, or the
		/// current level at the maximum. For example, with a maximum of 10, level 4 gives 5 and
		/// level 10 gives 10.
		/// </summary>
		public int GetClanNextLevel()
		{
			if (!IsInClan())
			{
				return -1;
			}

			int currClanLevel = FindClanLevelByXp(state.exp, 1).level;

			return (currClanLevel != GetMaxLevelRef().level) ? currClanLevel+1 : currClanLevel;
		}

		public ClanLevelRef GetClanNextLevelInfo()
		{
			if (!IsInClan())
			{
				return null;
			}

			int nextClanLevel = GetClanNextLevel();
			// Returns null when the computed level has no reference entry.
			if (!GetClanLevelRefs().ContainsKey(nextClanLevel))
			{
				return null;
			}

			return GetClanLevelRefs()[nextClanLevel];
		}

		public ClanLevelRef GetClanLevelInfo()
		{
			if (!IsInClan())
			{
				return null;
			}

			// Same lookup as the next-level version, keyed by the current clan level.
			int currClanLevel = GetClanLevel();
			if (!GetClanLevelRefs().ContainsKey(currClanLevel))
			{
				return null;
			}

			return GetClanLevelRefs()[currClanLevel];
		}

		public List<string> GetGameplayEffectsFromPerks()
		{
			// Reads the string list stored under the perks effects key in the play rules
			// reference.
			return RefUtils.GetListOfString(_playRules.reference, PERKS_GAMEPLAY_EFFECTS_LIST_COMMON_REF_ID);
		}
	}
}
