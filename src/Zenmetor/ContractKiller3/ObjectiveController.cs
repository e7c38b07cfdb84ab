/*
 * Creates the objective component for the current mission and passes player death and exit input
 * on to it. Awake picks the Objective subclass from the mission's objective type, adds it to the
 * same GameObject and initialises it with the mission row. Only then does Awake subscribe to
 * player and input messages; OnDestroy unsubscribes. OnObjectiveResult adds the default win
 * sequence when a victory named none, and it sets FinalSequences to null when the list is still
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Sets up the mission's objective (the kind the mission names) and keeps the final sequences
	/// it asks for. The player's death fails the objective, leaving the mission forfeits it.
	/// </summary>
	public class ObjectiveController : MonoBehaviour,
		Message.ISubscriber,
		MessagePlayer.ISubscriber,
		MessageInput.ISubscriber
	{
		public Objective Objective { get; private set; }

		public List<FinalSequence> FinalSequences { get; private set; }

		/// <summary>
		/// Every result not listed, including PlayerDied and Forfeit, counts as a loss.
		/// </summary>
		public static bool IsVictory(ObjectiveResult result)
		{
			switch (result)
			{
				case ObjectiveResult.BossKilled:
				case ObjectiveResult.AllEnemiesKilled:
				case ObjectiveResult.LastNodeReached:
				case ObjectiveResult.AllBombsPlanted:
				case ObjectiveResult.AllObjectsDestroyed:
				case ObjectiveResult.ObjectsDestroyedWithTotalPrice:
				case ObjectiveResult.CheatWin:
				case ObjectiveResult.KilledSyncOpponent:
				case ObjectiveResult.SyncOpponentDisconnected:
					return true;
				default:
					return false;
			}
		}

		private void Awake()
		{
			FinalSequences = new List<FinalSequence>();
			// Reads the current mission, so a mission must be loaded before this component wakes.
			var missionRef = PrototypeGame.Mission.Ref;
			Objective = CreateObjective(missionRef.objective);
			Objective.Init(missionRef);
			// Subscriptions come after Objective is created and initialised, so death and exit
			// messages always find an objective.
			GameMessenger.Get<MessagePlayer>().Subscribe(this);
			GameMessenger.Get<MessageInput>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.Get<MessagePlayer>().Unsubscribe(this);
			GameMessenger.Get<MessageInput>().Unsubscribe(this);
		}

		private Objective CreateObjective(ObjectiveType type)
		{
			switch (type)
			{
				case ObjectiveType.KillBoss:
				case ObjectiveType.KillMinionsThenBoss:
					// Both boss types use the same objective class.
					return gameObject.AddComponent<ObjectiveKillBoss>();
				case ObjectiveType.KillBossOnly:
					return gameObject.AddComponent<ObjectiveKillBossOnly>();
				case ObjectiveType.KillBossWithHeadshot:
					return gameObject.AddComponent<ObjectiveKillBossWithHeadshot>();
				case ObjectiveType.DestroyObject:
					return gameObject.AddComponent<ObjectiveDestroyObject>();
				case ObjectiveType.PlantBomb:
					return gameObject.AddComponent<ObjectivePlantBomb>();
				case ObjectiveType.StealthSneak:
					return gameObject.AddComponent<ObjectiveStealthSneak>();
				case ObjectiveType.KillSyncPvpOpponent:
					return gameObject.AddComponent<ObjectiveKillSyncOpponent>();
				default:
					// Any other type falls back to the kill-all objective.
					return gameObject.AddComponent<ObjectiveKillAll>();
			}
		}

		/// <summary>
		/// Shows the objective's title on the HUD as the mission starts.
		/// </summary>
		public void ShowObjectiveTitleMessage()
		{
			var message = new GUIMessage.Message();
			message.message = PrototypeGame.Mission.IsEndless
				? LocalizationHelper.ToLocalizedStringEndlessModeMessage()
				: PrototypeGame.Mission.Ref.objective.ToLocalizedStringStartMessage();
			message.lifeTime = GUIMessage.DEFAULT_FADE_TIME;
			message.priority = 1;
			message.isActual = () => true;
			GameMessenger.Get<MessageShowHUDMessage>().Send(message);
		}

		/// <summary>
		/// An objective met without naming its final sequences closes with the usual win.
		/// </summary>
		internal void OnObjectiveResult(Objective objective)
		{
			// Applies only when no sequence was added and the result is a win; a loss with no
			// sequences ends with a null list.
			if (FinalSequences.Count == 0 && IsVictory(objective.Result))
			{
				var sequence = objective.GetFinalSequence(ObjectiveFinalSequenceType.PVEWin);
				if (sequence != null)
					FinalSequences.Add(sequence);
			}
			// With none to play, the final sequence state ends at once.
			if (FinalSequences.Count == 0)
				FinalSequences = null;
		}

		public void OnPlayer(MessagePlayer.Type messageType)
		{
			// Other player messages are ignored; death always fails with the death sequence.
			if (messageType == MessagePlayer.Type.Died)
				Objective.Fail(ObjectiveResult.PlayerDied, ObjectiveFinalSequenceType.FailByDeath);
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			// Only a press counts, not a release. Leaving records Forfeit but uses the same
			// FailByDeath sequence as dying.
			if (inputType == MessageInput.Type.Exit && pressed)
				Objective.Fail(ObjectiveResult.Forfeit, ObjectiveFinalSequenceType.FailByDeath);
		}
	}
}
