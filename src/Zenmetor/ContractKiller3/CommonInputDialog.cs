/*
 * Shows a modal with a title, text and a text input, and hands the entered string to the caller
 * when OK is tapped.
 */
namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    public class CommonInputDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/CommonInputDialog";

        public UIInput Input;
        public LabelLocalization Title;
        public LabelLocalization Text;
        public GameObject CancelButton;

        public static CommonInputDialog Create(string title, string text, System.Action<UIInput> setupInput, System.Action<string> onClose)
        {
            return Create(title, text, setupInput, onClose, false);
        }

        /// <summary>
        /// setupInput is called directly with the input control, so the caller can configure it
        /// before display; CancelButton is optional in the prefab and only toggled when present.
        /// </summary>
        public static CommonInputDialog Create(string title, string text, System.Action<UIInput> setupInput, System.Action<string> onClose, bool withCancelButton)
        {
            CommonInputDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as CommonInputDialog;
            dialog.Init();
            dialog.Title.nonLocalizedText = title;
            dialog.Text.nonLocalizedText = text;
            setupInput(dialog.Input);
            dialog._onClose = onClose;
            if(dialog.CancelButton != null)
            {
                dialog.CancelButton.SetActive(withCancelButton);
            }
            return dialog;
        }

        System.Action<string> _onClose;

        public void OnOKClicked()
        {
            // The value is passed before the dialog is destroyed.
            LangUtils.InvokeEvent(_onClose, Input.value);
            Destroy();
        }
    }
}
