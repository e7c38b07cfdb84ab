/*
 * One purchasable pack plate in the endless-mode bank. Init stores the IAP and callback, then
 * shows the price, the pack icon and optional weapon icons with the strongest weapon's stars and
 * power. Purchase hands the IAP to the callback, or shows a network error dialog when offline.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class EndlessModeBankPlate : MonoBehaviour
    {
        public LabelLocalization priceLabel;
        public Transform iconPlate;
        public Transform[] weaponPlates;
        public ItemStarsPlate starsPlate;
        public LabelLocalization powerLabel;

        private IAPRef _iapRef;
        private System.Action<IAPRef> _onPurchasePressed;

        public void Init(IIAPProduct product, IAPRef iapRef, System.Action<IAPRef> onPurchasePressed, string iconPath, List<StoreItemRef> weaponRefs)
        {
            _iapRef = iapRef;
            _onPurchasePressed = onPurchasePressed;
            priceLabel.nonLocalizedText = GetPriceOfIAP(iapRef);

            GameObject icon = Utils.LoadAndInstantiate(iconPath);
            Utils.PlaceUnderAndApplyLayer(icon, iconPlate);

            // Weapon icons are filled only when there are at least two weapon slots and at least
            // one weapon ref.
            if (weaponPlates != null && weaponPlates.Length > 1 && weaponRefs != null && weaponRefs.Count > 0)
            {
                InitWeaponIcons(weaponRefs);
            }
        }

        public void Purchase()
        {
            if (AJavaTools.Internet.GetNetworkReachability() == NetworkReachability.NotReachable)
            {
                ADebug.Log("DDD: Not reachable");
                StandardDialog.CreateOK(Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR"),
                                        Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN"));
            }
            else
            {
                _onPurchasePressed.Invoke(_iapRef);
            }

            // Runs the onClick handlers of the object named CloseButton after either branch,
            // online or not.
            UIButton closeButton = GameObject.Find("CloseButton").GetComponent<UIButton>();
            EventDelegate.Execute(closeButton.onClick);
        }

        /// <summary>
        /// Uses the store price received for the lowercased product id if one is present. Otherwise
        /// it prefixes the configured default with "$", so a default of 4.99 gives "$4.99".
        /// </summary>
        public string GetPriceOfIAP(IAPRef iapRef)
        {
            string price = null;

            Dictionary<string, string> itemsRecieved = Env.iaps.ItemsRecieved;
            itemsRecieved.TryGetValue(iapRef.product_id.ToLower(), out price);

            if (price != null)
            {
                Debug.Log("DDD: item.price");
                return price;
            }

            Debug.Log("DDD: default.price");

            return "$" + iapRef.Get_default_price();
        }

        /// <summary>
        /// Pairs refs with slots by index. Refs beyond the slot count are ignored, and slots
        /// without a ref are left untouched.
        /// </summary>
        private void InitWeaponIcons(List<StoreItemRef> weaponRefs)
        {
            long maxPower = 0;
            int maxPowerIndex = -1;

            for (int i = 0; i < weaponPlates.Length; ++i)
            {
                if (i < weaponRefs.Count)
                {
                    StoreItemRef storeItemRef = weaponRefs[i];

                    WeaponRef weaponRef = storeItemRef.item as WeaponRef;
                    // Only WeaponRef items with power above zero count. The strict comparison
                    // keeps the first on ties, so powers 120, 300, 300 pick index 1.
                    if (weaponRef != null && maxPower < weaponRef.power)
                    {
                        maxPower = weaponRef.power;
                        maxPowerIndex = i;
                    }

                    StoreItemIcon icon = weaponPlates[i].GetComponent<StoreItemIcon>();
                    UIUtil.InitItemIconWithStoreItem(icon, storeItemRef);
                }
            }

            if (maxPowerIndex >= 0 && starsPlate != null)
            {
                starsPlate.SetCount(weaponRefs[maxPowerIndex]);
                powerLabel.nonLocalizedText = UIUtil.ToShortString(maxPower);
            }
        }
    }
}
