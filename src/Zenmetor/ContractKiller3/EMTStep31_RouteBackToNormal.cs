/*
 * Sends the player from elite back to normal mode on the campaign screen, and is skipped for
 * players flagged as old. When the screen opens, colliders are locked and the intro mission's
 * chapter is forced. The switcher is then the only enabled control and is highlighted with a
 * one-time toggle handler. Choosing Normal clears the highlight and completes the step. On finish,
 * colliders are restored and IntroductionShown is stored.
 */
using Zenmetor.UIAnimation;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
	public class EMTStep31_RouteBackToNormal : EliteModeTutorialStep_WaitForScreen<PVECampaignScreen>
	{
		/// <summary>
		/// Holds one Disable result at a time; the first is restored and replaced once the right
		/// chapter is showing.
		/// </summary>
		private object _savedColliders;

		private bool _switchedToNormal;

		private PVEModeSwitcher _switcher;
		
		private bool _subscribed;


		public EMTStep31_RouteBackToNormal(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}


		public override bool ShouldBeSkipped()
		{
			// Same skip rule as the intro mission step, so old players skip both.
			return base.ShouldBeSkipped() || _consts.isOldPlayer;
		}


		protected override void OnScreenOpened()
		{
			base.OnScreenOpened();

			// The lock is taken before the chapter check, so the screen stays locked while another
			// chapter is being swapped.
			_savedColliders = TutorialColliders.Disable();

			if (_screen.IsChapterAvailable)
				OnChapterMissionsAvailable(_screen.SelectedChapter);
			else
			{
				_screen.onChapterMissionsAvailable += OnChapterMissionsAvailable;
				_subscribed = true;
			}
		}


		private void OnChapterMissionsAvailable(Model.ChapterRef chapter)
		{
			// On another chapter, the step subscribes if needed and selects the intro mission's
			// chapter, then waits for the next event.
			if (chapter != _consts.introMission.chapter_ref)
			{
				if (!_subscribed)
				{
					_screen.onChapterMissionsAvailable += OnChapterMissionsAvailable;
					_subscribed = true;
				}
				_screen.SelectChapter(_consts.introMission.chapter_ref);
				return;
			}
			
			if (_screen != null && _subscribed)
			{
				_subscribed = false;
				_screen.onChapterMissionsAvailable -= OnChapterMissionsAvailable;
			}

			// The earlier lock is restored and a fresh one taken, so OnFinish restores a single
			// snapshot.
			TutorialColliders.Restore(_savedColliders);
			_savedColliders = TutorialColliders.Disable();
			
			// Highlight switch
			_switcher = _screen.ChapterSelectionPanel.ModeSwitcher;
			// Each Collider under the switcher is enabled again after the lock, leaving it as the
			// control to use.
			foreach (var c in _switcher.GetComponentsInChildren<Collider>())
				c.enabled = true;

			var bg = _switcher.scrollbar.backgroundWidget;

			hud.Arrow.PointAt(bg, UIWidget.Pivot.Top);
			hud.Message.ShowLocalized("LID_ELITE_MODE_TUTORIAL_EXPLAIN_HOW_TO_RETURN_TO_NORMAL");

			// Set up one-time switcher
			_switcher.SetOneTimeToggleHandler(OnChapterModeSwitch);

			UIAnimationPresets.StartTutorialBlinking(_switcher.GetComponent<UIPanel>());
		}


		public void OnChapterModeSwitch(Model.ChapterMode mode)
		{
			// Only Normal counts; picking Elite leaves the step waiting.
			if (mode == Model.ChapterMode.Normal)
			{
				hud.Arrow.Hide();
				hud.Message.Hide();
				UIAnimationPresets.StopTutorialBlinking(_switcher.GetComponent<UIPanel>(), false);
				_switchedToNormal = true;
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT7_ROB_COMPL);
			}
		}


		protected override void OnFinish()
		{
			base.OnFinish();
			TutorialColliders.Restore(_savedColliders);
			// This state is the same one that EMTStep35_FinalizeIntroduction stores.
			Env.play.SetEliteModeTutorialState(Model.EliteModeTutorialState.IntroductionShown);
		}


		protected override bool IsComplete()
		{
			return _switchedToNormal;
		}
	}
}
