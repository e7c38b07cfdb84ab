/*
 * Holds the last two elite mode tutorial steps. The first opens the campaign screen and, once
 * chapters can be selected, selects the first real mission's chapter. The second completes at once
 * and marks the tutorial Completed.
 */
namespace Zenmetor.ContractKiller3
{
	public class EMTStep95_SelectFirstEliteRegion : EliteModeTutorialStep_BaseScreen<PVECampaignScreen>
	{
		private object _savedColliders;

		public EMTStep95_SelectFirstEliteRegion(Model.EliteModeTutorialState requiredState)
			: base(requiredState)
		{ }

		protected override void OnStart()
		{
			base.OnStart();
			_savedColliders = TutorialColliders.Disable();
		}

		protected override void OnFinish()
		{
			base.OnFinish();
			var campaignScreen = (ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen);
			campaignScreen.HideCurrentSidePanel();
			campaignScreen.SelectChapter(_consts.firstRealMission.chapter_ref);
			TutorialColliders.Restore(_savedColliders);
		}

		protected override bool IsComplete()
		{
			var campaignScreen = ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
			// OnFinish selects a chapter on the current screen, so completion waits until that
			// screen is activated and allows chapter selection, not just until it opens.
			return base.IsComplete()
			&& campaignScreen != null
			&& campaignScreen.isActivated
			&& campaignScreen.IsChapterSelectionAvailable;
		}
	}

	public class EMTStepFinal_Complete : EliteModeTutorialStep
	{
		public EMTStepFinal_Complete(Model.EliteModeTutorialState requiredState)
			: base(requiredState)
		{ }

		protected override void OnFinish()
		{
			base.OnFinish();
			Env.play.SetEliteModeTutorialState(Model.EliteModeTutorialState.Completed);
		}

		protected override bool IsComplete()
		{
			return true;
		}
	}
}
