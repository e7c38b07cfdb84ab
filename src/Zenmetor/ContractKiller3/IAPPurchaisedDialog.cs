/*
 * Announces a completed purchase with the item's name and icon. Currencies and countable items
 * also show their amount; other items show a separate message instead.
 */
using System.Collections;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class IAPPurchaisedDialog : ModalDialogContent
    {
        const string RESOURCE_PATH = "GUI/Menu/Prefabs/IAPPurchaisedDialog";
        const int BG_DEPTH = 5;

        public LabelLocalization Message;
        public StoreItemIcon Icon;
        public LabelLocalization Amount;
        public GameObject MessageForDurables;

        /// <summary>
        /// Coroutine that waits one frame at a time until the rules are loaded, the game has loaded
        /// and the main menu is open, then creates the dialog.
        /// </summary>
        public static IEnumerator AndroidCreate(string storeItemId)
        {
            while (Env.play.rules == null || !CustomAndroidUtils.isGameLoaded || !CustomAndroidUtils.inMainMenu)
            {
                yield return null;
            }
            Create(storeItemId);
        }

        public static IAPPurchaisedDialog Create(string storeItemId)
        {
            IAPPurchaisedDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as IAPPurchaisedDialog;

            StoreItemRef itemRef = Env.play.reference.Get<StoreItemRef>(storeItemId);
            EntityRef entityRef = itemRef.item;

            if(entityRef is UpgradeRef)
                return null; // do not show purchase dialog for upgrades

            string localizedName = Env.play.GetLocalizedName(itemRef);
            dialog.Message.nonLocalizedText = Strings.GetStringFormat("LID_YOU_HAVE_PURCHASED", localizedName);

            UIUtil.InitItemIconWithStoreItem(dialog.Icon, itemRef);

            bool showAmount = (entityRef is CurrencyRef) || (entityRef is ICountableRef);

            if (showAmount)
            {
                // Pins the amount label to the bottom-right corner of the icon's first widget, so
                // a 100 by 80 widget puts it at (50, -40).
                UIWidget widget = dialog.Icon.GetComponentInChildren<UIWidget>();
                if (widget != null)
                {
                    Vector3 pos = Vector3.zero;
                    pos.x += widget.width / 2;
                    pos.y -= widget.height / 2;

                    // The label is reparented before localPosition is set so that position is
                    // relative to the widget.
                    dialog.Amount.transform.parent = widget.transform;
                    dialog.Amount.transform.localPosition = pos;
                }

                dialog.Amount.nonLocalizedText = itemRef.amount.ToString();
            }

            // Exactly one of the amount and the durables message is shown.
            dialog.Amount.gameObject.SetActive(showAmount);
            dialog.MessageForDurables.SetActive(!showAmount);
            dialog.Init();
            return dialog;
        }
    }
}
