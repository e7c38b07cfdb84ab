/*
 * A dialog sends a paid clan push message prefixed with the player's nickname. Start reads the
 * settings: cost, cooldown in minutes and message length. Update re-runs CheckPossibilityToPush
 * each frame, which switches between the free, priced and countdown blocks and enables or disables
 * the send button. OnNameEntered checks the currency, may ask for confirmation, then calls
 * PushMessage. PushMessage validates the prefixed message and, while a wait dialog blocks input,
 * sends it with the netflow auto resolver off until the send callback runs.
 */
namespace Zenmetor.ContractKiller3 {
	using Zenmetor.Localization;
	using System;
	
	public class PushNotificationDialog : ModalDialogContent {
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/PushNotificationDialog";
		
		public UIInput InputControl;
		public LabelLocalization Timer;
		public LabelLocalization Number;
		public UnityEngine.GameObject Price;
		public UnityEngine.GameObject CountDown;
		public UnityEngine.GameObject Normal;
		public UIButton ButtonSend;
		
		/// <summary>
		/// Cooldown between pushes, in minutes; 0 means no cooldown.
		/// </summary>
		int _timeout;
		int _cost;
		/// <summary>
		/// Per-keystroke limit on the typed text, smaller than the full message length so the
		/// nickname prefix fits.
		/// </summary>
		int _maxLength;
		
		public PushNotificationDialog() {
		}
		
		public static PushNotificationDialog Create() {
			PushNotificationDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PushNotificationDialog;
			dialog.Init();
			return dialog;
		}

		void Start() {
			var pushNotificationSettings = Env.play.rules.GetClanPushNotificationSettings();
			InputControl.validation = UIInput.Validation.None;
			InputControl.onValidate = InputValidationTextWithLength;
			InputControl.keyboardType = UIInput.KeyboardType.Default;
			InputControl.value = string.Empty;
			InputControl.characterLimit = pushNotificationSettings.MessageLength;
			Normal.SetActive(false);
			
			_cost = pushNotificationSettings.HCCost;
			Number.nonLocalizedText = _cost.ToString();
			
			_timeout = pushNotificationSettings.Timeout;

			// The 2 covers the ": " separator added in PushMessage; with nickname "Ann" and a
			// message length of 100, typed text is held to 95 UTF-8 bytes.
			int lengthOfName = System.Text.Encoding.UTF8.GetByteCount(Env.play.rules.gameState.nickname) + 2;
			_maxLength = pushNotificationSettings.MessageLength - lengthOfName;

			CheckPossibilityToPush();
		}
		
		void Update() {
			CheckPossibilityToPush();
		}
		
		public void OnNameEntered() {
			string currencyName = Env.play.rules.GetCurrencyRules().GetClanPushCurrency();
			if(Env.play.rules.HasEnoughCurrency(currencyName, _cost)) {
				// Confirmation is asked only for a non-zero cost when the play layer requires it;
				// cancelling passes a null callback, so nothing is sent.
				if(_cost > 0 && Env.play.NeedHcConfirmDialog(currencyName)) {
					StandardDialog.CreateOKCancel(
				    	Strings.GetString("LID_HC_CONFIRM_TITLE"),
				    	Strings.GetString("LID_HC_CONFIRM_TEXT"),
				    	() => { PushMessage(); },
				    	null
						);
				} else {
					PushMessage();
				}
			} else {
				Env.play.ShowInsufficiencyOf(currencyName, false);
			}
		}
		
		private void PushMessage() {
			// Builds the same nickname prefix that _maxLength reserves room for.
			var message = Env.play.rules.gameState.nickname + ": " + InputControl.value;
			if(Env.play.rules.IsPushMessageValid(message, Env.serverTime.UtcNow)) {
				// The resolver and wait dialog are restored only inside the send callback.
				Env.netflow.DisableAutoResolver();
				DialogWait.ShowModal();
				Env.clan.SendPushNotificationMessage(
					message, 
					() => {
						DialogWait.HideModal();
						Env.netflow.EnableAutoResolver();
					});
			} else {
				string text = Strings.GetString("LID_PUSH_NOTIFICATION_ERROR");
				ShowError(text);
			}
		}
		
		private char InputValidationTextWithLength(string text, int pos, char ch) {
			return UIUtil.InputValidationTextWithLength(text, pos, ch, _maxLength);
		}

		void CheckPossibilityToPush() {
			// A zero cost shows the free block regardless of cooldown; the activeSelf check makes
			// the switch happen once, not every frame.
			if(_cost == 0) {
				if (!Normal.activeSelf) {
					Normal.SetActive(true);
					Price.SetActive(false);
					CountDown.SetActive(false);
					ButtonSend.isEnabled = true;
				}
				return;
			}
			
			bool isReady = true;
			if(_timeout > 0) {
				isReady = false;
				var state = Env.play.rules.gameState;
				var timeout = TimeSpan.FromMinutes(_timeout);
				// With no game state, the remaining time stays the full cooldown and the dialog
				// counts as not ready.
				if (state != null) {
					var diff = Env.serverTime.UtcNow - state.lastPushNotificationTime;
					timeout = TimeSpan.FromMinutes(_timeout) - diff;
					isReady = timeout <= TimeSpan.Zero;
				}
				if(!isReady) {
					// Remaining 4.5 minutes gives "04:30"; minutes are truncated by the int cast.
					Timer.nonLocalizedText = string.Format("{0:00}:{1:00}", (int)timeout.TotalMinutes, (int)timeout.TotalSeconds % 60);
				}
			}
			
			// XOR is true when either block's active state differs from the wanted one, so
			// SetActive runs only on a change; ready with Price inactive gives true.
			bool needUpdatePriceActive = (isReady ^ Price.activeSelf) || (!isReady ^ CountDown.activeSelf);
			if(needUpdatePriceActive) {
				Price.SetActive(isReady);
				CountDown.SetActive(!isReady);
				Normal.SetActive(false);
				ButtonSend.isEnabled = isReady;
			}
		}
		
		private void SelectInput() {
			InputControl.isSelected = true;
		}
		
		private void ShowError(string errorText) {
			// Selects the input again once the error dialog closes.
			StandardDialog.CreateOK(Strings.GetString("LID_CN_ERROR_TITLE"), Strings.GetString(errorText), () => SelectInput());
		}
	}
}
