/*
 * A waiting dialog with a close button, kept as its own single instance apart from DialogWait's
 * counter. It opens once; a second ShowModal is ignored and keeps the first callback.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3 
{
    public class DialogWaitClosable : DialogWait 
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/DialogWaitClosable";
        private static DialogWaitClosable _instance = null;
        private Action _onClose;

        public static void ShowModal(Action onClose)
        {
            if (_instance != null)
            {
                return;
            }
            
            _instance = ModalDialog.CreateFrom(RESOURCE_PATH) as DialogWaitClosable;
            _instance.Init();
            _instance._onClose = onClose;
        }
        
        /// <summary>
        /// new hides the base HideModal, so calling DialogWait.HideModal does not close this
        /// dialog.
        /// </summary>
        public static new void HideModal()
        {
            if (_instance == null)
            {
                return;
            }
            _instance.Destroy();
            _instance = null;
        }
        
        /// <summary>
        /// Runs the callback first, then destroys the dialog through this class's HideModal.
        /// </summary>
        public void OnClose()
        {
            LangUtils.InvokeEvent(_onClose);
            HideModal();
        }
    }
}
