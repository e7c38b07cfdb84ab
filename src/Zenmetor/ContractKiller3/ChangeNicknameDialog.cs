/*
 * Lets the player enter a new nickname, checks it locally, charges the configured currency when a
 * price applies and sends the change to the server. Start fills the input with the current name
 * and shows either the free or the paid OK button. Refresh, run every frame, enables the paid
 * button only while the entered name differs from the current one. OnNameEntered validates, checks
 * funds and confirmation, then Buy blocks the screen until the server answers and CheckResponse
 * either completes the change or shows an error that returns focus to the input.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;
    using Zenmetor.ContractKiller3.Game.Server;

    public class ChangeNicknameDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/ChangeNicknameDialog";

        public UIInput InputControl;
        public GameObject OkButtonFree;
        public GameObject OkButtonBuy;

        public LabelLocalization price;

        /// <summary>
        /// Read once in Start; zero or below means the change is free and skips the currency
        /// checks.
        /// </summary>
        private int _costChangeNickname;
        private System.Action _onNicknameChanged;

        public static ChangeNicknameDialog Create(System.Action onNicknameChanged)
        {
            ChangeNicknameDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ChangeNicknameDialog;
            dialog.Init();
            dialog._onNicknameChanged = onNicknameChanged;
            return dialog;
        }

        void Start()
        {
            InputControl.validation = UIInput.Validation.None;
            InputControl.onValidate = UIUtil.InputValidationNickName;
            InputControl.keyboardType = UIInput.KeyboardType.NamePhonePad;
            InputControl.value = Env.play.rules.gameState.nickname;

            _costChangeNickname = Env.play.rules.GetChangeNicknamePrice();
            OkButtonBuy.SetActive(_costChangeNickname > 0);
            OkButtonFree.SetActive(_costChangeNickname <= 0);

            price.nonLocalizedText = _costChangeNickname.ToString();

            Refresh();
        }

        void Update()
        {
            Refresh();
        }

        public void OnNameEntered()
        {
            string nickname = InputControl.value;
            string result = CheckNickname(nickname);
            if (result != null)
            {
                ShowError(result);
                return;
            }

            string currencyType = Env.play.rules.GetCurrencyRules().GetChangeNicknameCurrency();
            // Free changes skip the balance check; paid ones need enough of the nickname currency,
            // otherwise the shortage prompt is shown instead.
            if (_costChangeNickname <= 0 || Env.play.rules.HasEnoughCurrency(currencyType, _costChangeNickname))
            {
                // Only paid changes in a currency that needs confirmation go through the OK/Cancel
                // dialog; cancelling sends nothing.
                if (_costChangeNickname > 0 && Env.play.NeedHcConfirmDialog(currencyType))
                {
                    StandardDialog.CreateOKCancel(
                        Zenmetor.Localization.Strings.GetString("LID_HC_CONFIRM_TITLE"),
                        Zenmetor.Localization.Strings.GetString("LID_HC_CONFIRM_TEXT"),
                        Buy,
                        null);
                }
                else
                {
                    Buy();
                }
                return;
            }

            Env.play.ShowInsufficiencyOf(currencyType, false);
        }

        private void Buy()
        {
            string nickname = InputControl.value;
            // Auto resolving is turned back on only inside the response callback, after the wait
            // overlay is hidden and the result handled.
            Env.netflow.DisableAutoResolver(); // In case response comes when we wait for TimeGet response
            DialogWait.ShowModal();            // Blocking changeNickname request before appropriate response comes from the server
            Env.play.ChangeNickname(nickname,
                (Cmd_changeNickname.Response response) =>
                {
                    DialogWait.HideModal();
                    CheckResponse(response);
                    Env.netflow.EnableAutoResolver();
                });
        }

        private void Refresh()
        {
            if (_costChangeNickname > 0)
            {
                string enteredName = InputControl.value;
                // The paid button is usable only when the text differs from the current nickname,
                // so the fee cannot be spent on the same name.
                bool activated = (Env.play.rules.gameState.nickname.CompareTo(enteredName) != 0);

                // Touching the button only when its state flips avoids resetting it every frame.
                if (OkButtonBuy.collider.enabled != activated)
                {
                    UIUtil.SetUIButtonState(OkButtonBuy, activated ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled);
                    OkButtonBuy.collider.enabled = activated;
                }
            }
        }

        private void SelectInput()
        {
            InputControl.isSelected = true;
        }

        private void CheckResponse(Cmd_changeNickname.Response response)
        {
            // Result codes not listed here leave the dialog open with no message.
            switch (response.result)
            {
            case Cmd_changeNickname.Response.Code.OK:
                Complete();
                break;
            case Cmd_changeNickname.Response.Code.INVALID_NICKNAME:
                ShowError("LID_CN_INVALID_NICKNAME");
                break;
            case Cmd_changeNickname.Response.Code.PLAYER_ALREADY_EXISTS:
                ShowError("LID_CN_NAME_ALREADY_EXIST");
                break;
            case Cmd_changeNickname.Response.Code.NOT_ENOUGH_MONEY:
                ShowError("LID_CN_NAME_NOT_ENOUGH_MONEY");
                break;
            }
        }

        /// <summary>
        /// Currency is deducted locally only after the server confirms; the price is read again
        /// here for the analytics event.
        /// </summary>
        private void Complete()
        {
            string currencyType = Env.play.rules.GetCurrencyRules().GetChangeNicknameCurrency();
            int amount = Env.play.rules.GetChangeNicknamePrice();

            // Reduce Players gold and Hc
            Env.play.rules.ConsumeResourceForChangeNickname();
            Env.gameAnalytics.ECO__CURRENCY_SINK_TO_CHANGE_NICKNAME(amount, currencyType);

            if (_onNicknameChanged != null)
            {
                _onNicknameChanged();
            }

            Destroy();
        }

        private void ShowError(string errorText)
        {
            // Closing the error reselects the input so the player can retype.
            StandardDialog.CreateOK(
                Zenmetor.Localization.Strings.GetString("LID_CN_ERROR_TITLE"),
                Zenmetor.Localization.Strings.GetString(errorText),
                SelectInput);
        }

        /// <summary>
        /// Returns the localization id of the first failed rule in the order empty, too short, too
        /// long, bad characters, or null when the name passes; with a minimum of 3, "ab" yields
        /// LID_NICKNAME_TOO_SHORT.
        /// </summary>
        static string CheckNickname(string nickname)
        {
            if (nickname.Length == 0)
            {
                return "LID_NICKNAME_EMPTY";
            }
            if (nickname.Length < Env.play.rules.consts.NickNameLengthMin)
            {
                return "LID_NICKNAME_TOO_SHORT";
            }
            if (nickname.Length > Env.play.rules.consts.NickNameLengthMax)
            {
                return "LID_NICKNAME_TOO_LONG";
            }
            if (!UIUtil.AcceptableNameString(nickname))
            {
                return "LID_NICKNAME_INCORRECT_CHARACTERS";
            }
            return null;
        }
    }
}
