/*
 * Info panel for the currently chosen upgrade node. It copies the node's icon and value text,
 * names its parameter, and sets the tip text and buy buttons according to the node's state. Init
 * must first wire the buy buttons to a press receiver. ShowItemInfo fills the panel from an
 * UpgradeNodePlate and the info provider, and Hide hides the buy buttons.
 * ShowUpgradePurchasedLabel switches to the purchased message and leaves no item to buy.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(PanelBuyButtons))]
    public class UpgradeInfoPlate : MonoBehaviour
    {
        public Transform IconOffset;
        public LabelLocalization ParamLabel;
        public LabelLocalization ValueLabel;
        public GameObject ItemInfo;
        public LabelLocalization UpgradeTipLabel;
        public Color TipColorRed;
        public Color TipColorGreen;
        public PanelBuyButtons BuyButtons;
        public bool ShiftOnSelection = true;


        private GameObject _icon;
        protected IParameterInfoProvider _infoProvider;

        public void Init(Action<String, long> receiver)
        {
            BuyButtons.Init(receiver);
        }

        /// <summary>
        /// Shows item info and enables buy button if tier is not locked
        /// </summary>
        public void ShowItemInfo(Model.StoreItemRef itemRef, UpgradeNodePlate plate, IUpgradableParameterInfoProvider infoProvider)
        {
            ItemInfo.SetActive(true);
            // Compares the node's world height with the buy buttons' original position converted
            // to world space; a higher node gives a shift of +170 on y, otherwise -170.
            var isOffsetDown = plate.cachedTransform.position.y > BuyButtons.transform.parent.TransformPoint(BuyButtons.OriginalPosition).y;

            if (ShiftOnSelection)
            {
                BuyButtons.ShiftPos = new Vector3(0, isOffsetDown ? 170 : -170);
            }
            BuyButtons.Show();
            SetIcon(plate.Icon.gameObject);
            ParamLabel.nonLocalizedText = infoProvider.GetLocalizedName((plate.Ref as Model.UpgradeRef).parameter_id);
            ValueLabel.nonLocalizedText = plate.ValueLabel.nonLocalizedText;

            // Locked nodes get a red tip and a null item, so nothing can be bought; available
            // nodes clear the tip and show the store item with its watchdog id.
            if (plate.State == TreeNodePlateState.LOCKED)
            {
                UpgradeTipLabel.nonLocalizedText = Localization.Strings.GetString("LID_UPGRADE_PREVIOUS_FIRST");
                UpgradeTipLabel.label.color = TipColorRed;
                BuyButtons.UpdateItem(null, String.Empty);
            }
            else if (plate.State == TreeNodePlateState.EARNED)
            {
                ShowUpgradePurchasedLabel();
            }
            else if (plate.State == TreeNodePlateState.AVAILABLE)
            {
                UpgradeTipLabel.nonLocalizedText = String.Empty;
                BuyButtons.UpdateItem(itemRef, infoProvider.GetWatchdogItemId(itemRef, plate.Ref as Model.UpgradeRef));
            }
        }

        /// <summary>
        /// Hides dialog and disables buy button
        /// </summary>
        public void Hide()
        {
            BuyButtons.Hide();
        }

        public void ShowUpgradePurchasedLabel()
        {
			Debug.Log( "ShowUpgradePurchasedLabel" );
            UpgradeTipLabel.nonLocalizedText = Localization.Strings.GetString("LID_UPGRADE_PURCHASED");
            UpgradeTipLabel.label.color = TipColorGreen;
            // Passing a null item with an empty id leaves the buttons with nothing to buy.
            BuyButtons.UpdateItem(null, String.Empty);
        }

        /// <summary>
        /// Clones the given icon instead of moving it, and destroys the previous clone first so
        /// only one copy sits under IconOffset.
        /// </summary>
        private void SetIcon(GameObject sourceIconToCopy)
        {
            if (_icon != null)
                GameObject.Destroy(_icon);

            _icon = GameObject.Instantiate(sourceIconToCopy, Vector3.zero, Quaternion.identity) as GameObject;
            Utils.PlaceUnder(_icon, IconOffset);
        }
    }
}
