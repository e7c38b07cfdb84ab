/*
 * A modal dialog for a currency shortfall that shows the missing amount and a buy button priced in
 * the default conversion currency. It reports through onClose: true after a successful buy, false
 * on Close. For the vault currency it may instead suggest a vault upgrade, when the missing amount
 * exceeds the supply collector's vault maximum, or a PvP match, when no opponent search is
 * running, each with its own button.
 */
using System;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CurrencyConversionDialog : ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Menu/Prefabs/Store/CurrencyConversionDialog";

		public LabelLocalization Title;
		public LabelLocalization Title2;
		public LabelLocalization MissingValue;
		public CurrencyIcon icon;
		public Transform BuyButtonOffset;
		public GameObject GoToPVPButton;
		public GameObject GoToBaseUpgradeButton;

		private Action<bool> _onClose;
		
		public static CurrencyConversionDialog Create(string currency, long count, long hcPrice, bool findingOpponent, Action<bool> onClose)
		{
			var result = ModalDialog.CreateFrom(RESOURCE_PATH) as CurrencyConversionDialog;
			result.Init(currency, count, hcPrice, findingOpponent, onClose);
			
			return result;
		}

		private Action Buy(long hcPrice)
		{
			// The returned action re-checks the balance only when invoked, so it also serves as
			// the confirm dialog's OK handler. On success the dialog is destroyed before
			// onClose(true); on failure a shortage prompt is shown and a buy-failed message sent.
			return () => {
				var defaultConversionCurrency = Env.play.rules.GetCurrencyRules().GetDefaultConversionCurrency();
					
				if (Env.play.rules.HasEnoughCurrency(defaultConversionCurrency, hcPrice)) {
						Destroy();
						_onClose(true);
				}
				else {
					Env.play.ShowInsufficiencyOf(defaultConversionCurrency, false);
					GameMessenger.Get<MessageBuyOperationFailed>().Send ();
				}
			};
		}

		private void Init(string currency, long count, long hcPrice, bool findingOpponent, Action<bool> onClose)
		{
			_onClose = onClose;
			
			Title.nonLocalizedText = Strings.GetString("LID_CONVERSTION_TITLE");
			bool showUpgradeVault = false;
			bool showFindOponentPVP = false;

			if (currency == Env.play.rules.GetCurrencyRules().GetVaultCurrency()) {
				
				if (count > Env.supplyCollector.maxVaultForSupply) {
					showUpgradeVault = true;
					Title2.nonLocalizedText = Strings.GetString ("LID_CONVERSTION_TEXT_TC_UPGRADE_VAULT");
				}
				else if (!findingOpponent){
					showFindOponentPVP = true;
					Title2.nonLocalizedText = Strings.GetString("LID_CONVERSTION_TEXT_TC_GO_TO_PVP");
				}
			}

			if (!showUpgradeVault && !showFindOponentPVP) {
				Title2.nonLocalizedText = Strings.GetString ("LID_CONVERSTION_TEXT");
			}

			// The PvP button stays hidden while the tutorial keeps PvP locked, even though the PvP
			// text may still show.
			GoToPVPButton.SetActive(showFindOponentPVP && !TutorialProps.PvPLocked);
			GoToBaseUpgradeButton.SetActive(showUpgradeVault);
			
			UIAnimation.UIAnimationPresets.SetCountAndAnimate(MissingValue, count, f => UIUtil.ToShortString((long)f));
			var defaultCurrency = Env.play.rules.GetCurrencyRules().GetDefaultConversionCurrency();

			icon.Init(currency, "big");
			StoreBuyButton.CreateButton(BuyButtonOffset, defaultCurrency, hcPrice, 0, 0, (c, p) => {
				if (Env.play.NeedHcConfirmDialog(defaultCurrency)) {
					// Cancelling the confirmation counts as a failed buy and sends the same
					// failure message.
					StandardDialog.CreateOKCancel(Strings.GetString("LID_HC_CONFIRM_TITLE"), Strings.GetString("LID_HC_CONFIRM_TEXT"), Buy(hcPrice), () => {
						GameMessenger.Get<MessageBuyOperationFailed>().Send ();
					});
				}
				else {
					Buy(hcPrice)();
				}
			});

			
			base.Init();			
		}
		
		public void Close()
		{
			_onClose(false);
			Destroy();
		}

		public void OnGoToPvpClicked()
		{
			Destroy();
			Utils.FindObjectOfType<ScreensManager>().SwitchTo<PVPLandingScreen>();
		}

		public void OnGoToBaseUpgradeClicked()
		{
			Destroy();
			Utils.FindObjectOfType<ScreensManager>().SwitchTo<UpgradesScreen>((s) => {
				s.Init(Env.play.GetEquippedBaseDescriptor());
			});
		}
	}
}
