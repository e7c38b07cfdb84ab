/*
 * For elite missions, or missions with enemy specialists, shows a robot-shield explanation and
 * listens for shield changes. The first shield damage, first recovery and first depletion each
 * replace the shown message once. FinalizeSequence hides the message, unsubscribes and stores
 * completion. Until it runs, the tutorial is not recorded as completed.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using static Zenmetor.ContractKiller3.PrototypeGame;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ContextualTutorialStep_RobotShields : ContextualTutorialStep, Message.ISubscriber, MessageUnitShieldChanged.ISubscriber
	{
		private bool _triggeredShieldDamage;
		private bool _triggeredShieldRecovery;
		private bool _triggeredShieldDepletion;

		public ContextualTutorialStep_RobotShields() { }

		public override void TryToActivate(object obj, TutorialHUD thud)
		{
			base.TryToActivate(obj, thud);
			
			var enemySpecialists = Mission.GetEnemySpecialists();

			// An elite mission qualifies even without specialists, and a null specialist list
			// counts as none.
			bool hasEnemySpecialists = Mission.IsElite || (enemySpecialists != null && enemySpecialists.Count > 0);
			
			if (CanShowMissionContextualTutorial())
			{
				if (hasEnemySpecialists && !IsTutorialCompleted())
				{
					// The flag is set before starting, so StopTutorialSequence knows the shield
					// subscription has to be removed.
					isTutorialActive = true;

					StartTutorialSequence(null);
				}
			}
		}

		protected override void StartTutorialSequence(object obj)
		{
			base.StartTutorialSequence(obj);

			GameMessenger.Get<MessageUnitShieldChanged>().Subscribe(this);

			_thud.Message.ShowLocalized("LID_CONTEXT_TUTORIAL_EXPLAIN_ROBOT_SHIELDS");
		}

		public override void StopTutorialSequence()
		{
			if (isTutorialActive)
			{
				GameMessenger.Get<MessageUnitShieldChanged>().Unsubscribe(this);
			}

			base.StopTutorialSequence();
		}

		public override void FinalizeSequence()
		{
			// Completion is stored only here, so a tutorial stopped without FinalizeSequence can
			// be shown again in a later mission.
			if (isTutorialActive)
			{
				_thud.Message.Hide();
				GameMessenger.Get<MessageUnitShieldChanged>().Unsubscribe(this);

				CompleteTutorial();
			}
		}

		#region MessageUnitShieldChanged.ISubscriber
		public void OnUnitShieldChanged(Actor.DestructibleActor actor, float delta)
		{
			// A positive delta means recovery and a negative delta means damage, while zero is
			// ignored. Depletion is checked only on damage, once the actor has no robot shield
			// left.
			if (delta > 0)
			{
				TryTriggerShieldRecovery();
			}
			else if (delta < 0)
			{
				TryTriggerShieldDamage();
				
				if (!actor.destructible.HasRobotShield)
				{
					TryTriggerShieldDepletion();
				}
			}
		}
		#endregion

		private void TryTriggerShieldDamage()
		{
			// Each of the three messages is shown at most once per instance, because nothing here
			// resets these flags.
			if (_triggeredShieldDamage)
			{
				return;
			}

			_triggeredShieldDamage = true;

			// The current message is hidden immediately so the new one replaces it instead of
			// waiting.
			_thud.Message.HideImmediate();
			_thud.Message.ShowLocalized("LID_CONTEXT_TUTORIAL_ROBOT_SHIELD_DAMAGED");
		}

		private void TryTriggerShieldRecovery()
		{
			if (_triggeredShieldRecovery)
			{
				return;
			}

			_triggeredShieldRecovery = true;

			_thud.Message.HideImmediate();
			_thud.Message.ShowLocalized("LID_CONTEXT_TUTORIAL_ROBOT_SHIELD_RECOVERED");
		}

		private void TryTriggerShieldDepletion()
		{
			if (_triggeredShieldDepletion)
			{
				return;
			}

			_triggeredShieldDepletion = true;

			_thud.Message.HideImmediate();
			_thud.Message.ShowLocalized("LID_CONTEXT_TUTORIAL_ROBOT_SHIELD_DEPLETED");
		}
	}
}
