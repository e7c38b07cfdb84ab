/*
 * A single, reference-counted waiting dialog. Each ShowModal creates it if needed and increments
 * the count, and each HideModal decrements the count and destroys the dialog at zero, so two shows
 * need two hides.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 
{
    public class DialogWait : ModalDialogContent 
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/DialogWait";
        private static DialogWait _instance = null;
        private int _instanceCounter = 0;
        
        
        
        public static void ShowModal()
        {
            if (_instance == null)
            {
                _instance = ModalDialog.CreateFrom(RESOURCE_PATH) as DialogWait;
                _instance.Init();
            }

            // The native indeterminate progress is started on every show and stopped on every
            // hide, even when no dialog exists.
            AJavaTools.UI.StartIndeterminateProgress(17);
            _instance._instanceCounter++;
        }
        
        public static void HideModal()
        {
            AJavaTools.UI.StopIndeterminateProgress();
            if (_instance == null)
            {
                return;
            }
            _instance._instanceCounter--;
            if (_instance._instanceCounter == 0)
            {
                _instance.Destroy();
                _instance = null;
            }
        }
    }
}
