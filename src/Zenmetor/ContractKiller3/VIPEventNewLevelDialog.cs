using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells that the VIP event has reached a new level, with the event's name and the level's;
	/// its details button opens the VIP event screen.
	/// </summary>
	public class VIPEventNewLevelDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventNewLevelDialog";

		public LabelLocalization Name;
		public LabelLocalization Level;

		public static VIPEventNewLevelDialog Create(VIPEventRef eventRef, int level)
		{
			VIPEventNewLevelDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventNewLevelDialog;
			dialog.Init(eventRef, level);
			return dialog;
		}

		/// <summary>
		/// The level that the player has now.
		/// </summary>
		protected void Init(VIPEventRef eventRef)
		{
			Init(eventRef, Env.play.GetCurrentVIPLevel());
		}

		protected void Init(VIPEventRef eventRef, int level)
		{
			Name.nonLocalizedText = Strings.GetString(eventRef.Get_lid());
			// The level's name is on its rewards.
			VIPEventRewardRef levelReward = eventRef.rewards.Find(r => r.level == level);
			Level.nonLocalizedText = levelReward == null ? level.ToString() : Strings.GetString(levelReward.lid_level);
			Init();
		}

		public void OnDetailsTapped()
		{
			ScreensManager.Instance.SwitchTo<VIPEventScreen>();
			Destroy();
		}
	}
}
