/*
 * Shows an amount of hard currency in a modal dialog with one confirm button. Create stores two
 * callbacks. onClose runs when the player taps the button. onDestroy runs when the content is
 * destroyed and receives whether that tap caused it. OnNextTapped sets the flag before calling
 * Destroy, so the destroy callback can tell a tap apart from any other close.
 */
using Zenmetor;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class HardCurrencyDialog : ModalDialogContent
    {
        const string RESOURCE_PATH = "GUI/Common/Prefabs/HardCurrencyDialog";

        System.Action _onNextTapped;
        System.Action<bool> _onDestroy;
        bool _closedByPlayer;

        public LabelLocalization HardCurrencyValue;

        public static HardCurrencyDialog Create(int hcAmount, System.Action onClose)
        {
            return Create(hcAmount, onClose, null);
        }

        public static HardCurrencyDialog Create(int hcAmount, Action onClose, Action<bool> onDestroy)
        {
            var instance = ModalDialog.CreateFrom(RESOURCE_PATH) as HardCurrencyDialog;
            instance._onNextTapped = onClose;
            instance._onDestroy = onDestroy;
            instance._closedByPlayer = false;

            // The amount text is set before Init runs.
            instance.HardCurrencyValue.nonLocalizedText = UIUtil.ToShortString(hcAmount);

            instance.Init();
            return instance;
        }

        public void OnNextTapped()
        {
            _closedByPlayer = true; // button for OK in dialog clicked already
            _onNextTapped.InvokeEvent();
            Destroy();
        }

        public override void DestroyContent()
        {
            base.DestroyContent();
            // Runs after the base cleanup. The flag is still false if the dialog was closed
            // without the button.
            _onDestroy.InvokeEvent(_closedByPlayer);
        }
    }
}
