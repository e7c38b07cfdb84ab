/*
 * Runs the client side of an invasion mission: finding a free invasion, starting a mission,
 * finishing it, then showing the result and the steps that follow. Each step sends a server
 * command and shows a modal wait dialog until the response arrives. Local state changes go through
 * overloads that take the server's values, such as the find time, mission id and start time.
 * Starting sets the GameplayRunning flag and pauses help notifications; finishing resets the flag
 * and resumes them.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;
using System;
using System.Collections.Generic;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class ClientInvasionRules : InvasionRules
	{
		private static Action invasionBotRefChangedHandler;
		private static Action activeInvasionMissionFinishedHandler;

		public ClientInvasionRules(PlayRules playRules, StoreRules storeRules, IReference reference)
			:base(playRules, storeRules, reference)
		{}

		/// <summary>
		/// Contacts the server only when the next invasion is not already free; otherwise
		/// onComplete runs at once. On the server path, onComplete runs before the wait dialog is
		/// hidden.
		/// </summary>
		public void FindFreeInvasion(Action onComplete)
		{
			if (Env.play.rules.gameState.nextInvasionWillBeFree == false)
			{
				DialogWait.ShowModal();
				Env.cgs.SendCmd_findFreeInvasion((FindFreeInvasionCmdResponse resp) =>
				{
					FindFreeInvasion(resp.findFreeTime);
					LangUtils.InvokeEvent(onComplete);
					DialogWait.HideModal();
				});
			}
			else
				LangUtils.InvokeEvent(onComplete);
		}

		/// <summary>
		/// Local state is cancelled first, and the server is told without waiting for a reply.
		/// </summary>
		public void CancelFreeInvasionMission()
		{
			CancelFreeInvasion();
			Env.cgs.SendCmd_cancelFreeInvasion(null);
		}

		/// <summary>
		/// The wait dialog and the gameplay flag are set before the queue is flushed, so the start
		/// command is sent only after the queued operations.
		/// </summary>
		public void StartInvasionMission(bool forRealMonel, Action onComplete = null)
		{
			DialogWait.ShowModal();
			Env.flags.Set(EnvFlags.GameplayRunning);
			Env.netflow.FlushOperationsQueue(()=>StartInvasionMissionImpl(forRealMonel, onComplete));
		}
		
		/// <summary>
		/// Notifications resume as soon as the response arrives. Result processing and the
		/// mission-ended analytics wait until the mail and leaderboard sync completes.
		/// </summary>
		public void FinishInvasionMission(MissionResult mResult, MissionStats mStats)
		{
			DialogWait.ShowModal();
			Env.cgs.SendCmd_finishInvasionMission(new FinishInvasionMissionCmdParams{result = mResult, stats = mStats}, (FinishInvasionMissionCmdResponse resp) => 
			{
				DialogWait.HideModal();
				Env.serverTime.UpdateServerTime(resp.serverTime);
				PrototypeGame.Mission = null;			
				Env.SyncMailLeaderboards(()=>
				{
					ProcessFinishInvasionMission(resp, mResult.armorSufferedDamage);
					Env.gameAnalytics.PROG__MISSION_ENDED(resp.win, true);
				});
				
				Env.helpShift.ResumeDisplayNotifications();
			});
		}
		
		/// <summary>
		/// A PVPEvent bot takes precedence over a PVPBracketEvent bot. Null if neither current
		/// event has one.
		/// </summary>
		public InvasionBotRef activeInvasionBotRef
		{
			get
			{
				PVPEventRef pvpEventRef = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(EventType.PVPEvent);
				if (pvpEventRef != null && pvpEventRef.invasionBotRef != null)
				{
					return pvpEventRef.invasionBotRef;
				}

				PVPEventRef bracketEventRef = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(EventType.PVPBracketEvent);
				if (bracketEventRef != null && bracketEventRef.invasionBotRef != null)
				{
					return bracketEventRef.invasionBotRef;
				}

				return null;
			}
		}

		/// <summary>
		/// Paused notifications are resumed in FinishInvasionMission. The start is recorded locally
		/// and energy listeners are updated before the mission scene is loaded.
		/// </summary>
		void StartInvasionMissionImpl(bool forRealMoney, Action onComplete)
		{
			DialogWait.ShowModal();
			Env.helpShift.PauseDisplayNotifications();
			Env.cgs.SendCmd_startInvasionMission(new StartInvasionMissionCmdParams{forCurrency = forRealMoney}, (StartInvasionMissionCmdResponse resp) =>
			{
				Analytics.Calculator.RememberVictoriesBeforeFreeInvasion();
				if(forRealMoney)
				    Env.gameAnalytics.ECO__CURRENCY_SINK_TO_FIND_INVADER();
				
				StartInvasionMission(resp.mission_id, forRealMoney, resp.startTime);
				GameMessenger.Get<MessageEnergyChanged>().Send(_playRules.gameState.PlayerData.EnergyBars);
				LoadInvasionMission(resp);
				LangUtils.InvokeEvent(onComplete);
				DialogWait.HideModal();
				Env.gameAnalytics.PROG__MISSION_STARTED__PVP(0);
			});
        }

		void LoadInvasionMission(StartInvasionMissionCmdResponse response)
		{
			// The server's mission id selects the mission data. The enemy AI, SG and robot levels
			// come from the response.
			MissionRef mission = _reference.Find<MissionRef>((InternedString)response.mission_id);
			PrototypeGame.Mission = MissionDescriptor.CreateInvasionMission(mission, response.enemy_ai_level, response.enemy_sg_level, response.enemy_robot_level);
			PrototypeGame.Start();
		}
		
		void ProcessFinishInvasionMission(FinishInvasionMissionCmdResponse response, float armorSufferedDamage)
		{
			Env.flags.Reset(EnvFlags.GameplayRunning);

			if (Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
				Env.gameAnalytics.tutorial.TryProcessQueue();

			// Dropped item ids with no matching store item are skipped.
			List<StoreItemRef> droppedItems = new List<StoreItemRef>();
			if (response.dropped_store_items != null && response.dropped_store_items.Count > 0)
			{
				response.dropped_store_items.ForEach(i => {
					StoreItemRef itemRef = _reference.Get<StoreItemRef>((InternedString)i);
					if(itemRef != null)
						droppedItems.Add(itemRef);
				});
			}
			
			// AP is read before the finish is applied, so the gain can be passed on. For example,
			// 120 before and 150 after gives 30.
			int oldAP = _playRules.gameState.AP;
			string missionId = _playRules.gameState.ActiveInvasionMissionID;
			
			FinishInvasionMission(response.serverTime, response.win, response.points, droppedItems);			
			_playRules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);
			
			// The dialog runs this sequence through sequence.Start. The signal step holds the
			// sequence until the PVP score reward calls FireSignal; then OnFinish finalizes the
			// mission.
			ActionSequence sequence = new ActionSequence();
			
			ActionCall onResultDialogCloseStarted = new ActionCall(()=>
			{
				GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
			});
			sequence.Add(onResultDialogCloseStarted);
			
            ActionSignal checkPVPEventScoreFinishedSignal = new ActionSignal();
            ActionCall checkPVPEventScore = new ActionCall(()=>
            {
                Env.play.ProcessPVPEventScoreReward (_playRules.gameState.AP - oldAP,
                                             checkPVPEventScoreFinishedSignal.FireSignal);
            });
            sequence.Add(checkPVPEventScore);
            sequence.Add(checkPVPEventScoreFinishedSignal);
			
			sequence.OnFinish += (GameAction g) =>
			{
				FinalizeInvasionMission();
			};

            InvasionBotRef invasionBotRef = GetActiveInvasionBotRef();
            // A loss gives no reward. A win uses the active bot's reward.
            RewardRef reward = !response.win ? null : invasionBotRef.rewardRef;
			ResultPVEDialog dialog = ResultPVEDialog.Create(response.win,
			                                                reward,
			                                                response.dropped_store_items,
			                                                sequence.Start,
			                                                missionId, true);
			dialog.SetAPReward(response.points);
		}

		void FinalizeInvasionMission()
		{
			LoadingScreen.ShowDefaultLoading();

			ActionSequence sequence = new ActionSequence();
			// The one-frame wait makes LevelFinished go out on the frame after the loading screen
			// is shown.
			sequence.Add(new ActionWait1Frame());
			sequence.Add(new ActionCall(()=>
			{
				GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelFinished);
			}));
			
			sequence.Start();
		}
	}
}
