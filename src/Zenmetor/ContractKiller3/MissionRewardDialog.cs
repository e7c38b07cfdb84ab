/*
 * Builds the mission reward modal. Each Create loads a dialog prefab, fills its Reward with store
 * items using the large plate prefab, stores the claim callback and registers the dialog through
 * Init. OnClaimTapped runs that callback before destroying the dialog.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	// Standard dialog for display a reward inside a event mission
	// If the mission has RewardRef.reward_dialog_prefab_path configured, replace
	// this dialog with the given dialog.
	public class MissionRewardDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/MissionRewardDialog";
		private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventRewardPartPlateLarge";
		
		public EventRewards Reward;
		
		private System.Action _onClaimTapped;
		
		public static MissionRewardDialog Create(RewardRef rewardRef, System.Action onClaimTapped)
		{
			// A null or empty custom path falls back to the standard prefab. A custom prefab must
			// carry a MissionRewardDialog component, because the cast otherwise yields null and
			// the Reward access below throws.
			string resource_path = !string.IsNullOrEmpty(rewardRef.reward_dialog_prefab_path) ? rewardRef.reward_dialog_prefab_path : RESOURCE_PATH;
			MissionRewardDialog dialog = ModalDialog.CreateFrom(resource_path) as MissionRewardDialog;
			dialog.Reward.Init(rewardRef.store_items, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
			dialog._onClaimTapped = onClaimTapped;
			dialog.Init();
			
			return dialog;
		}
		
		public static MissionRewardDialog Create(List<StoreItemRef> rewardsStoreItems, System.Action onClaimTapped)
		{
			// This overload has no reward reference to read a custom path from, so it always uses
			// the standard prefab.
			MissionRewardDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as MissionRewardDialog;
			dialog.Reward.Init(rewardsStoreItems, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
			dialog._onClaimTapped = onClaimTapped;
			dialog.Init();
			
			return dialog;
		}
		
		public void OnClaimTapped()
		{
			// The claim callback runs first, while the dialog still exists, and the dialog is
			// removed afterwards.
			LangUtils.InvokeEvent(_onClaimTapped);
			Destroy();
		}
	}
}
