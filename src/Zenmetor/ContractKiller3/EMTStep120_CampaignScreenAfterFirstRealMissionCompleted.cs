/*
 * Points the player at the weapon upgrade needed for the second real mission. When the campaign
 * screen opens, it forces that mission's chapter, using the same resubscribe-and-select loop as
 * the other steps. It then selects the mission and opens its side panel. The panel's button gets a
 * tutorial-only handler, becomes the sole enabled collider, and blinks under an arrow. The tap
 * completes the step, and OnFinish restores colliders and hides the HUD.
 */
using Zenmetor.UIAnimation;


namespace Zenmetor.ContractKiller3
{
	public class EMTStep120_CampaignScreenAfterFirstRealMissionCompleted : EliteModeTutorialStep_WaitForScreen<PVECampaignScreen>
	{
		private object _savedColliders;

		private bool _upgradeTapped;
		
		/// <summary>
		/// Tracks whether the chapter handler is attached, so it is added once and removed when the
		/// right chapter arrives.
		/// </summary>
		private bool _subscribed;



		public EMTStep120_CampaignScreenAfterFirstRealMissionCompleted(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}


		protected override bool IsComplete()
		{
			return _upgradeTapped;
		}


		protected override void OnFinish()
		{
			base.OnFinish();
			
			TutorialColliders.Restore(_savedColliders);
			
			hud.Arrow.Hide();
			hud.Message.Hide();
		}


		protected override void OnScreenOpened()
		{
			base.OnScreenOpened();

			if (_screen.IsChapterAvailable)
				OnChapterMissionsAvailable(_screen.SelectedChapter);
			else
			{
				_subscribed = true;
				_screen.onChapterMissionsAvailable += OnChapterMissionsAvailable;
			}
		}


		private void OnChapterMissionsAvailable(Model.ChapterRef chapter)
		{
			// On another chapter, the step requests the mission's chapter and waits for the event
			// to fire again.
			if (chapter != _consts.secondRealMission.chapter_ref)
			{
				if (!_subscribed)
				{
					_subscribed = true;
					_screen.onChapterMissionsAvailable += OnChapterMissionsAvailable;
				}
				_screen.SelectChapter(_consts.secondRealMission.chapter_ref);
				return;
			}

			if (_screen != null && _subscribed)
			{
				_subscribed = false;
				_screen.onChapterMissionsAvailable -= OnChapterMissionsAvailable;
			}
			
			var missionSelected = _screen.SelectMissionInCurrentRegion(_consts.secondRealMission);

			_screen.ShowSidePanelForSelectedPlate();
			// The panel is cast to the weapon-lock type; its button carries the tutorial handler.
			var panel = _screen.CurrentSidePanel as CampaignScreenSidePanelWeaponLock;
			panel.SetButtonUniqueHandler(OnUpgradeTapped, true);
			_savedColliders = TutorialColliders.Disable();
			// After Disable, only this button's collider is enabled again, so it is the one
			// tappable control.
			panel.Button.collider.enabled = true;
			UIAnimationPresets.StartTutorialBlinking(panel.Button);
			
			hud.Arrow.PointAt(panel.Button);
			hud.Message.ShowLocalized("LID_ELITE_MODE_TUTORIAL_WEAPON_UPGRADE_REQUIRED");
		}


		private void OnUpgradeTapped()
		{
			UIAnimationPresets.StopTutorialBlinking(
				(_screen.CurrentSidePanel as CampaignScreenSidePanelWeaponLock).Button, 
				false);
			// Setting this flag is what completes the step; the blinking stops just before it.
			_upgradeTapped = true;
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT8_EVO_COMPL);
		}
	}
}
