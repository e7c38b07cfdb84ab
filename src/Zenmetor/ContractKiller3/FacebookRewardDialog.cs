/*
 * Modal that presents one Facebook-linked reward and runs a callback when the player claims it.
 * The two factories differ only in the texts. The anonymous one uses fixed localized strings,
 * while the personalized one formats the sender's name into both title and message. Both look up
 * the reward by id as a store item and show it through EventRewards as a one-item list using the
 * large plate prefab. Claiming closes the dialog before invoking the callback.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class FacebookRewardDialog : ModalDialogContent
	{
		private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardPlateLarge";

		private const string RESOURCE_PATH = "GUI/Common/Prefabs/FacebookRewardDialog";

		private const string ANONYMOUS_REWARD_TITLE_LID = "LID_FACEBOOK_ANONYMOUS_REWARD_TITLE";

		private const string ANONYMOUS_REWARD_MESSAGE_LID = "LID_FACEBOOK_ANONYMOUS_REWARD_MESSAGE";

		private const string PERSONALIZED_REWARD_TITLE_LID = "LID_FACEBOOK_PERSONALIZED_REWARD_TITLE";

		private const string PERSONALIZED_REWARD_MESSAGE_LID = "LID_FACEBOOK_PERSONALIZED_REWARD_MESSAGE";

		public LabelLocalization Message;

		public EventRewards Rewards;

		public LabelLocalization Title;

		private Action _onClaimTapped;

		public static FacebookRewardDialog CreateWithAnonymousReward(StringInterning.InternedString rewardId, Action onClaimTapped)
		{
			// The id is resolved before the dialog exists, so the store item is known when
			// Rewards.Init runs.
			StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>(rewardId);
			FacebookRewardDialog facebookRewardDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as FacebookRewardDialog;
			facebookRewardDialog.Title.nonLocalizedText = Zenmetor.Localization.Strings.GetString("LID_FACEBOOK_ANONYMOUS_REWARD_TITLE");
			facebookRewardDialog.Message.nonLocalizedText = Zenmetor.Localization.Strings.GetString("LID_FACEBOOK_ANONYMOUS_REWARD_MESSAGE");
			facebookRewardDialog._onClaimTapped = onClaimTapped;
			// The single reward is wrapped in a list because EventRewards takes a collection.
			facebookRewardDialog.Rewards.Init(new List<StoreItemRef> { storeItemRef }, false, Utils.Load("GUI/Menu/Prefabs/PVPEventRewardPlateLarge") as GameObject);
			facebookRewardDialog.Init();
			return facebookRewardDialog;
		}

		public static FacebookRewardDialog CreateWithPersonalizedReward(StringInterning.InternedString rewardId, string senderName, Action onClaimTapped)
		{
			StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>(rewardId);
			FacebookRewardDialog facebookRewardDialog = ModalDialog.CreateFrom(RESOURCE_PATH) as FacebookRewardDialog;
			// senderName fills the format placeholder in both the title and the message.
			facebookRewardDialog.Title.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_FACEBOOK_PERSONALIZED_REWARD_TITLE", senderName);
			facebookRewardDialog.Message.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_FACEBOOK_PERSONALIZED_REWARD_MESSAGE", senderName);
			facebookRewardDialog._onClaimTapped = onClaimTapped;
			facebookRewardDialog.Rewards.Init(new List<StoreItemRef> { storeItemRef }, false, Utils.Load("GUI/Menu/Prefabs/PVPEventRewardPlateLarge") as GameObject);
			facebookRewardDialog.Init();
			return facebookRewardDialog;
		}

		public void OnClaimTapped()
		{
			// The dialog is destroyed first, so whatever the callback opens is not stacked under
			// it.
			Destroy();
			LangUtils.InvokeEvent(_onClaimTapped);
		}
	}
}
