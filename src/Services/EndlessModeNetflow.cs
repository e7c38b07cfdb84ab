/*
 * Runs the client side of an endless-mode mission against the server. StartMission, Checkpoint and
 * FinishMission each send a command, then apply the server's response to the endless rules, the
 * saved game state and analytics. Scores are sent as the difference from the score stored at the
 * last checkpoint, so the checkpoint values in gameState must match what the server last accepted.
 * StartMission pauses help notifications and marks gameplay as running, and FinishMission's
 * response undoes both. Checkpoint and finish each end in a result dialog, whose next-button
 * callback either resumes play or leaves the level.
 */
using System;
using System.Collections.Generic;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Services
{
	public class EndlessModeNetflow
	{
		protected readonly PlayRules _playRules;

		public EndlessModeNetflow(PlayRules playRules)
		{
			this._playRules = playRules;
		}

		public void StartMission(string missionID, string ticketID)
		{
			// Notifications are resumed only in FinishMission's response handler. The
			// GameplayRunning flag is likewise reset only in ProcessFinishMission.
			Env.helpShift.PauseDisplayNotifications();
			Env.flags.Set(EnvFlags.GameplayRunning);
			Env.cgs.SendCmd_startEndlessMission(new StartEndlessMissionCmdParams
			{
				missionID = missionID,
				ticketID = ticketID
			}, delegate(StartEndlessMissionCmdResponse response)
			{
				// Local endless state starts only after the server replies, using the server's
				// rewards, time and reward index.
				this._endlessModeRules.StartMission(missionID, ticketID, response.rewards, response.serverTime, response.endlessModeRewardIndex);
				// The currency-sink event is logged only when a ticket was used; an empty ticketID
				// skips it.
				if (!string.IsNullOrEmpty(ticketID))
				{
					TicketRef ticket = this._playRules.reference.Get<TicketRef>(ticketID);
					string endlessModeTicketCurrency = this._playRules.GetCurrencyRules().GetEndlessModeTicketCurrency();
					Env.gameAnalytics.ECO__CURRENCY_SINK_TO_BUY_ENDLESS_MODE_TICKET(ticket, ticket.price, endlessModeTicketCurrency);
				}
				Env.gameAnalytics.PROG__MISSION_STARTED();
			});
		}

		public void FinishMission(long currentScore, int currentFloor, MissionResult missionResult, bool highScore)
		{
			// Only the score earned since the last accepted checkpoint is sent. Example: a
			// currentScore of 12500 with a stored checkpoint score of 10000 sends 2500. The
			// difference is cast to int.
			int scoreFromLastCheckpoint = (int)(currentScore - this._playRules.gameState.endlessModeScoreFromLastCheckpoint);
			// These values are recorded before the request is sent, independent of the server's
			// reply.
			Env.staticData.LastMissionCompleted = missionResult.win;
			Env.staticData.LastMissionIsEndless = true;
			Env.staticData.MapChangesShowed = false;
			Env.staticData.RateMeShowed = false;
			ObjectiveResult result = GameplayController.ObjectiveController.Objective.Result;
			PlayerPrefs.SetInt("LastMissionObjectiveResult", (int)result);
			Env.cgs.SendCmd_finishEndlessMission(new FinishEndlessMissionCmdParams
			{
				additionalScore = scoreFromLastCheckpoint,
				currentFloor = currentFloor,
				result = missionResult
			}, delegate(FinishEndlessMissionCmdResponse response)
			{
				this.ProcessFinishMission(scoreFromLastCheckpoint, currentFloor, response, missionResult.armorSufferedDamage, highScore);
				Env.helpShift.ResumeDisplayNotifications();
			});
		}

		private void ProcessFinishMission(long scoreFromLastCheckpoint, int currentFloor, FinishEndlessMissionCmdResponse response, float armorSufferedDamage, bool highScore)
		{
			Env.flags.Reset(EnvFlags.GameplayRunning);
			int checkpointFloor = this._playRules.gameState.endlessModeFloorFromLastCheckpoint;
			// When the floor has changed, the unsent score and floor are added to gameState
			// temporarily, so the high-score check and mission-end analytics see the full total.
			// The second floor check removes them again, so CheckPoint applies them once. Example:
			// 10000 stored on floor 3, plus 2500 on floor 4, reads 12500/floor 4 during the check
			// and goes back to 10000/floor 3 before CheckPoint(2500, 4, ...). When the floor is
			// unchanged, only the stored checkpoint score is compared.
			if (currentFloor != checkpointFloor)
			{
				this._playRules.gameState.endlessModeScoreFromLastCheckpoint += scoreFromLastCheckpoint;
				this._playRules.gameState.endlessModeFloorFromLastCheckpoint = currentFloor;
			}
			long finalScore = this._playRules.gameState.endlessModeScoreFromLastCheckpoint;
			if (finalScore > this._playRules.gameState.endlessModeHiScore)
			{
				this._playRules.gameState.endlessModeHiScore = finalScore;
			}
			Env.gameAnalytics.PROG__MISSION_ENDED(false, false);
			Analytics.Calculator.SetPlayerPVPReward(null);
			PrototypeGame.Mission = null;
			if (currentFloor != checkpointFloor)
			{
				this._playRules.gameState.endlessModeScoreFromLastCheckpoint -= scoreFromLastCheckpoint;
				this._playRules.gameState.endlessModeFloorFromLastCheckpoint = checkpointFloor;
			}
			// The last checkpoint is applied with false here, unlike the true used by Checkpoint,
			// before the endless rules are finished.
			this._endlessModeRules.CheckPoint(scoreFromLastCheckpoint, currentFloor, response.rewards, response.serverTime, false, response.endlessModeRewardIndex);
			this._endlessModeRules.FinishMission();
			this._playRules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);
			// When the dialog closes, ResultDialogClosed is sent and the loading screen is shown
			// at once. LevelFinished is sent one frame later through the ActionSequence.
			Action onNextTapped = delegate
			{
				GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
				LoadingScreen.ShowDefaultLoading();
				new ActionSequence(new GameAction[]
				{
					new ActionWait1Frame(),
					new ActionCall(delegate
					{
						GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelFinished);
					})
				}).Start();
			};
			this.ShowReslutDialog(onNextTapped, false, highScore);
		}

		public void Checkpoint(long currentScore, int currentFloor, float armorSufferedDamage, List<MissionResult.Consumable> consumables, bool highScore)
		{
			// Uses the same delta-from-last-checkpoint scheme as FinishMission.
			int scoreFromLastCheckpoint = (int)(currentScore - this._playRules.gameState.endlessModeScoreFromLastCheckpoint);
			// Gameplay is frozen and blocked by a modal until the player taps next on the result
			// dialog, whose callback pops the time scale and hides the modal.
			Env.playTime.PushTimeScale(0f);
			DialogWait.ShowModal();
			Env.cgs.SendCmd_checkPointEndlessMission(new CheckPointEndlessMissionCmdParams
			{
				additionalScore = scoreFromLastCheckpoint,
				currentFloor = currentFloor,
				armorSufferedDamage = armorSufferedDamage,
				usedConsumables = consumables
			}, delegate(CheckPointEndlessMissionCmdResponse response)
			{
				// On INVALID_SCORE the handler returns before CheckPoint, so no rewards or state
				// are applied. The freeze and the modal stay in place, and the dialog's button
				// restarts the game.
				if (response.status == CheckPointEndlessMissionCmdResponse.Status.INVALID_SCORE)
				{
					string title = Strings.GetString("LID_WARNING");
					string message = Strings.GetString("LID_YOU_GET_WRONG_SCORE_FROM_LAST_CHECKPOINT");
					Env.crittercism.LeaveBreadcrumb("set_restart_as_endless_invalid_score_action");
					StandardDialog.CreateWithButton(title, message, new Action(Env.Restart), "RESTART");
					return;
				}
				this._endlessModeRules.CheckPoint(scoreFromLastCheckpoint, currentFloor, response.rewards, response.serverTime, true, response.endlessModeRewardIndex);
				this._playRules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);
				Action onNextTapped = delegate
				{
					Env.playTime.PopTimeScale();
					DialogWait.HideModal();
				};
				this.ShowReslutDialog(onNextTapped, true, highScore);
				// Reads the checkpoint floor from gameState after CheckPoint has run.
				Env.gameAnalytics.PROG__ENDL_SYNC(Env.play.rules.gameState.endlessModeFloorFromLastCheckpoint);
			});
		}

		private void ShowReslutDialog(Action onNextTapped, bool isCheckpoint, bool highScore)
		{
			// Endless stats are reset right after the dialog is created, for both checkpoints and
			// finishes.
			ResultCheckpointDialog.Create(onNextTapped, isCheckpoint, highScore);
			GameplayController.EndlessModeController.Stats.ResetStats();
		}

		protected IReference _reference
		{
			get
			{
				return this._playRules.reference;
			}
		}

		/// <summary>
		/// Fetched from _playRules on every access rather than cached.
		/// </summary>
		protected EndlessModeRules _endlessModeRules
		{
			get
			{
				return this._playRules.GetEndlessModeRules();
			}
		}
	}
}
