/*
 * Teaches the medkit once, for the Destructible passed in. A sequence waits until its health ratio
 * drops below the reference threshold while the medkit button is visible and unlocked. It then
 * grants one medkit, shows a message and an arrow, and waits until the medkit count drops.
 * Stopping while the tutorial is active takes the granted medkit back.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ContextualTutorialStep_Medkit : ContextualTutorialStep
	{
		private const string TUTORIAL_MEDKIT_LOW_HEALTH = "tutorial_medkit_low_health";

		#region Private Members
		private bool _medkitShown;
		private bool _medkitUsed;
		#endregion

		public ContextualTutorialStep_Medkit() { }

		public override void TryToActivate(object obj, TutorialHUD thud)
		{
			base.TryToActivate(obj, thud);

			if (!IsTutorialCompleted())
			{
				// Once CompleteTutorial has run in an earlier showing, this step never starts
				// again.
				StartTutorialSequence(obj);
			}
		}

		protected override void StartTutorialSequence(object obj)
		{
			// Any obj that is not a Destructible ends the method before anything is subscribed or
			// built.
			Destructible.Destructible destructible = obj as Destructible.Destructible;

			if (destructible == null)
			{
				return;
			}

			base.StartTutorialSequence(obj);

			// The step stays inactive until the low-health trigger fires, so StopTutorialSequence
			// does not remove a medkit that was never granted.
			isTutorialActive = false;
			TutorialElement medkitButton = _thud.Elements.GetFirst(TutorialElements.ItemType.MedkitButton);

			// The trigger compares destructible.hp / destructible.maxHP with this reference value,
			// so it is expressed as a fraction of full health.
			float percentage = GetReferenceValue(TUTORIAL_MEDKIT_LOW_HEALTH);

			float medkitCount = Env.play.rules.GetAmount(CountableItemType.medkit);
			_tutorialSequence = new ActionSequence(new GameAction[]
			{
				new ActionTrigger(() => CanShowMissionContextualTutorial() && destructible.hp / destructible.maxHP < percentage && medkitButton != null && medkitButton.Visible && !medkitButton.Locked),
				new ActionCall(delegate
				{
					isTutorialActive = true;
					// The step is marked completed as soon as it is shown, so it will not appear
					// again even if the medkit is never used.
					CompleteTutorial();

					AddCountableItemForTutorial(CountableItemType.medkit, 1);
					SendGUIMessage("LID_USE_MEDKIT_TO_HEAL_YOUR_SELF", 0, () => isTutorialActive);

					if (_thud != null)
					{
						_thud.Arrow.PointAt(medkitButton, UIWidget.Pivot.BottomRight);
					}


					// The baseline includes the granted medkit, so the next trigger fires after
					// one medkit is consumed.
					medkitCount = Env.play.rules.GetAmount(CountableItemType.medkit);

					_medkitShown = true;

					if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();

						_medkitShown = false;
					}
				}),

				new ActionTrigger(() => medkitCount > Env.play.rules.GetAmount(CountableItemType.medkit)),
				new ActionCall(delegate
				{
					_medkitUsed = true;

					if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();

						_medkitUsed = false;
					}

					isTutorialActive = false;

					if (_thud != null)
					{
						_thud.Arrow.Hide();
					}

					_tutorialSequence.Terminate();
					_tutorialSequence = null;
				})

			});

			_tutorialSequence.Start();
		}

		public override void StopTutorialSequence()
		{
			// Active means the medkit was granted but not yet used, so only that medkit is
			// removed.
			if (isTutorialActive)
			{
				AddCountableItemForTutorial(CountableItemType.medkit, -1);
			}

			_medkitShown = _medkitUsed = false;

			base.StopTutorialSequence();
		}

		public override void FinalizeSequence()
		{
			if (_medkitShown)
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT1_MEDKIT);

			if (_medkitUsed)
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT1_MEDKIT_USED);
		}
	}
}
