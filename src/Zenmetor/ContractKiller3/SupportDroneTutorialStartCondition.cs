/*
 * Decides, with one poll per Update call, whether the support-drone tutorial may begin. Update
 * first advances a timer that counts continuous seconds with the screens manager present, and
 * resets it to zero whenever the manager is absent. It then stores in Succeed the result of a
 * chain of checks that must all pass. The checks are: no other tutorial in progress, menu present
 * for more than two seconds, no open dialogs, screen switching enabled, campaign screen not
 * reorganizing, configured mission completed, and chat panel closed.
 */
namespace Zenmetor.ContractKiller3
{
	public class SupportDroneTutorialStartCondition
	{
		private const float MIN_TIME_IN_MENU = 2.0F;

		private const string REQUIRED_MISSION_PARAM_NAME = "support_drone_mission";

		private bool _succeed = false;
		private float _timeInMenu;

		public bool Succeed { get; private set; }

		public void Init()
		{
		}

		public void Update()
		{
			UpdateTimeInMenu();
			Succeed = CanStart();
		}

		public void Destroy()
		{
		}

		private void UpdateTimeInMenu()
		{
			if (HaveMenu())
			{
				// Adds frame time each poll. For example, at 60 fps the timer needs about 121
				// frames to pass 2.0, because the comparison is strictly greater.
				_timeInMenu += UnityEngine.Time.deltaTime;
			}
			else 
			{
				_timeInMenu = 0.0F;
			}
		}

		private bool CanStart()
		{
			if (TutorialProps.InProgress)
			{
				return false;
			}

			// The later checks dereference ScreensManager.Instance, so this presence check has to
			// come before them.
			if (!HaveMenu())
			{
				return false;
			}

			if (!HaveEnoughTimeInMenu())
			{
				return false;
			}

			if (HaveAnyDialogs())
			{
				return false;
			}

			if (ScreenSwitchLocked())
			{
				return false;
			}

			if (OnCampaignScreenAndItAnimates())
			{
				return false;
			}

			if (!RequiredMissionCompleted())
			{
				return false;
			}

			if (ChatPanelOpened())
			{
				return false;
			}

			return true;
		}

		private bool HaveMenu()
		{
			return ScreensManager.Exists();
		}

		private bool HaveEnoughTimeInMenu()
		{
			return _timeInMenu > MIN_TIME_IN_MENU;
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
			PVECampaignScreen campaignScreen =	ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
			return campaignScreen != null && campaignScreen.IsReorganizing;
		}

		private bool RequiredMissionCompleted()
		{
			// The mission id is read from reference data under the parameter name, then checked
			// against the rules' completed missions.
			string missionId = Model.RefUtils.GetString(Env.play.reference, REQUIRED_MISSION_PARAM_NAME);
			return Env.play.rules.IsMissionCompleted(missionId);
		}

		private bool ChatPanelOpened()
		{
			return Env.chat.IsPanelOpened();
		}
	}
}
