/*
 * Client-side layer over the shared clan-war defender rules that edits which clan member defends
 * which map cell and keeps that layout in step with the server. The edit methods check placement
 * limits and then go through SetDefender, which invalidates the per-defender bridge cache before
 * the base class writes the cell. Server requests for locking, applying the setup and changing war
 * slots show a modal wait dialog, and the lock and slot requests also switch off the net
 * auto-resolver until the response arrives. Server pushes and clan base state events are
 * subscribed in the constructor and detached only by ShutDown; both overwrite or reset the cached
 * state. Error codes from local validation or from the server are turned into warning dialogs, and
 * some of these offer a resync as the fix action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.Localization;
using Services;

namespace Zenmetor.ContractKiller3.Game
{
	public class ClientClanWarsDefenderRules : ClanWarsDefenderRules, IBridgesProvider
	{
		/// <summary>
		/// Watchdog key for a temporary local lock: StartLocalLock registers it for 30 seconds of
		/// server time, and IsBaseLocalLocked reports whether it is still present.
		/// </summary>
		private const string LOCAL_WATCHDOG_BEFORE_LOCAL_UNLOCK = "local_watchdog_before_local_unlock";

		/// <summary>
		/// Lazy cache from defender id to that defender's bridge map (cell to bridge index). A null
		/// value marks a stale entry that GetBridgesMapForDefender recalculates on the next
		/// request.
		/// </summary>
		private Dictionary<string, Dictionary<Coord, int>> _bridgesMap = new Dictionary<string, Dictionary<Coord, int>>();

		/// <summary>
		/// The event handlers attached here stay attached until ShutDown runs, so the event sources
		/// keep calling this instance until then.
		/// </summary>
		public ClientClanWarsDefenderRules(PlayRules playRules, ClanRules clanRules) : base(playRules, clanRules)
		{
			Env.serverPushes.pushReceived += OnPushReceived;
			Env.clan.clanBaseStateUpdated += OnClanBaseStateUpdated;
		}

		public void ShutDown()
		{
			Env.serverPushes.pushReceived -= OnPushReceived;
			Env.clan.clanBaseStateUpdated -= OnClanBaseStateUpdated;
		}

		/// <summary>
		/// Both conditions must hold: the current member may edit the base, and the management lock
		/// is held under that member's own player id. A lock held by another player gives false.
		/// </summary>
		public bool IsBaseInEditMode()
		{
			ClanMemberState cms = _clanRules.GetCurrentMember();
			return _clanRules.ICanEditClanWarBase(cms) && IsManagementLockedBy(cms.player_info.playerId);
		}

		/// <summary>
		/// The clan base is synced first, and only then is the unlock sent. The local lock is
		/// dropped, the dialog hidden and the optional onFinish run only inside the unlock
		/// callback.
		/// </summary>
		public void DiscardClanBaseSetup(System.Action onFinish = null)
		{
			DialogWait.ShowModal();
			Env.clan.SyncClan( ClanService.SyncState.CLAN_BASE, () =>
			{
				Env.cgs.SendCmd_unlockClanBase(s =>
				{
					UnlockBaseManagement();
					DialogWait.HideModal();
					if ( onFinish != null )
					{
						onFinish();
					}
				});
			});
		}

		/// <summary>
		/// NO_ERROR runs successHandler and shows no dialog. Only NOT_DEFENDED_CELLS_FOUND (member
		/// sync followed by removal of departed defenders) and unknown codes (base sync) carry a
		/// fix action, and that action is passed only when tryToFix is true. Every other known code
		/// shows its dialog with no action.
		/// </summary>
		public void HandleClanBaseUpdateError(ClanWarRules.ErrorCode error, bool tryToFix, System.Action successHandler)
		{
			ClanUIWarningsFlow.WARNING_TYPES warning = ClanUIWarningsFlow.WARNING_TYPES.NONE;
			System.Action syncComplition = null;

			switch (error)
			{
				case ClanWarRules.ErrorCode.NOT_DEFENDED_CELLS_FOUND:
				{
					warning = ClanUIWarningsFlow.WARNING_TYPES.NOT_DEFENDED_CELLS_FOUND;
					syncComplition = SyncMembers;
					break;
				}
				case ClanWarRules.ErrorCode.INVALID_MEMBER_FOUND:
				{
					warning = ClanUIWarningsFlow.WARNING_TYPES.INVALID_MEMBER_FOUND;
					break;
				}
				case ClanWarRules.ErrorCode.UNASSIGNED_DEFENDER:
				{
					warning = ClanUIWarningsFlow.WARNING_TYPES.UNASSIGNED_DEFENDER;
					break;
				}
				case ClanWarRules.ErrorCode.SHOULD_ASSIGN_MORE_MEMBERS:
				{
					warning = ClanUIWarningsFlow.WARNING_TYPES.SHOULD_ASSIGN_MORE_MEMBERS;
					break;
				}
				case ClanWarRules.ErrorCode.UNLINKED_CELL_DETECTED:
				{
					warning = ClanUIWarningsFlow.WARNING_TYPES.UNLINKED_CELL_DETECTED;
					break;
				}
				case ClanWarRules.ErrorCode.TOO_MANY_BRIDGES:
				{
					warning = ClanUIWarningsFlow.WARNING_TYPES.TOO_MANY_BRIDGES;
					break;
				}
				case ClanWarRules.ErrorCode.NO_ERROR:
				{
					if ( successHandler != null )
					{
						successHandler();
					}
					return;
				}
				default:
				{
					warning = ClanUIWarningsFlow.WARNING_TYPES.BASE_SETUP_UNKNOWN_ERROR;
					syncComplition = SyncClanBase;
					break;
				}
			}

			if ( warning != ClanUIWarningsFlow.WARNING_TYPES.NONE )
			{
				ClanUIWarningsFlow.ShowWarningDialog(warning, tryToFix ? syncComplition : null);
			}
		}

		/// <summary>
		/// The inventory setup is validated locally first, and only a valid setup is sent. When the
		/// server rejects it, the management lock is taken again locally for the current player so
		/// editing can continue. A local failure uses tryToFix false, so its dialog offers no
		/// resync.
		/// </summary>
		public void ApplyClanBaseSetup(System.Action successHandler)
		{
			Dictionary<string, string> localSetup = _clanState.clanInventory.GetMapDefendersSetup();
			string localEquippedMap = _clanState.clanInventory.GetEquippedBaseMap();

			var error = UpdateClanBaseSetupAndValidate(localSetup, localEquippedMap);
			if ( error == ClanWarRules.ErrorCode.NO_ERROR )
			{
				DialogWait.ShowModal();
				Env.cgs.SendCmd_updateClanBaseSetup(new Cmd_updateClanBaseSetup.Request(){defendersSetup = localSetup, clanMapId = localEquippedMap}, resp =>
				{
					if ( resp.errorCode != ClanWarRules.ErrorCode.NO_ERROR )
					{
						LockBaseManagement();
					}

					DialogWait.HideModal();
					HandleClanBaseUpdateError(resp.errorCode, true, successHandler);
				});
			}
			else
			{
				HandleClanBaseUpdateError(error, false, successHandler);
			}
		}

		/// <summary>
		/// A cell counts as bridged when its defender occupies more than one cell. A defender on
		/// two cells gives true for both cells; a single-cell defender or an empty cell gives
		/// false. The cell lookup goes through Env.clan.defenderRules rather than this instance.
		/// </summary>
		public bool DoesCellHasBridge(Coord coord)
		{
			string defenderId = GetDefender(coord);
			if (!string.IsNullOrEmpty(defenderId))
			{
				List<Coord> defCoords = Env.clan.defenderRules.GetCoordsOfDefender(defenderId);
				return defCoords.Count > 1;
			}
			return false;
		}

		/// <summary>
		/// Returns the index stored for this cell in its defender's bridge map. The result is -1
		/// for an empty cell, an empty map or a cell with no entry.
		/// </summary>
		public int GetActiveBridgeIndex(Coord coord)
		{
			string defenderId = GetDefender(coord);
			if (!string.IsNullOrEmpty(defenderId))
			{
				int activeBridgeIndex = -1;
				var bridgesMap = GetBridgesMapForDefender(defenderId);
				if ( bridgesMap != null && bridgesMap.Count > 0 && bridgesMap.TryGetValue(coord, out activeBridgeIndex) )
				{
					return activeBridgeIndex;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns null for an empty id. Otherwise the cached map is reused, or it is rebuilt from
		/// the defender's current cells with ClanMapUtils.CalculateBridges and the shared walker
		/// when it is missing or was set to null.
		/// </summary>
		public Dictionary<Coord, int> GetBridgesMapForDefender(string defenderId)
		{
			if (string.IsNullOrEmpty(defenderId))
			{
				return null;
			}

			Dictionary<Coord, int> bridgesMap = null;
			if ( !_bridgesMap.TryGetValue(defenderId, out bridgesMap)  || bridgesMap == null)
			{
				List<Coord> coords = GetCoordsOfDefender(defenderId);
				bridgesMap = ClanMapUtils.CalculateBridges<ClanWarFieldCellRef>(coords, walker);
				_bridgesMap[defenderId] = bridgesMap;
			}
			return bridgesMap;
		}

		/// <summary>
		/// A new empty dictionary replaces the cache, so each defender's map is recalculated on its
		/// next request.
		/// </summary>
		public void ResetBridgesCache()
		{
			_bridgesMap = new Dictionary<string, Dictionary<Coord, int>>();
		}

		/// <summary>
		/// The setup is keyed by coord.ToString(). Writing the same defender again returns early
		/// without touching the cache or base state. Otherwise both the incoming and the displaced
		/// defender lose their cached bridge maps, because both sets of cells change.
		/// </summary>
		protected override void SetDefender(Coord coord, string defenderId)
		{
			string oldDefender = null;
			GetClanBaseDefendersSetup().TryGetValue(coord.ToString(), out oldDefender);
			if (oldDefender == defenderId)
			{
				//nothing is changed
				return;
			}

			if (!String.IsNullOrEmpty(defenderId))
			{
				_bridgesMap[defenderId] = null;
			}

			if (!String.IsNullOrEmpty(oldDefender))
			{
				_bridgesMap[oldDefender] = null;
			}

			base.SetDefender(coord, defenderId);
		}

		/// <summary>
		/// CanRemoveDefender and CanMoveDefender refuse the action whenever this check returns true
		/// for the source cell and defender in the current setup.
		/// </summary>
		private bool HasUnlinkedNeighbours(Coord center, string defenderId)
		{
			return ClanMapUtils.HasUnlinkedNeighbours<ClanWarFieldCellRef>(walker, center, defenderId, GetClanBaseDefendersSetup());
		}

		/// <summary>
		/// Only an occupied cell that passes the unlinked-neighbour check can be cleared.
		/// </summary>
		public bool CanRemoveDefender(Coord fromCoord)
		{
			string defenderId = GetDefender(fromCoord);
			if (String.IsNullOrEmpty(defenderId))
			{
				return false;
			}

			if (HasUnlinkedNeighbours(fromCoord, defenderId))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A defender that holds only fromCoord can always move. Otherwise toCoord must touch a
		/// same-defender cell other than fromCoord. For example, a defender on A and B moving from
		/// A to C is refused if C borders only A, and goes on to the unlinked-neighbour check if C
		/// borders B.
		/// </summary>
		public bool CanMoveDefender(Coord fromCoord, Coord toCoord)
		{
			string defenderId = GetDefender(fromCoord);
			if (String.IsNullOrEmpty(defenderId))
			{
				return false;
			}

			var oldDefendersCoords = GetCoordsOfDefender(defenderId);
			if (oldDefendersCoords.Count == 1 && oldDefendersCoords[0].Equals(fromCoord))
			{
				return true;
			}

			var oldSetup = GetClanBaseDefendersSetup();
			// The walker is shared, and several methods reposition it, so its current coord is not
			// kept between calls.
			walker.SetCurrentCoord(toCoord);
			var filteredNeighbours = walker.GetFilteredNeighbours(cell => ClanMapUtils.SameDefenderCellFilter(cell.ToCoord(), oldSetup, defenderId));

			// && binds tighter than ||, so this is false when there is no same-defender neighbour,
			// or when the only one is the cell being vacated.
			if (filteredNeighbours.Count == 0 || filteredNeighbours.Count == 1 && filteredNeighbours[0].ToCoord().Equals(fromCoord))
			{
				return false;
			}

			if (HasUnlinkedNeighbours(fromCoord, defenderId))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// No move rules are checked here, so callers run CanMoveDefender first. The source is
		/// freed before the target is written.
		/// </summary>
		public void MoveDefender(Coord fromCoord, Coord toCoord)
		{
			string oldDefender = GetDefender(fromCoord);

			//clean old
			FreeCell(fromCoord);

			//place onto new cell
			SetDefender(toCoord, oldDefender);
		}

		/// <summary>
		/// Both cells must hold two different defenders, and each defender must be able to move to
		/// the other's cell under CanMoveDefender.
		/// </summary>
		public bool CanSwapDefenders(Coord firstCoord, Coord secondCoord)
		{
			string firstDefenderId = GetDefender(firstCoord);
			string secondDefenderId = GetDefender(secondCoord);
			if (String.IsNullOrEmpty(firstDefenderId) || String.IsNullOrEmpty(secondDefenderId) || firstDefenderId == secondDefenderId)
			{
				return false;
			}

			if (!CanMoveDefender(firstCoord, secondCoord) || !CanMoveDefender(secondCoord, firstCoord))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The checks run in this order: the clan-wide bridge total is below the clan maximum,
		/// toCoord is a direct neighbour, the source is occupied, the target is empty, and the
		/// defender's cell count is below its personal limit from contribution experience. With a
		/// limit of 3, a defender already on 3 cells gets false.
		/// </summary>
		public bool CanExpandDefender(Coord fromCoord, Coord toCoord)
		{
			if (GetBridgesTaken() >= _clanRules.GetClanMaxBridgesCount())
			{
				return false;
			}

			// Positions the walker so that neighbourCoords lists the cells adjacent to fromCoord.
			walker.SetCurrentCoord(fromCoord);

			if (!walker.neighbourCoords.Contains(toCoord))
			{
				return false;
			}

			string defenderId = GetDefender(fromCoord);
			if (String.IsNullOrEmpty(defenderId))
			{
				return false;
			}

			string newToDefenderId = GetDefender(toCoord);
			if (!String.IsNullOrEmpty(newToDefenderId))
			{
				return false;
			}

			List<Coord> allDefenderBridges = GetCoordsOfDefender(defenderId);
			ClanMemberState cms = _clanRules.GetMember(defenderId);
			if (allDefenderBridges.Count >= _playRules.GetPersonalRules().GetMaxBridgesCountByContribExp(cms.contribExp))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// fromCoord is not freed, so the defender gains one more cell.
		/// </summary>
		public void ExpandDefender(Coord fromCoord, Coord toCoord)
		{
			string defenderId = GetDefender(fromCoord);

			//place onto new cell
			SetDefender(toCoord, defenderId);
		}

		/// <summary>
		/// Both ids are read before either write, because the first SetDefender overwrites
		/// fstCoord.
		/// </summary>
		public void SwapDefenders(Coord fstCoord, Coord sndCoord)
		{
			string sndDefId = GetDefender(sndCoord);
			string fstDefId = GetDefender(fstCoord);

			SetDefender(fstCoord, sndDefId);
			SetDefender(sndCoord, fstDefId);
		}

		public void AssignNewDefender(Coord coord, string newDefender)
		{
			string oldDefender = GetDefender(coord);
			SetDefender(coord, newDefender);
		}

		/// <summary>
		/// Takes the lock locally for the current player without a server request.
		/// ApplyClanBaseSetup uses it after the server rejects a setup.
		/// </summary>
		private void LockBaseManagement()
		{
			LockBaseManagement(_clanRules.GetCurrentMember().player_info.playerId);
		}

		/// <summary>
		/// SUCCESS locks for the current player. LOCKED records the other locker and starts the
		/// 30-second local lock. NOT_IN_CLAN and INVALID_ACCESS_LEVEL show a warning whose action
		/// refreshes the clan status. Whatever the status, the auto-resolver is switched back on,
		/// the dialog hidden and onFinish invoked.
		/// </summary>
		public void LockBaseManagement(System.Action onFinish)
		{
			DialogWait.ShowModal();

			Env.netflow.DisableAutoResolver();
			// Shows its own wait dialog, which ForceUpdateStatus hides through both its success
			// and failure callbacks.
			System.Action updateClanState = () =>
			{
				DialogWait.ShowModal();
				Env.clan.ForceUpdateStatus( DialogWait.HideModal, DialogWait.HideModal );
			};

			Env.cgs.SendCmd_lockClanBase(s =>
			{
				switch (s.status)
				{
					case Cmd_lockClanBase.Status.SUCCESS:
					{
						LockBaseManagement(_clanRules.GetCurrentMember().player_info.playerId);
						break;
					}
					case Cmd_lockClanBase.Status.LOCKED:
					{
						LockBaseManagement(s.lockerPlayerId);
						StartLocalLock();
						break;
					}
					case Cmd_lockClanBase.Status.NOT_IN_CLAN:
					{
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY, updateClanState);
						break;
					}
					case Cmd_lockClanBase.Status.INVALID_ACCESS_LEVEL:
					{
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_EDIT_CLAN_BASE_INVALID_ACCESS_LEVEL, updateClanState);
						break;
					}
				}
				Env.netflow.EnableAutoResolver();
				DialogWait.HideModal();
				onFinish.InvokeEvent();
			});
		}

		public bool IsBaseLocalLocked()
		{
			return Env.localWatchdog.Contains(LOCAL_WATCHDOG_BEFORE_LOCAL_UNLOCK);
		}

		private void StartLocalLock()
		{
			Env.localWatchdog.AddWatchdogItem(LOCAL_WATCHDOG_BEFORE_LOCAL_UNLOCK, Env.serverTime.UtcNow.AddSeconds(30));
		}

		/// <summary>
		/// SUCCESS stores the requested list. ALREADY_CHANGED stores the server's list and shows a
		/// warning. Only these two statuses call onFinish. The too-many-slots warning offers a base
		/// resync.
		/// </summary>
		public void ChangeWarSlots(List<int> newWarSlots, System.Action onFinish)
		{
			DialogWait.ShowModal();

			Env.netflow.DisableAutoResolver();
			System.Action updateClanState = () =>
			{
				DialogWait.ShowModal();
				Env.clan.ForceUpdateStatus( DialogWait.HideModal, DialogWait.HideModal );
			};

			Env.cgs.SendCmd_changeWarSlots(new Cmd_changeWarSlots.Request.Parameters() { warSlots = newWarSlots}, s =>
			{
				switch ( s.status )
				{
					case Cmd_changeWarSlots.Status.SUCCESS:
					{
						SetWarSlots(newWarSlots, s.lastChangeTime);
						onFinish.InvokeEvent();
						break;
					}
					case Cmd_changeWarSlots.Status.ALREADY_CHANGED:
					{
						SetWarSlots(s.warSlots, s.lastChangeTime);
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.WAR_SLOTS_ALREADY_CHANGED);
						onFinish.InvokeEvent();
						break;
					}
					case Cmd_changeWarSlots.Status.NOT_IN_CLAN:
					{
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY, updateClanState);
						break;
					}
					case Cmd_changeWarSlots.Status.INVALID_ACCESS_LEVEL:
					{
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_CHANGE_WAR_SLOTS_INVALID_ACCESS_LEVEL, updateClanState);
						break;
					}
					case Cmd_changeWarSlots.Status.YOU_SELECT_TOO_MANY_WAR_SLOTS:
					{
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_SELECT_TOO_MANY_WAR_SLOTS, SyncClanBase);
						break;
					}
				}
				Env.netflow.EnableAutoResolver();
				DialogWait.HideModal();
			});
		}

		/// <summary>
		/// Follows the same flow as ChangeWarSlots for scheduling slots. SUCCESS and
		/// ALREADY_CHANGED also post the clan chat notice.
		/// </summary>
		public void ChangeSchedulingWarSlots(List<int> newWarSlots, System.Action onFinish)
		{
			DialogWait.ShowModal();

			Env.netflow.DisableAutoResolver();
			System.Action updateClanState = () =>
			{
				DialogWait.ShowModal();
				Env.clan.ForceUpdateStatus( DialogWait.HideModal, DialogWait.HideModal );
			};

			Env.cgs.SendCmd_changeSchedulingWarSlots(new Cmd_changeSchedulingWarSlots.Request.Parameters() { schedulingWarSlots = newWarSlots}, s =>
			{
				switch ( s.status )
				{
					case Cmd_changeSchedulingWarSlots.Status.SUCCESS:
					{
						SetSchedulingWarSlots(newWarSlots, s.lastChangeTime);
						ClanChatNotificationOfChangeScheduling();
						onFinish.InvokeEvent();
						break;
					}
					case Cmd_changeSchedulingWarSlots.Status.ALREADY_CHANGED:
					{
						SetSchedulingWarSlots(s.schedulingWarSlots, s.lastChangeTime);
						ClanChatNotificationOfChangeScheduling();
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.WAR_SLOTS_ALREADY_CHANGED);
						onFinish.InvokeEvent();
						break;
					}
					case Cmd_changeSchedulingWarSlots.Status.NOT_IN_CLAN:
					{
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVE_NO_CLAN_ALREADY, updateClanState);
						break;
					}
					case Cmd_changeSchedulingWarSlots.Status.INVALID_ACCESS_LEVEL:
					{
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CANT_CHANGE_WAR_SLOTS_INVALID_ACCESS_LEVEL, updateClanState);
						break;
					}
					case Cmd_changeSchedulingWarSlots.Status.YOU_SELECT_TOO_MANY_WAR_SLOTS:
					{
						ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_SELECT_TOO_MANY_WAR_SLOTS, SyncClanBase);
						break;
					}
				}
				Env.netflow.EnableAutoResolver();
				DialogWait.HideModal();
			});
		}

		/// <summary>
		/// Nothing happens while the local player is editing the base or when the cell already
		/// holds this player. An empty cell is assigned locally; an occupied cell triggers a
		/// partial resync of the map and setup. Any exception is logged and the whole base is
		/// resynced.
		/// </summary>
		public void PlayerJoinedClan(Coord coord, string playerId)
		{
			if (IsBaseInEditMode())
			{
				return;
			}

			var defenderId = GetDefender(coord);
			if ( defenderId == playerId )
			{
				return;
			}

			try
			{
				if (string.IsNullOrEmpty(defenderId))
				{
					//no need to sync becouse we will sync old members firsrt before player's join
					AssignNewDefender(coord, playerId);
				}
				else
				{
					//sync partly new members
					SyncBaseSetup();
				}
			}
			catch (Exception e)
			{
				Crittercism.Crittercism.LogHandledException(e);
				SyncClanBase();
			}
		}

		/// <summary>
		/// The local player's own departure is ignored. Any other player is removed from the setup,
		/// and a failure is logged and followed by a base resync.
		/// </summary>
		public void PlayerLeavedClan(string playerId)
		{
			try
			{
				if (playerId == zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId)
				{
					// we're leaved clan
					return;
				}

				RemoveDefender(playerId);
			}
			catch (Exception e)
			{
				Crittercism.Crittercism.LogHandledException(e);
				SyncClanBase();
			}
		}

		private void ClanChatNotificationOfChangeScheduling()
		{
			string chatNotificationMessage = Strings.GetStringFormat("LID_CHAT_CLAN_CHANGE_SCHEDULING");
			Env.chat.SendClanChatNotification(chatNotificationMessage, true);
		}

		/// <summary>
		/// Every call also posts the scheduling-change chat notice, including calls from
		/// ChangeWarSlots.
		/// </summary>
		public override void SetWarSlots(List<int> warSlots, DateTime now)
		{
			base.SetWarSlots(warSlots, now);
			ClanChatNotificationOfChangeScheduling();
		}

		public override void SetSchedulingWarSlots(List<int> schedulingWarSlots, DateTime now)
		{
			base.SetSchedulingWarSlots(schedulingWarSlots, now);
		}

		/// <summary>
		/// The base effect is applied only in the server's callback, after which both war-slot
		/// messages are broadcast.
		/// </summary>
		public override void CheatForceFuture()
		{
			DialogWait.ShowModal();

			Env.netflow.DisableAutoResolver();
			Env.cgs.SendCmd_cheatForceFuture(s =>
			{
				base.CheatForceFuture();
				GameMessenger.Get<MessageWarSlotsChanged>().Send();
				GameMessenger.Get<MessageSchedulingWarSlotsChanged>().Send();

				Env.netflow.EnableAutoResolver();
				DialogWait.HideModal();
			});
		}

		/// <summary>
		/// Pushes are dropped while the clan service does not accept them, and when they were sent
		/// before the last base state update. A body that decodes to null skips the state change,
		/// although the slot subjects still broadcast their message. An exception is logged and
		/// triggers a base resync.
		/// </summary>
		private void OnPushReceived(ServerPushPacket push)
		{
			if ( !Env.clan.pushesAccepted )
			{
				//atomic syncing
				return;
			}

			// A push sent at t=5 after a state update at t=6 carries older data and is discarded.
			if( push.sendTime < Env.clan.lastClanBaseStateUpdate )
			{
				//server does not garantee position in queue for pushes
				return;
			}

			try
			{
				switch (push.subject)
				{
					case "ClanBaseSetup_Setup_Push":
					{
						var baseWarChangedBody = JSON.JSONCodec.Decode<ClanBaseSetupUpdateBody>(push.body, "Zenmetor.ContractKiller3.Game.Server.");
						if ( baseWarChangedBody != null )
						{
							_clanState.clanInventory.SetMapDefendersSetup(baseWarChangedBody.defendersSetup);
							// Raising this event also runs OnClanBaseStateUpdated here, which
							// clears the bridge caches for the new setup.
							Env.clan.clanBaseStateUpdated.InvokeEvent();
						}
						break;
					}
					case "ClanBase_schedulingSlots_Push":
					{
						var clanSchedulingWarSlotsChangedBody = JSON.JSONCodec.Decode<ClanSchedulingWarSlotsChangedBody>(push.body, "Zenmetor.ContractKiller3.Game.Server.");
						if ( clanSchedulingWarSlotsChangedBody != null )
						{
							SetSchedulingWarSlots(clanSchedulingWarSlotsChangedBody.schedulingWarSlots, clanSchedulingWarSlotsChangedBody.lastChangeTime);
						}

						GameMessenger.Get<MessageSchedulingWarSlotsChanged>().Send();
						break;
					}
					case "ClanBase_activeSlotsChanged_Push":
					{
						var warSlotsChangedBody = JSON.JSONCodec.Decode<ClanwarSlotsChangedBody>( push.body, "Zenmetor.ContractKiller3.Game.Server." );
						if ( warSlotsChangedBody != null )
						{
							// The value is written straight into clan state, bypassing
							// SetWarSlots, so no chat notice is sent and no change time is stored.
							_clanState.warSlots = warSlotsChangedBody.warSlots;
						}

						GameMessenger.Get<MessageWarSlotsChanged>().Send();
						break;
					}
				}
			}
			catch (Exception e)
			{
				Crittercism.Crittercism.LogHandledException(e);
				SyncClanBase();
			}
		}

		/// <summary>
		/// Runs after a member sync. Every defender whose id is no longer among the members is
		/// removed from the setup.
		/// </summary>
		private void CheckRemovedMembers()
		{
			var clanMembersIds = new HashSet<string>(_clanState.members.Select(m => m.player_info.playerId));

			foreach (var pair in _clanState.clanInventory.GetMapDefendersSetup())
			{
				string defenderId = pair.Value;
				if (!String.IsNullOrEmpty(defenderId) && !clanMembersIds.Contains(defenderId))
				{
					//someone goes out
					RemoveDefender(defenderId);
				}
			}
		}

		private void SyncMembers()
		{
			Env.clan.SyncClan(ClanService.SyncState.CLAN_MEMBERS, CheckRemovedMembers);
		}

		private void SyncClanBase()
		{
			Env.clan.SyncClan(ClanService.SyncState.CLAN_BASE);
		}

		/// <summary>
		/// The defenders-setup sync starts only in the completion of the equipped-map sync.
		/// </summary>
		private void SyncBaseSetup()
		{
			//first sync current base map
			Env.clan.SyncClan(new List<string>() { "equippedClanBaseMap" }, () =>
			{
				//than sync defenders setup
				Env.clan.SyncClan(new List<string>() { _clanState.clanInventory.GetMapDefendersSetupAttribute() });
			});
		}

		/// <summary>
		/// Runs after every base state change, so bridge data computed for the old layout is not
		/// reused.
		/// </summary>
		private void OnClanBaseStateUpdated()
		{
			_totalBridgesTaken = -1;
			_bridgesMap.Clear();
		}
	}
}
