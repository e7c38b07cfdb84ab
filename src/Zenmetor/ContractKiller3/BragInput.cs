/*
 * Optional text field for a brag message sent after a PvP defense. SetupBragInput either shows the
 * field, restores the saved text and builds a send command for the given pvp type, or hides the
 * field and clears the command. Submit runs whatever command was built.
 */
using UnityEngine;
using Zenmetor.Localization;
using Cmd_sendDefenseBragMail = Zenmetor.ContractKiller3.Game.Server.Cmd_sendDefenseBragMail;

namespace Zenmetor.ContractKiller3
{
    public class BragInput : MonoBehaviour
    {
        public UIInput Input;
        public GameObject BragEnterMessageLabel;

        private System.Action _bragCmd;

        /// <summary>
        /// Set once the player focuses the field; not reset in this class.
        /// </summary>
        public bool WasSelected { get; private set; }

        public bool IsEnabled
        {
            get { return Input.gameObject.activeSelf; }
        }

        public void SetupBragInput(bool bragEnabled, Cmd_sendDefenseBragMail.Type pvpType)
        {
            if (bragEnabled) {
                Input.keyboardType = UIInput.KeyboardType.Default;
                Input.validation = UIInput.Validation.None;
                Input.onValidate = UIUtil.InputValidationBragMessage;
                Input.gameObject.SetActive(true);

                Input.LoadValue();

                // The hint label shows only while the restored text is empty.
                BragEnterMessageLabel.SetActive(string.IsNullOrEmpty(Input.value));

                _bragCmd = () => {

                    // Sends only when the text and the brag data are both non-empty, and saves the
                    // text only after sending.
                    if (!string.IsNullOrEmpty(Input.value) && !Env.play.rules.gameState.BragData.IsEmpty()) {

                        Env.play.SendDefenseBragMail(Input.value, pvpType);
                        Input.SaveValue();

                    }

                };
            }
            else {
                Input.gameObject.SetActive(false);
                _bragCmd = null;
            }
        }

        public void Submit()
        {
            _bragCmd.InvokeEvent();
        }

        public void OnBragInputSelect()
        {
            BragEnterMessageLabel.SetActive(false);
            WasSelected = true;

            // Focusing an empty field fills it with the LID_NOTHING string.
            if (string.IsNullOrEmpty(Input.value)) {
                Input.value = Strings.GetString("LID_NOTHING");
            }
        }
    }
}
