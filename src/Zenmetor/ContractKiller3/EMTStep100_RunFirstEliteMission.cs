/*
 * Leads the player into the first real mission once the campaign screen is open. On start,
 * colliders are disabled and two messages are subscribed to. When the screen reports missions, a
 * different chapter is swapped for the mission's chapter and the step waits for the event to fire
 * again. On the right chapter, colliders are restored, the mission and its side panel are shown,
 * and a story dialog opens. Closing the dialog locks colliders and points at Fight. Pressing play
 * on the briefing starts the mission, and the gameplay-loaded message completes the step.
 */
using System;
using Zenmetor.UIAnimation;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
	public class EMTStep100_RunFirstEliteMission : EliteModeTutorialStep_WaitForScreen<PVECampaignScreen>,
		GameplayLoadedMessage.ISubscriber, Message.ISubscriber, TutorialPlayPressedOnBriefingMessage.ISubscriber
	{
		/// <summary>
		/// Value returned by TutorialColliders.Disable, kept to hand back to Restore. OnStart and
		/// OnDialogClosed each replace it. OnChapterMissionsAvailable and
		/// TutorialPlayPressedOnBriefing each restore it.
		/// </summary>
		private object _savedColliders;

		private bool _enteredMission;
		/// <summary>
		/// True while OnChapterMissionsAvailable is attached to the screen event. It stops the
		/// handler being added twice and tells OnCleanup whether to detach it.
		/// </summary>
		private bool _subscribed;

		public EMTStep100_RunFirstEliteMission(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
			
		}


		public override bool ShouldBeSkipped()
		{
			// Skipped when the first real mission is already completed, so the step never leads
			// the player into it again.
			return base.ShouldBeSkipped() || Env.play.rules.IsMissionCompleted((string) _consts.firstRealMission.id);
		}


		protected override void OnScreenOpened()
		{
			base.OnScreenOpened();

			// When missions are already there, the handler runs at once; otherwise it waits for
			// the screen event.
			if (_screen.IsChapterAvailable)
				OnChapterMissionsAvailable(_screen.SelectedChapter);
			else
			{
				_subscribed = true;
				_screen.onChapterMissionsAvailable += OnChapterMissionsAvailable;
			}
		}


		protected override void OnCleanup()
		{
			base.OnCleanup();

			if (_subscribed)
			{
				_subscribed = false;
				// Detaching is guarded because _screen may be null at cleanup.
				if (_screen != null)
					_screen.onChapterMissionsAvailable -= OnChapterMissionsAvailable;
			}

			// The subscriptions from OnStart are removed here whether or not the step completed.
			GameMessenger.Get<TutorialPlayPressedOnBriefingMessage>().Unsubscribe(this);
			GameMessenger.Get<GameplayLoadedMessage>().Unsubscribe(this);
		}


		private void OnChapterMissionsAvailable(Model.ChapterRef chapter)
		{
			// On a wrong chapter, the step stays subscribed and requests the mission's chapter.
			// The event then fires again for that chapter and passes this check.
			if (chapter != _consts.firstRealMission.chapter_ref)
			{
				if (!_subscribed)
				{
					_subscribed = true;
					_screen.onChapterMissionsAvailable += OnChapterMissionsAvailable;
				}
				_screen.SelectChapter(_consts.firstRealMission.chapter_ref);
				return;
			}

			if (_subscribed)
			{
				_subscribed = false;
				_screen.onChapterMissionsAvailable -= OnChapterMissionsAvailable;
			}

			// Show mission
			TutorialColliders.Restore(_savedColliders);
			_screen.SelectMission(_consts.firstRealMission);
			_screen.ShowSidePanelForSelectedPlate();

			// Set dialog
			var dialog = StoryDialog.Create(_consts.explainRobotsDialogTitle, _consts.explainRobotsDialogText);
			// Closing the dialog is what moves the step on, through OnDialogClosed.
			dialog.SetOnCloseAction(OnDialogClosed);
			
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT8_EVO_ENEMY);
		}


		protected override void OnStart()
		{
			// Colliders go off before base.OnStart and stay off until the mission's chapter is
			// shown.
			_savedColliders = TutorialColliders.Disable();
			base.OnStart();

			GameMessenger.Get<TutorialPlayPressedOnBriefingMessage>().Subscribe(this);
			GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);
		}


		protected override void OnFinish()
		{
			base.OnFinish();
		}


		protected override bool IsComplete()
		{
			// The step completes only on the GameplayLoadedMessage, not when play is pressed.
			return _enteredMission;
		}


		public void OnDialogClosed()
		{
			// The colliders are locked again after the dialog; only the Fight button is focused
			// and pointed at.
			_savedColliders = TutorialColliders.Disable();

			// Show arrow to fight button
			TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Fight, true);
			hud.Arrow.PointAt(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Fight));
			hud.Message.ShowLocalized("LID_ELITE_MODE_TUTORIAL_EXPLAIN_TECH_POWER_REQUIREMENTS");
			
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT8_EVO_ENEMY_OK);
		}
		
		
		/// <summary>
		/// Handles TutorialPlayPressedOnBriefingMessage. It undoes the collider lock, arrow and
		/// Fight focus from OnDialogClosed, then starts a PVE mission built from the first real
		/// mission.
		/// </summary>
		public void TutorialPlayPressedOnBriefing()
		{
			// Enable all colliders
			TutorialColliders.Restore(_savedColliders);
			hud.Arrow.Hide();
			TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Fight, false);

			// Prepare correct contract
			PrototypeGame.Mission = MissionDescriptor.CreatePVE(_consts.firstRealMission);

			// Run mission
			PrototypeGame.Start();
			
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT8_EVO_M1_START);
		}


		public void OnGameplayLoaded()
		{
			// The only place the completion flag is set.
			_enteredMission = true;
		}
	}
}
