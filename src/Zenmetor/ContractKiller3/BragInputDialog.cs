/*
 * Modal wrapper around a BragInput that is always enabled for the given pvp type; OK submits the
 * brag, runs the close callback and destroys the dialog, in that order.
 */
using System;

namespace Zenmetor.ContractKiller3
{
    public class BragInputDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/BragInputDialog";

        public BragInput BragInput;
        private Action _onClose;

        public static BragInputDialog Create(Action onClose, Game.Server.Cmd_sendDefenseBragMail.Type pvpType)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as BragInputDialog;
            dialog.Init();
            dialog.BragInput.SetupBragInput(true, pvpType);
            dialog._onClose = onClose;
            return dialog;
        }

        public void OnOKClicked()
        {
            BragInput.Submit();
            _onClose.InvokeEvent();
            Destroy();
        }
    }
}
