/*
 * Opens the elite tutorial on the campaign screen. Once the screen starts, it shows an intro
 * message and activates and refreshes the chapter panel's mode switcher. It completes once the
 * screen is active and chapter selection is available, and on finish it selects the introduction
 * chapter.
 */
namespace Zenmetor.ContractKiller3
{
	public class EMTStep10_Start : EliteModeTutorialStep_BaseScreen<PVECampaignScreen>
	{
		/// <summary>
		/// Taken from ScreensManager in OnScreenStarted and used again in OnFinish. IsComplete
		/// treats null as not done.
		/// </summary>
		private PVECampaignScreen _campaignScreen;


		public EMTStep10_Start(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}


		protected override void OnFinish()
		{
			base.OnFinish();
			
			// Implicitly select intro chapter
			_campaignScreen.SelectChapter(_consts.introductionChapter);
		}


		protected override void OnScreenStarted()
		{
			// Show introduction message
			hud.Message.ShowLocalized("LID_ELITE_MODE_TUTORIAL_INTRO");

			// Activate chapter selection panel
			_campaignScreen = ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
			_campaignScreen.ChapterSelectionPanel.ModeSwitcher.Activate(true);
			_campaignScreen.ChapterSelectionPanel.Refresh();
		}


		protected override bool IsComplete()
		{
			// Besides the base check, it waits until the screen is active and chapter selection is
			// available.
			return  
				base.IsComplete() && 
				_campaignScreen != null &&
				_campaignScreen.isActivated &&
				_campaignScreen.IsChapterSelectionAvailable;
		}


	}
}
