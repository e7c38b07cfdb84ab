/*
 * Offers the charged-shot tutorial when the player owns an Energy weapon and the tutorial is not
 * yet completed. Completion is stored immediately, and a story dialog is shown. Closing the
 * dialog, each charged shot and each weapon change all go through TryToFinishTeslaTutorial.
 * Holding a non-Energy weapon stops any running sequence and asks for a switch. A charged shot
 * above the reference charge count ends the tutorial. Otherwise a sequence is started that shows
 * the hold-fire hint after a delay and unsubscribes once the tutorial becomes inactive.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ContextualTutorialStep_Tesla : ContextualTutorialStep, Message.ISubscriber, MessageChargedShotOccured.ISubscriber, MessagePlayerWeaponChangeFinished.ISubscriber
	{
		private const string TUTORIAL_TESLA_TIMER = "tutorial_tesla_timer";
		private const string TUTORIAL_TESLA_CHARGE_COUNT = "tutorial_tesla_charge_count";

		#region Private Members
		private PlayerWeapon _currentWeapon;
		private bool _teslaMessageWasShown;
		private bool _teslaAvailable;
		private bool _teslaUsed;
		#endregion

		public ContextualTutorialStep_Tesla() { }

		public override void TryToActivate(object obj, TutorialHUD thud)
		{
			base.TryToActivate(obj, thud);

			if (CanShowMissionContextualTutorial())
			{
				// Any weapon of type Energy in the player's weapon list qualifies.
				if (GameplayController.PlayerController.WeaponController.Weapons.Find((w) => w.type == WeaponType.Energy) != null)
				{
					if (!IsTutorialCompleted())
					{
						GameMessenger.Get<MessageChargedShotOccured>().Subscribe(this);
						GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Subscribe(this);

						isTutorialActive = true;
						_teslaAvailable = true;

						if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
						{
							FinalizeSequence();

							_teslaAvailable = false;
						}

						_currentWeapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
						// Stored before the tutorial is finished, so it is offered only once even
						// if the player never fires a charged shot.
						CompleteTutorial();

						StoryDialog storyDialog = StoryDialog.Create(Strings.GetString("LID_TM_TITLE_FIRST TESLA"), Strings.GetString("LID_TM_TESLA_RIFLE_FIRE_INFO"));

						// Passing 0 charges means closing the dialog can only start the hint
						// sequence or the switch prompt, never finish the tutorial.
						storyDialog.SetOnCloseAction(() => { TryToFinishTeslaTutorial(0); });
					}
				}
			}
		}

		protected override void StartTutorialSequence(object obj)
		{
			base.StartTutorialSequence(obj);

			// The delay applies only until the hint has been shown once. Later restarts show it
			// immediately.
			_tutorialSequence = new ActionSequence(new GameAction[]
			{
				new ActionDelayRealtimeSec(!_teslaMessageWasShown ? GetReferenceValue(TUTORIAL_TESLA_TIMER) : 0f),
				new ActionCall(delegate
				{
                    // The hint's relevance depends on _teslaMessageWasShown, which is set right
                    // after sending, and it stays relevant while the tutorial is active.
                    SendGUIMessage("LID_PRESS_AND_HOLD_FIRE_TO_CHARGE_YOUR_ATTACK", 0, () => isTutorialActive && _teslaMessageWasShown);
					_teslaMessageWasShown = true;
				}),
				new ActionTrigger(() => !isTutorialActive),
				new ActionCall(delegate
				{
					// These are the subscriptions taken in TryToActivate, released when the
					// tutorial becomes inactive.
					GameMessenger.Get<MessageChargedShotOccured>().Unsubscribe(this);
					GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Unsubscribe(this);
					_tutorialSequence.Terminate();
					_tutorialSequence = null;
				})

			});

			_tutorialSequence.Start();
		}

		public override void StopTutorialSequence()
		{
			if (isTutorialActive)
			{
				GameMessenger.Get<MessageChargedShotOccured>().Unsubscribe(this);
				GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Unsubscribe(this);
			}

			_teslaAvailable = _teslaUsed = false;

			base.StopTutorialSequence();
		}

		public override void FinalizeSequence()
		{
			if (_teslaAvailable)
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT2_TESLA);

			if (_teslaUsed)
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT2_TESLA_USED);
		}

		#region MessageChargedShotOccured.ISubscriber
		public void OnChargedShotOccured(int charges)
		{
			TryToFinishTeslaTutorial(charges);
		}
		#endregion

		#region MessagePlayerWeaponChangeFinished.ISubscriber
		public void OnPlayerWeaponChangeFinished(PlayerWeapon weapon)
		{
			_currentWeapon = weapon;
			TryToFinishTeslaTutorial(0);
		}
		#endregion

		private void TryToFinishTeslaTutorial(int chargeCount)
		{
			if (isTutorialActive)
			{
				// A null current weapon is treated like an Energy weapon and falls through to the
				// charge check.
				if (_currentWeapon != null && _currentWeapon.type != WeaponType.Energy)
				{
					// The field is not cleared here. The last branch restarts the sequence
					// whenever its state is no longer Started.
					if (_tutorialSequence != null)
					{
						_tutorialSequence.Terminate();
					}

					// The switch prompt stays relevant while the current weapon is not an Energy
					// weapon.
					SendGUIMessage("LID_SWITCH_YOUR_WEAPON_TO_TESLA_RIFLE", 0, () => (GameplayController.PlayerController.WeaponController.CurrentWeapon.type == WeaponType.Energy) == false);
				}
				else if (chargeCount > GetReferenceValue(TUTORIAL_TESLA_CHARGE_COUNT))
				{
					_teslaUsed = true;

					if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();

						_teslaUsed = false;
					}

					// Once inactive, later events and dialog closes pass through
					// TryToFinishTeslaTutorial without any effect.
					isTutorialActive = false;

					if (_tutorialSequence != null)
					{
						_tutorialSequence.Terminate();
					}
				}
				else if (_tutorialSequence == null || _tutorialSequence.actionState != ActionState.Started)
				{
					StartTutorialSequence(null);
				}
			}
		}
	}
}
