/*
 * Runs a grenade tutorial only in the mission whose id matches the reference value
 * tutorial_grenade_mission, and only while that mission is not completed. A story dialog comes
 * first. When it closes, a sequence grants one sticky grenade, focuses and points at the sticky
 * button, and waits until the grenade count drops. Input presses keep the arrow in step with the
 * selected consumable. Analytics steps are recorded through the _stickyShown and _stickyUsed
 * flags.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using static Zenmetor.ContractKiller3.PrototypeGame;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ContextualTutorialStep_Grenade : ContextualTutorialStep, Message.ISubscriber, MessageInput.ISubscriber
	{
		private const string TUTORIAL_GRENADE_MISSION = "tutorial_grenade_mission";

		#region Private Members
		private bool _stickyShown;
		private bool _stickyUsed;
		#endregion

		public ContextualTutorialStep_Grenade() { }

		public override void TryToActivate(object obj, TutorialHUD thud)
		{
			base.TryToActivate(obj, thud);

			// All three checks must pass: no other contextual tutorial is active, the current
			// mission is the configured grenade mission, and that mission is not yet completed.
			if (CanShowMissionContextualTutorial() && string.Equals(Mission.Ref.id, GetStringReferenceValue(TUTORIAL_GRENADE_MISSION)) && !Env.play.rules.IsMissionCompleted(Mission.Ref.id))
			{
				isTutorialActive = true;
				_stickyShown = true;

				// With runtime analytics enabled, the step is reported at once and its flag is
				// cleared, so a later FinalizeSequence does not report it twice. Otherwise the
				// flag stays set for a later FinalizeSequence call.
				if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
				{
					FinalizeSequence();

					_stickyShown = false;
				}

				StoryDialog storyDialog = StoryDialog.Create(Strings.GetString("LID_TM_TITLE_MISSION_GRENADE_TUTORIAL"), Strings.GetString("LID_TM_MISSION_GRENADE_TUTORIAL_INFO"));
				// The sequence and the granted grenade wait until the player closes the dialog.
				storyDialog.SetOnCloseAction(() => { StartTutorialSequence(obj); });
			}
		}

		protected override void StartTutorialSequence(object obj)
		{
			base.StartTutorialSequence(obj);

			float grenadeCount = Env.play.rules.GetAmount(CountableItemType.sticky_grenade);
			_tutorialSequence = new ActionSequence(new GameAction[]
			{
				new ActionCall(delegate
				{
					SendGUIMessage("LID_USE_A_GRENADE_TO_TAKE_OUT_THE_GROUP_OF_ENEMIES", 0, () => isTutorialActive);
					GameMessenger.Get<MessageHUDState>().Subscribe(this);

					// This grenade is taken back by StopTutorialSequence if the tutorial is
					// stopped while still active.
					AddCountableItemForTutorial(CountableItemType.sticky_grenade, 1);
					
					if (_thud != null)
					{
						_thud.Focus.FocusOn(TutorialElements.ItemType.StickyButon);
						_thud.Arrow.PointAt(_thud.Elements.GetFirstVisible(TutorialElements.ItemType.StickyButon), UIWidget.Pivot.TopRight);
					}
				
					GameMessenger.Get<MessageInput>().Subscribe(this);
				
					// The baseline is read after the grant, and the next trigger fires once the
					// count falls below it. For example, 2 owned plus 1 granted gives a baseline
					// of 3, and throwing one leaves 2, which fires the trigger.
					grenadeCount = Env.play.rules.GetAmount(CountableItemType.sticky_grenade);
				}),

				new ActionTrigger(() => grenadeCount > Env.play.rules.GetAmount(CountableItemType.sticky_grenade)),
				new ActionCall(delegate
				{
					_stickyUsed = true;

					if (!Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
					{
						FinalizeSequence();

						_stickyUsed = false;
					}

					if (_thud != null)
					{
						_thud.Focus.ClearFocus();
						_thud.Arrow.Hide();
					}
					GameMessenger.Get<MessageInput>().Unsubscribe(this);
					isTutorialActive = false;
					// The sequence ends itself and clears the field, so the later base
					// StopTutorialSequence finds nothing to terminate.
					_tutorialSequence.Terminate();
					_tutorialSequence = null;
				})
			});

			_tutorialSequence.Start();
		}

		public override void StopTutorialSequence()
		{
			// isTutorialActive becomes false once the grenade is used, so a grenade that was
			// actually thrown is not removed again.
			if (isTutorialActive)
			{
				AddCountableItemForTutorial(CountableItemType.sticky_grenade, -1);
				GameMessenger.Get<MessageInput>().Unsubscribe(this);
			}

			_stickyShown = _stickyUsed = false;

			base.StopTutorialSequence();
		}

		public override void FinalizeSequence()
		{
			if (_stickyShown)
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT4_STICKY);

			if (_stickyUsed)
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT4_STICKY_USED);
		}

		#region MessageInput.ISubscriber
		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			// Releases are ignored, so only presses can move the arrow.
			if (pressed)
			{
				TryToUpdateGrenadeTutorial(inputType);
			}
		}
		#endregion

		private void TryToUpdateGrenadeTutorial(MessageInput.Type inputType)
		{
			// After the sticky grenade input, the arrow is hidden if the current consumable weapon
			// is not a GrenadeWeapon. It is pointed back at the sticky button if it is.
			if (isTutorialActive && inputType == MessageInput.Type.UseStickyGrenade && _thud != null)
			{
				if (!(GameplayController.PlayerController.ConsumableWeaponController.GetCurrentWeapon() is GrenadeWeapon))
				{
					_thud.Arrow.Hide();
				}
				else
				{
					_thud.Arrow.PointAt(_thud.Elements.GetFirstVisible(TutorialElements.ItemType.StickyButon), UIWidget.Pivot.TopRight);
				}
			}
		}
	}
}
