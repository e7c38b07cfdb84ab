/*
 * Decides whether the elite mode tutorial may start. Each Update call reevaluates CanStart and
 * caches the result in Succeed, which stays false until the first Update.
 */
namespace Zenmetor.ContractKiller3
{
	public class EliteModeTutorialStartCondition : ITutorialStartCondition
	{
		bool _succeed = false;
		private EliteModeTutorialConsts _consts;

		public EliteModeTutorialStartCondition(EliteModeTutorialConsts consts)
		{
			_consts = consts;
		}

		public bool Succeed
		{
			get { return _succeed; }
			private set { _succeed = value; }
		}

		public void Update()
		{
			Succeed = CanStart();
		}

		public void Destroy()
		{
		}

		private bool CanStart()
		{
			// Checks run in order and the first failing one returns false. HaveMenu comes before
			// the checks that dereference ScreensManager.Instance, so those only run once a
			// screens manager exists.
			if (_consts.killSwitch) return false;
			if (TutorialProps.InProgress) return false;
			if (Env.play.IsEliteModeTutorialCompleted()) return false;
			if (!HaveMenu()) return false;
			if (HaveAnyDialogs()) return false;
			if (ScreenSwitchLocked()) return false;
			if (!RequiredMissionCompleted()) return false;
			// Only a campaign screen that is reorganizing delays the start; any other current
			// screen passes this check.
			if (OnCampaignScreenAndItAnimates()) return false;
			if (ChatPanelOpened()) return false;
			return true;
		}

		private bool RequiredMissionCompleted()
		{
			return Env.play.rules.IsMissionCompleted(_consts.startMissionId.Get());
		}

		private bool HaveMenu()
		{
			return ScreensManager.Exists();
		}

		private bool ScreenSwitchLocked()
		{
			return !ScreensManager.Instance.IsSwitchEnabled;
		}

		private bool HaveAnyDialogs()
		{
			return Singleton.Instance.AreAnyDialogs();
		}

		private bool OnCampaignScreenAndItAnimates()
		{
			var campaignScreen = ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
			return campaignScreen != null && campaignScreen.IsReorganizing;
		}

		private bool ChatPanelOpened()
		{
			return Env.chat.IsPanelOpened();
		}
	}
}
