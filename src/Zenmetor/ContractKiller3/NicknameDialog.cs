/*
 * Lets the player pick a new nickname, checks it locally, and sends the change to the server.
 * Create stores the callback and parent object after Init, and Start fills the input with the
 * current nickname. OnNameEntered stops early with a hint animation when the name is unchanged and
 * the toggle is off. A local error opens an OK dialog that re-selects the input. Otherwise the
 * request runs behind a wait dialog, with the auto resolver disabled until the response callback.
 * A successful response goes through Complete, which may invoke the callback, consumes the change
 * resource and closes the dialog.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class NicknameDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/NicknameDialog";

        public UIInput InputControl;
        public UIToggle Toggle;
        public UIWidget Hint;

        private System.Action _onNicknameChanged;
        private GameObject _parent;

        public static NicknameDialog Create(GameObject parent, System.Action onNicknameChanged)
        {
            NicknameDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NicknameDialog;
            dialog.Init();
            dialog._onNicknameChanged = onNicknameChanged;
            dialog._parent = parent;
            return dialog;
        }

        private void Start()
        {
            // Built-in validation is turned off so that only the nickname validator below filters
            // typed characters.
            InputControl.validation = UIInput.Validation.None;
            InputControl.onValidate = UIUtil.InputValidationNickName;
            InputControl.keyboardType = UIInput.KeyboardType.NamePhonePad;
            InputControl.value = Env.play.rules.gameState.nickname;
        }

        public void OnDefaultNameToggled()
        {
        }

        public void OnNameEntered()
        {
            string name = InputControl.value;
            // The comparison ignores case, so "Bob" counts as unchanged against "BOB". With the
            // toggle on, an unchanged name still goes on to the checks and the request.
            if (name.ToUpper() == Env.play.rules.gameState.nickname.ToUpper())
            {
                if (!Toggle.value)
                {
                    Hint.GetComponent<Zenmetor.UIAnimation.UIAnimationAutoPlay>().Play();
                    return;
                }
            }
            // Returns a localization key, or null when the name passes.
            string error = CheckNickname(name);
            if (error != null)
            {
                ShowError(error);
                return;
            }
            // Re-enabled inside the response callback, after the response has been handled.
            Env.netflow.DisableAutoResolver();

            DialogWait.ShowModal();
            Env.play.ChangeNickname(name, response => {
                DialogWait.HideModal();
                CheckResponse(response);
                Env.netflow.EnableAutoResolver();
            });
        }

        private void SelectInput()
        {
            InputControl.isSelected = true;
        }

        /// <summary>
        /// Only these three codes are handled; any other code leaves the dialog open with no
        /// message.
        /// </summary>
        private void CheckResponse(Cmd_changeNickname.Response response)
        {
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
            }
        }

        private void Complete()
        {
            // The callback is skipped when the parent is missing or inactive, but the resource is
            // consumed either way.
            if (_parent != null && _parent.activeInHierarchy)
            {
                LangUtils.InvokeEvent(_onNicknameChanged);
            }
            Env.play.rules.ConsumeResourceForChangeNickname();
            Destroy();
        }

        private void ShowError(string errorText)
        {
            StandardDialog.CreateOK(Zenmetor.Localization.Strings.GetString("LID_CN_ERROR_TITLE"), Zenmetor.Localization.Strings.GetString(errorText), SelectInput);
        }

        /// <summary>
        /// Checks run in order and the first failure wins, so an empty string reports EMPTY rather
        /// than TOO_SHORT. Example: with a minimum of 3, "ab" gives LID_NICKNAME_TOO_SHORT.
        /// </summary>
        private static string CheckNickname(string nickname)
        {
            if (nickname.Length == 0)
            {
                return("LID_NICKNAME_EMPTY");
            }

            if (nickname.Length < Env.play.rules.consts.NickNameLengthMin)
            {
                return ("LID_NICKNAME_TOO_SHORT");
            }

            if (nickname.Length > Env.play.rules.consts.NickNameLengthMax)
            {
                return ("LID_NICKNAME_TOO_LONG");
            }

            if (!UIUtil.AcceptableNameString(nickname))
            {
                return ("LID_NICKNAME_INCORRECT_CHARACTERS");
            }
            return null;
        }
    }
}
