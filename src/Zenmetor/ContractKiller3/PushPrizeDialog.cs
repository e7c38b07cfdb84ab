/*
 * Offers a currency prize for turning on push notifications. Create fills the title, message and
 * amount and stores the yes callback. Yes runs that callback and closes the dialog; No only closes
 * it.
 */
namespace Zenmetor.ContractKiller3 {
	using Zenmetor.Localization;
	using System;
	
	public class PushPrizeDialog : ModalDialogContent {
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/PushPrizeDialog";
		
		public LabelLocalization Title;
		public LabelLocalization Message;
		public LabelLocalization Amount;
		
		public PushPrizeDialog() {
		}
		
		[UnityEngine.HideInInspector()]
		public System.Action OnYes;
		
		[UnityEngine.HideInInspector()]
		public System.Action OnNo;
		
		public static PushPrizeDialog Create(int currencyAmount, System.Action onYes) {
			PushPrizeDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PushPrizeDialog;

			dialog.Title.nonLocalizedText = Strings.GetString("LID_PUSH_NOTIFICATIONS");
			dialog.Message.nonLocalizedText = Strings.GetString("LID_PUSH_NOTIFICATIONS_PRIZE_TEXT");
			dialog.Amount.nonLocalizedText = currencyAmount.ToString();
			dialog.Init();
			// Set after Init, so the callback is in place before any tap can arrive.
			dialog.OnYes = onYes;
			
			return dialog;
		}
		
		public void OnYesTapped() {
			// The callback runs before Destroy, while the dialog still exists.
			LangUtils.InvokeEvent(OnYes);
			Destroy();
		}
		
		public void OnNoTapped() {
			Destroy();
		}
	}
}
