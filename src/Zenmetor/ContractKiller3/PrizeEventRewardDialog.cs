/*
 * Shows the items won in a prize event and hands them to the rules on claim. Create stores the
 * items and the event id, localizes the message key and fills RewardForRank with large part
 * plates. OnClaimTapped closes the dialog, removes the rewarding event by _refId and sends one
 * RewardEventBody.
 */
namespace Zenmetor.ContractKiller3 {
	using Zenmetor.Localization;
	using Zenmetor.ContractKiller3.Game.Server;
	using Zenmetor.ContractKiller3.Model;
	using System.Linq;
	using System.Collections.Generic;
	using System.Text;
	
	public class PrizeEventRewardDialog : ModalDialogContent {
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/PrizeEventRewardDialog";
		private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PrizeEventRewardPartPlateLarge";

		public LabelLocalization Message;
		public EventRewards RewardForRank;

		private List<StoreItemRef> _storeItems;
		private int _refId;

		public PrizeEventRewardDialog() {
		}

		public static PrizeEventRewardDialog Create(int refId, List<StoreItemRef> storeItems, string message, bool shouldRedirect) {
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PrizeEventRewardDialog;
			dialog._storeItems = storeItems;
			dialog._refId = refId;
			
			dialog.Message.nonLocalizedText = Strings.GetString(message);
			dialog.RewardForRank.Init(storeItems, false, Utils.Load(PLATE_RESOURCE_PATH) as UnityEngine.GameObject);
			dialog.Init();
			
			return dialog;
		}
		
		public void OnClaimTapped() {
			Destroy();
			Env.rewardEvents.RemoveRewardingEvent(_refId);
			var rewardEventBodies = new List<RewardEventBody>();
			// Every store item id is cast to string and all of them go into a single body, so one
			// claim grants the whole list.
			var rewardIds = _storeItems.Select(i => (string)i.id);
			rewardEventBodies.Add(new RewardEventBody { rewardIds = rewardIds.ToList() });
			Env.play.rules.GivePrizeRewards(rewardEventBodies);
		}
	}
}
