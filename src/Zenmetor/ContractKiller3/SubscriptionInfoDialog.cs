/*
 * Shows a modal dialog after a subscription change, marked to run in edit mode. Create loads the
 * prefab and calls Fill before Init. Fill first tints the labels and widget groups for the new
 * tier, then picks the title and message keys by comparing the current and new tiers as numbers.
 * The tier names inside messages come from ColoredName.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[ExecuteInEditMode]
	public class SubscriptionInfoDialog: ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/SubscriptionInfoDialog";

		/// <summary>
		/// Platinum is 0, Gold is 1, and None and Invalid are both -1. The ordering comparisons in
		/// Fill work on these numbers.
		/// </summary>
		public enum Subscription
		{
			Platinum,
			Gold,
			None = -1,
			Invalid = None
		}

		public LabelLocalization Title;
		public LabelLocalization Message1;
		public LabelLocalization Message2;

		public Gradient platinumText;
		public Gradient goldText;

		public Gradient grad1;
		public UIWidget[] grad1UIWidgets;
		

		public Gradient grad2;
		public UIWidget[] grad2UIWidgets;
		
		public Gradient grad3;
		public UIWidget[] grad3UIWidgets;

		

		public static SubscriptionInfoDialog Create (Subscription current, Subscription @new)
		{

			SubscriptionInfoDialog ticac = ModalDialog.CreateFrom(RESOURCE_PATH) as SubscriptionInfoDialog;

			ticac.Fill(current, @new);			
			ticac.Init();

			return ticac;
		}

		private void Fill(Subscription current, Subscription newSubscription)
		{


			SetColors (newSubscription);

			// Examples: current Gold (1) and new Platinum (0) fail 0 >= 1, so the title falls to
			// the else branch, and 0 <= 1 gives the "upgraded" message. Current Platinum and new
			// Gold give the contribution title and the "downgraded" message. Equal tiers give the
			// contribution title and the "upgraded" message.
			if(current == Subscription.None)
				Title.nonLocalizedText = Strings.GetString("LID_CONGRATULATIONS!");
			else if ( newSubscription >= current)
				Title.nonLocalizedText = Strings.GetString("LID_CONTRIBUTION_SUCCESS_TITLE");
			else 
				Title.nonLocalizedText = Strings.GetString("LID_CONGRATULATIONS!");
			
			if (current == Subscription.None)
			{
				Message1.nonLocalizedText = Strings.GetString("LID_YOU_ARE_SUBSCRIBER");
				Message2.nonLocalizedText = Strings.GetStringFormat("LID_SUBSCRIPTION_BONUSES_ACTIVATED", ColoredName(newSubscription));

			} 
			else if (newSubscription <= current)
			{
				Message1.nonLocalizedText = Strings.GetString("LID_SUBSCRIPTION_UPGRADED");
				Message2.nonLocalizedText = Strings.GetStringFormat("LID_SUBSCRIPTION_BONUSES_ACTIVATED", ColoredName(newSubscription));
			}
			else 
			{
				Message1.nonLocalizedText = Strings.GetString("LID_SUBSCRIPTION_DOWNGRADED");
				Message2.nonLocalizedText = Strings.GetStringFormat("LID_SUBSCRIPTION_BONUSES_DOWNGRADED", ColoredName(newSubscription), ColoredName(current));
			}
		}

		public void OnOkTapped()
		{
			Destroy();
		}

		/// <summary>
		/// Any value other than Platinum, including None, yields the gold key.
		/// </summary>
		private static string ColoredName(Subscription subscription)
		{
			return Strings.GetString(subscription == Subscription.Platinum? "LID_SUBSCRIPTION_PLATINUM_COLORED"
											: "LID_SUBSCRIPTION_GOLD_COLORED");
		}

		private void SetColors(Subscription subscription)
		{
			// Message1's gradient runs between the two ends of platinumText or goldText. Each
			// widget group gets its gradient sampled at 0 for Platinum and at 1 for any other
			// value, and SetRGBPreserveAlpha keeps each widget's alpha.
			Gradient g = subscription == Subscription.Platinum ? platinumText : goldText;
			var color1 = g.Evaluate(0);
			var color2 = g.Evaluate(1);
			Message1.label.gradientTop = color1;
			Message1.label.gradientBottom = color2;

			float n = subscription == Subscription.Platinum ? 0f : 1f;
			
			Color grad1Color = grad1.Evaluate(n);
			foreach (var uiWidget in grad1UIWidgets)
			{
				uiWidget.SetRGBPreserveAlpha(grad1Color);
			}
			grad1Color = grad2.Evaluate(n);
			foreach (var uiWidget in grad2UIWidgets)
			{
				uiWidget.SetRGBPreserveAlpha(grad1Color);
			}
			grad1Color = grad3.Evaluate(n);
			foreach (var uiWidget in grad3UIWidgets)
			{
				uiWidget.SetRGBPreserveAlpha(grad1Color);
			}
		}
	}





}
