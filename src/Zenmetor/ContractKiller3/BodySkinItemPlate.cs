/*
 * A store plate for a body skin that waits for the skin's downloadable pack before offering equip
 * or buy buttons. Init resets button availability, runs the base Init, and starts loading the
 * icon. Once the icon has loaded, the download manager is shown and watched. When the pack reports
 * up to date, the buttons become available and the plate refreshes. Refresh rebuilds the owned,
 * equipped, locked and buy state before the base sale refresh. Buying a skin equips it when
 * possible and sends a bought message.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BodySkinItemPlate : BaseItemPlate
    {
        public GameObject Owned;
        public GameObject Equipped;
        public GameObject Locked;
        public DLCDownloadManager DownloadManager;
        public StoreItemIcon Icon;
        public LabelLocalization NameLabelLocalization;

        public Transform buttonsParent;
        public GameObject equipButton;

        StoreBuyButton _buyButton;
        bool _buttonsAvailable;

        public static BodySkinItemPlate Create()
        {
            return UIElement.Create<BodySkinItemPlate>("GUI/Menu/Prefabs/Store/BodySkinItemPlate");
        }

        public override void Init(StoreItemRef itemRef, int level)
        {
            // Buttons are reset before the base Init, because the base Init calls Refresh.
            // Otherwise the buttons would appear with availability left over from the previous
            // item.
            _buttonsAvailable = false;
            base.Init(itemRef, level);
            DownloadManager.gameObject.SetActive(false);
            UIUtil.InitItemIconWithStoreItem(Icon, itemRef, OnIconLoaded);
        }

        void OnIconLoaded(GameObject icon)
        {
            DownloadManager.gameObject.SetActive(true);
            // Only items that implement IPackRef pass their pack id to the manager. Other items
            // pass null.
            DownloadManager.Init(OnDLCStateChanged, Item.item is IPackRef ? new[] { (Item.item as IPackRef).pack_id } : null);
            // The status is checked straight away, so a pack that is already up to date enables
            // the buttons without waiting for a state change.
            OnDLCStateChanged();
        }

        void OnDLCStateChanged()
        {
            var packStatus = DLCDownloadManager.GetItemPackStatus(Item.item);
            // Any status other than up to date leaves the download manager visible and the buttons
            // unavailable.
            if(packStatus == DLC.AssetBundlePack.Status.UpToDate)
            {
                DownloadManager.gameObject.SetActive(false);
                _buttonsAvailable = true;
                Refresh();
            }
        }

        protected virtual void UpdateContent()
        {
            var inventory = Env.play.rules.gameState.Inventory;
            var itemId = (string)Item.item.id;
            var hasItem = inventory.HasBodySkin(itemId);
            var isEquipped = string.Equals(inventory.GetEquippedBodySkin(), itemId);
            Equipped.SetActive(isEquipped);
            Owned.SetActive(!isEquipped && hasItem);
            equipButton.SetActive(_buttonsAvailable && !isEquipped && hasItem);

            // The old buy button is destroyed on every refresh and recreated only when still
            // needed, so repeated refreshes do not stack buttons.
            if(_buyButton != null)
            {
                DestroyImmediate(_buyButton.gameObject);
            }
            if(_buttonsAvailable && !hasItem && Env.store.CanBeBought(Item, true))
            {
                var currency = Item.GetMainPriceCurrency();
                _buyButton = StoreBuyButton.CreateButton(
                    buttonsParent, currency, Item.GetMainPrice(),
                    Item.GetLevelLock(), Math.Max(Item.GetSecondaryPriceClanLevelLock(), Item.GetRequiredClanLevel()), OnBuy);
            }

            // The lock marker shows only for items the player does not own yet.
            var isLocked = !hasItem && Env.store.IsPurchaisingLocked(Item);
            Locked.SetActive(isLocked);

            NameLabelLocalization.nonLocalizedText = Strings.GetString(Item.lid);
        }

        protected void OnBuy(string currency, long price)
        {
            // TryToBuy is given Buy as the callback that carries out the purchase.
            Env.play.TryToBuy(Item, currency, price, true, Buy);
        }

        protected void Buy(StoreItemRef item, string currency, long price, bool withConversion)
        {
            Env.play.BuyBodySkin(item, currency, price, withConversion);
            EquipIfPossible();
            // The bought message is sent after the skin has been bought and possibly equipped.
            GameMessenger.Get<MessageItemBought>().Send((string)item.id, currency);
            Refresh();
        }

        public override void Refresh()
        {
            // Content is updated before the base sale refresh runs.
            UpdateContent();
            base.Refresh();
        }

        public void EquipIfPossible()
        {
            var canBeEquipped = Env.play.rules.gameState.Inventory.CanBodySkinBeEquipped((string)Item.item.id);
            if(canBeEquipped)
            {
                Env.play.EquipItem((string)Item.item.id);
            }
            Refresh();
        }
    }
}
