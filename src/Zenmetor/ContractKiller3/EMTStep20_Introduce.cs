/*
 * Introduces elite mode on the campaign screen. It disables colliders and activates the mode
 * switcher, then forces the introduction chapter through the missions-available event. Once that
 * chapter shows, it leaves only the switcher's colliders enabled, points at it, shows the intro
 * text and sets a one-time toggle handler. Switching to Elite stops the highlight, selects the
 * intro mission and completes the step.
 */
using Zenmetor.UIAnimation;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
	public class EMTStep20_Introduce : EliteModeTutorialStep
	{
		/// <summary>
		/// Set only when the toggle handler receives Elite; IsComplete returns it.
		/// </summary>
		private bool _switchedToElite;

		private PVEModeSwitcher _switcher;

		private object _savedColliders;

		private PVECampaignScreen _campaignScreen;

		private bool _subscribed;


		public EMTStep20_Introduce(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}


		protected override void OnStart()
		{
			base.OnStart();

			// The first collider lock, taken before the chapter is known; it is restored once the
			// introduction chapter is shown.
			_savedColliders = TutorialColliders.Disable();

			_campaignScreen = ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
			_campaignScreen.ChapterSelectionPanel.ModeSwitcher.Activate(true);

			if (_campaignScreen.IsChapterAvailable)
				OnChapterMissionsAvailable(_campaignScreen.SelectedChapter);
			else
			{
				_campaignScreen.onChapterMissionsAvailable += OnChapterMissionsAvailable;
				_subscribed = true;
			}
		}


		private void OnChapterMissionsAvailable(Model.ChapterRef chapter)
		{
			// On another chapter, the step subscribes if needed and selects the introduction
			// chapter, then waits for the next event.
			if (chapter != _consts.introductionChapter)
			{
				if (!_subscribed)
				{
					_campaignScreen.onChapterMissionsAvailable += OnChapterMissionsAvailable;
					_subscribed = true;
				}
				_campaignScreen.SelectChapter(_consts.introductionChapter);
				return;
			}

			if (_campaignScreen != null && _subscribed)
			{
				_subscribed = false;
				_campaignScreen.onChapterMissionsAvailable -= OnChapterMissionsAvailable;
			}
			
			// The OnStart snapshot is restored before a new Disable, so only one saved state is
			// ever held and OnFinish can restore it.
			TutorialColliders.Restore(_savedColliders);
			
			// Highlight switch
			_savedColliders = TutorialColliders.Disable();
			_switcher = _campaignScreen.ChapterSelectionPanel.ModeSwitcher;
			// Every Collider under the switcher is turned back on so the switcher stays usable
			// while the rest is locked.
			foreach (var c in _switcher.GetComponentsInChildren<Collider>())
				c.enabled = true;

			var bg = _switcher.scrollbar.backgroundWidget;

			hud.Arrow.PointAt(bg, UIWidget.Pivot.Top);
			hud.Message.ShowLocalized(_consts.introductionLid);
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT7_ROB_START);

			// Set up one-time switcher
			_switcher.SetOneTimeToggleHandler(OnChapterModeSwitch);

			// The blinking started here is stopped in OnChapterModeSwitch when Elite is picked.
			UIAnimationPresets.StartTutorialBlinking(_switcher.GetComponent<UIPanel>());
		}


		public void OnChapterModeSwitch(Model.ChapterMode mode)
		{
			// Any mode other than Elite leaves the step incomplete.
			if (mode == Model.ChapterMode.Elite)
			{
				hud.Arrow.Hide();
				hud.Message.Hide();
				UIAnimationPresets.StopTutorialBlinking(_switcher.GetComponent<UIPanel>(), false);
				// Uses Unity's SendMessage to call Update on the screen's GameObject right away,
				// before the intro mission is selected.
				_campaignScreen.SendMessage("Update");

				// Implicitly select intro mission
				_campaignScreen.SelectMission(_consts.introMission);

				_switchedToElite = true;
				Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT7_ROB_ELITE_TAP);
			}
		}


		protected override void OnFinish()
		{
			base.OnFinish();
			// Restores the snapshot taken when the switcher was highlighted.
			TutorialColliders.Restore(_savedColliders);
		}


		protected override bool IsComplete()
		{
			return _switchedToElite;
		}
	}
}
