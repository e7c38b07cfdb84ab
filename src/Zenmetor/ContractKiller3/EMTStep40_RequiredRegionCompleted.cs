/*
 * Waits until the campaign screen is open and active, the introduction chapter is completed, and
 * the support drone tutorial has finished. The chapter check is read only when the screen opens,
 * so the step waits for a later screen opening after completion. It completes once chapter
 * selection is also available.
 */
using Zenmetor.UIAnimation;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
	public class EMTStep40_RequiredRegionCompleted : EliteModeTutorialStep_WaitForScreen<PVECampaignScreen>
	{
		/// <summary>
		/// Captured in OnScreenOpened from Env.play, not refreshed on each check.
		/// </summary>
		private bool _chapterCompleted;


		public EMTStep40_RequiredRegionCompleted(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}


		public override bool CanShowDialogs()
		{
			// Dialogs are blocked only when every completion condition except chapter selection
			// already holds.
			return !(_opened && _chapterCompleted && TutorialProps.IsSupportDroneTutorialCompleted && _screen.isActivated);
		}


		protected override void OnScreenOpened()
		{
			base.OnScreenOpened();
			_chapterCompleted = Env.play.IsChapterCompleted(_consts.introductionChapter);
		}


		protected override bool IsComplete()
		{
			return 
				_opened &&
				_chapterCompleted && 
				TutorialProps.IsSupportDroneTutorialCompleted && 
				_screen.isActivated &&
				_screen.IsChapterSelectionAvailable;
		}
	}
}
