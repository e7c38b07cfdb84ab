/*
 * Guides the player through the elite intro mission, and is skipped for players flagged as old. On
 * start, it subscribes to side-panel, load and mission messages. It also forces the intro
 * mission's chapter, locking all colliders without a play button while it waits. Each time the
 * briefing panel is shown or hidden, colliders are restored and locked again with the Fight button
 * focused. When a gameplay load starts, colliders are restored and the mission counts as started.
 * The step completes once the intro mission is reported completed, and it stores
 * IntroMissionCompleted on finish.
 */
using System;
using Zenmetor.UIAnimation;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
	public class EMTStep30_RunIntroMission : EliteModeTutorialStep, GameplayLoadStartedMessage.ISubscriber,
		Message.ISubscriber, MessageBriefingSidePanelHided.ISubscriber, MessageBriefingSidePanelShowed.ISubscriber,
		MessageGame.ISubscriber, MessageMissionStarted.ISubscriber
	{
		/// <summary>
		/// Set by OnGameplayLoadStarted. It means completion needs a load to start during this
		/// step, not just a completed intro mission from earlier.
		/// </summary>
		private bool _missionStarted;
		/// <summary>
		/// Saved collider state; null until the first DisableAll, which EnableAll checks for.
		/// </summary>
		private object _savedColliders;
		private PVECampaignScreen _screen;

		private bool _subscribed;


		public EMTStep30_RunIntroMission(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}


		public override bool ShouldBeSkipped()
		{
			// Old players, as flagged in the constants, skip this step.
			return base.ShouldBeSkipped() || _consts.isOldPlayer;
		}


		protected override void OnStart()
		{
			base.OnStart();

			// All these subscriptions are dropped together by UnsubscribeFromAll in OnCleanup.
			GameMessenger.Get<MessageBriefingSidePanelHided>().Subscribe(this);
			GameMessenger.Get<MessageBriefingSidePanelShowed>().Subscribe(this);
			GameMessenger.Get<GameplayLoadStartedMessage>().Subscribe(this);
			GameMessenger.Get<MessageMissionStarted>().Subscribe(this);
			GameMessenger.Get<MessageGame>().Subscribe(this);

			_screen = ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
			if (_screen.IsChapterAvailable)
				OnChapterMissionsAvailable(_screen.SelectedChapter);
			else
			{
				_screen.onChapterMissionsAvailable += OnChapterMissionsAvailable;
				_subscribed = true;
				// While waiting for the chapter, everything is locked and no play button is
				// offered.
				DisableAll(false);
			}
		}

		private void OnChapterMissionsAvailable(Model.ChapterRef chapter)
		{
			// On a wrong chapter, the intro mission's chapter is requested, and the step locks and
			// subscribes the first time this happens.
			if (chapter != _consts.introMission.chapter_ref)
			{
				if (!_subscribed)
				{
					_screen.onChapterMissionsAvailable += OnChapterMissionsAvailable;
					_subscribed = true;
					DisableAll(false);
				}
				_screen.SelectChapter(_consts.introMission.chapter_ref);
				return;
			}
			
			if (_subscribed && _screen != null)
			{
				_screen.onChapterMissionsAvailable -= OnChapterMissionsAvailable;
			}
			
			// Once on the right chapter, the hidden-panel setup runs directly to show the Fight
			// arrow and the select-contract message.
			OnBriefingSidePanelHided();
		}


		protected override void OnCleanup()
		{
			base.OnCleanup();
			GameMessenger.UnsubscribeFromAll(this);
		}


		protected override void OnFinish()
		{
			// The state is stored before base.OnFinish runs.
			Env.play.SetEliteModeTutorialState(Model.EliteModeTutorialState.IntroMissionCompleted);
			base.OnFinish();
		}


		protected override bool IsComplete()
		{
			// Both conditions are needed: a load seen in this step and the intro mission completed
			// in the rules.
			return _missionStarted && Env.play.rules.IsMissionCompleted((string) _consts.introMission.id);
		}


		/// <summary>
		/// Each call replaces _savedColliders, so callers run EnableAll first or the earlier state
		/// is lost.
		/// </summary>
		void DisableAll(bool leavePlayButtonEnabled = true)
		{
			_savedColliders = TutorialColliders.Disable();
			if (leavePlayButtonEnabled)
			{
				// Highlight play button
				hud.Arrow.PointAt(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Fight));
				TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Fight, true);
			}
		}


		void EnableAll()
		{
			// Does nothing before the first DisableAll, for example when the chapter was already
			// available in OnStart.
			if (_savedColliders != null)
				TutorialColliders.Restore(_savedColliders);
		}


		/// <summary>
		/// Called by the panel-hidden message and directly from OnChapterMissionsAvailable.
		/// </summary>
		public void OnBriefingSidePanelHided()
		{
			// Restore and disable again
			EnableAll();
			
			// Play button should be enabled, because we cannot select another chapter without mission first
			DisableAll(true);
			
			// Show message
			hud.Message.SetShift(false);
			hud.Message.ShowLocalized("LID_TM_SELECT_CONTRACT");
		}


		/// <summary>
		/// The same restore-then-lock as the hidden case, with the hint hidden instead of shown.
		/// </summary>
		public void OnBriefingSidePanelShowed(CampaignScreenSidePanel panel)
		{
			hud.Message.Hide();
			EnableAll();
			
			// Play button should be available first
			DisableAll(true);
			
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT7_ROB_ELITE_CONTR);
		}


		public void OnGameplayLoadStarted()
		{
			// Colliders are unlocked when the load begins, so the game is not left with the
			// tutorial lock.
			EnableAll();
			_missionStarted = true;
		}


		public void OnGame(MessageGame.Type messageType)
		{
			// Only LoadStarted is reported; other game message types are ignored.
			if (messageType == MessageGame.Type.LoadStarted)
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT7_ROB_MISS_START);
		}


		public void OnMissionStarted(string missionId)
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT7_ROB_MISS_DETAILS);
		}
	}
}
