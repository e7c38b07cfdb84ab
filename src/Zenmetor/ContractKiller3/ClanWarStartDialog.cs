/*
 * Shows a modal with caller-supplied title, message and button text, running the caller's action
 * when the button is tapped.
 */
namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    public class ClanWarStartDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/ClanWarStartDialog";

        public LabelLocalization Title;
        public LabelLocalization Message;
        public LabelLocalization ButtonLabel;

        [HideInInspector]
        public System.Action OnOk;

        /// <summary>
        /// The texts are shown as given, not looked up as localization ids.
        /// </summary>
        public static ClanWarStartDialog Create(string title, string message, string buttonLabel, System.Action onOk)
        {
            ClanWarStartDialog _this = ModalDialog.CreateFrom(RESOURCE_PATH) as ClanWarStartDialog;

            _this.Title.nonLocalizedText = title;
            _this.Message.nonLocalizedText = message;
            _this.ButtonLabel.nonLocalizedText = buttonLabel;
            _this.OnOk = onOk;
            
            _this.Init();
            return _this;
        }

        public void OnButtonTapped()
        {
            // The callback runs before the dialog is destroyed; the close button destroys it
            // without calling the callback.
            LangUtils.InvokeEvent(OnOk);

            Destroy();
        }

        public void OnCloseTapped()
        {
            Destroy();
        }
    }
}
