/*
 * Shows endless-mode score rewards. CreatePopupsForReward resolves the reward's item ids, opens a
 * CraftPartRewardDialog for each weapon part, then opens a summary dialog listing every item with
 * the earned score. Claiming shows a wait overlay, hides the dialog and flushes the network
 * operation queue; only when the flush completes does it destroy the dialog and invoke the
 * callback.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EndlessModeRewardDialog : ModalDialogContent {

		private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/EndlessModeRewardPlateLarge";
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/EndlessModeRewardDialog";
		
		public LabelLocalization Message;
		public EventRewards      Rewards;
		public LabelLocalization Title;
		
		System.Action _onClaimTapped;
		
		public static void CreatePopupsForReward(Zenmetor.ContractKiller3.Model.ScoreRewardRef rewardRef, System.Action onClaimTapped)
		{
			var storeItems = (from s in rewardRef.storeItems select Env.play.reference.Get<Model.StoreItemRef>(s)).ToList();
			var weaponParts = from s in storeItems where s.item is Model.CraftPartRef && (s.item as Model.CraftPartRef).IsWeaponPart() select s;
			// Only the first dialog opened receives the callback. With two weapon parts, the first
			// part dialog gets it and the second part and the summary get null; with none, the
			// summary gets it.
			bool retain = true;
			foreach (var p in weaponParts)
			{
				CraftPartRewardDialog.Create(p, false, retain? onClaimTapped: null);
				retain = false;
			}
			
			var result = CreateForScore(storeItems, rewardRef.score, retain ? onClaimTapped : null);
			result.Title.nonLocalizedText = Zenmetor.Localization.Strings.GetString("LID_ENDLESS_MODE_REWARD");
		}
		
		static EndlessModeRewardDialog CreateForScore(IList<Model.StoreItemRef> items, long score, System.Action onClaimTapped)
		{
			var message = Zenmetor.Localization.Strings.GetStringFormat("LID_EARNED_SCORE_DIGIT", score);
			return Create(items, message, onClaimTapped);
		}
		
		static EndlessModeRewardDialog Create(IList<Model.StoreItemRef> items, string message, System.Action onClaimTapped)
		{
			var result = ModalDialog.CreateFrom(RESOURCE_PATH) as EndlessModeRewardDialog;
			result.Message.nonLocalizedText = message;
			result._onClaimTapped = onClaimTapped;
			result.Rewards.Init(items, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
			result.Init();
			return result;
		}
		
		void OnDestroy()
		{
			// Unity calls OnDestroy when the object is destroyed, and this forwards to
			// DestroyContent.
			DestroyContent();
		}

		public void OnClaimTapped()
		{
			DialogWait.ShowModal();
			// The dialog is hidden while the queue flushes. Destroy and the callback wait for the
			// flush completion handler.
			Hide();
			Env.netflow.FlushOperationsQueue(
				() =>
				{
					DialogWait.HideModal();
					Destroy();
					LangUtils.InvokeEvent(_onClaimTapped);
				} );
		}
	}
}
