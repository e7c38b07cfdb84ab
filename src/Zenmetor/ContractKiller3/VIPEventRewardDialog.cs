using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Claim dialog for a VIP event reward: the hard currency spent to reach it and the items it
	/// gives. The last reward of a claim takes the player to the VIP event screen.
	/// </summary>
	public class VIPEventRewardDialog : ModalDialogContent
	{
		private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardPlateLarge";
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventRewardDialog";

		public LabelLocalization Hc;
		public EventRewards Rewards;

		private bool _redirect;

		public static VIPEventRewardDialog Create(long hcGoal, IList<StoreItemRef> storeItems, bool redirect)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventRewardDialog;
			dialog.Hc.nonLocalizedText = hcGoal.ToString();
			dialog.Rewards.Init(storeItems, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
			dialog._redirect = redirect;
			dialog.Init();
			return dialog;
		}

		public void OnClaimTapped()
		{
			Destroy();
			if (_redirect && ScreensManager.Instance != null)
			{
				ScreensManager.Instance.SwitchTo<VIPEventScreen>();
			}
		}
	}
}
