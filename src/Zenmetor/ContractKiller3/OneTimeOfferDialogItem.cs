/*
 * Popup for a one-time offer of a single store item, either a weapon or a countable item. Create
 * chooses the layout variant and trial marker, then calls SetOffer before Init. SetOffer loads the
 * store item, fills the icon and message, and wires the purchase plate to BuyWeapon or
 * BuyCountable by item type. If the item is neither, the plate is left uninitialised. BuyWeapon
 * buys the item, then either equips it at once or opens the store on its category. Both buy paths
 * log analytics first and destroy the dialog last.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class OneTimeOfferDialogItem : OneTimeOfferDialogBase
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/OneTimeOfferDialogItem";

        public PurchasableItemPlate Plate;
        public StoreItemIcon Icon;
        public LabelLocalization Name;
        public GameObject Weapon;
        public LabelLocalization Power;
        public GameObject Consumable;
        public LabelLocalization Amount;
        public LabelLocalization Message;
        public GameObject Trial;
        public ItemStarsPlate StarsPlate;
        public UIPositionsSwitcher PositionsSwitcher;

        public static OneTimeOfferDialogItem Create(OneTimeOfferRef offer, bool trial)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as OneTimeOfferDialogItem;
            // The trial layout uses position 1 and the normal layout uses position 0.
            dialog.PositionsSwitcher.SetPositionNumber(trial ? 1 : 0);
            dialog.Trial.SetActive(trial);
            dialog.SetOffer(offer);
            dialog.Init();
            return dialog;
        }

        private void BuyWeapon(bool withConversion)
        {
            // Analytics uses the offer id, or a fixed label when no offer is set.
            Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(_offer == null ? "ITEM_RECOMMENDED_CLICKED" : _offer.id, Plate.Item);
            Env.play.BuyWeapon(Plate.Item, Plate.Currency, Plate.Price, withConversion);

            var weapon = Plate.Item.item as PlayerWeaponRef;
            // The category is resolved up front because only the store branch uses it, inside the
            // SwitchTo callbacks.
            CategoryRef category = Env.play.GetStoreCategoryForWeaponType(weapon.Get_type());

            // The weapon is equipped immediately only when its asset pack is up to date and the
            // store allows equipping. Otherwise the store opens on the weapon's category with the
            // weapon selected.
            if (DLCDownloadManager.GetItemPackStatus(weapon) == DLC.AssetBundlePack.Status.UpToDate && Env.store.CanItemBeEquipped(Plate.Item.item.id, Plate.Item.inventoryIndex))
            {
                Env.play.EquipItem((string)weapon.id);
            }
            else
            {
                ScreensManager.Instance.SwitchTo<StoreScreen>(
                    (s) => StoreScreen.SetupAsDefault(category.id),
                    (s) => s.Select(weapon.id)
                );
            }
            Destroy();
        }

        private void BuyCountable(bool withConversion)
        {
            Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(_offer == null ? "ITEM_RECOMMENDED_CLICKED" : _offer.id, Plate.Item);
            Env.play.BuyCountable(Plate.Item, Plate.Currency, Plate.Price, withConversion);
            Destroy();
        }

        protected override void SetOffer(OneTimeOfferRef offer)
        {
            base.SetOffer(offer);
            var itemRef = Env.play.reference.Get<StoreItemRef>(offer.Get_store_item_id());
            var item = itemRef.item;
            UIUtil.InitItemIconWithStoreItem(Icon, itemRef, null);
            Message.nonLocalizedText = Strings.GetString(offer.Get_lid());

            PlayerWeaponRef weapon = item as PlayerWeaponRef;
            // The weapon check comes first, so an item that is both a weapon and countable is
            // treated as a weapon.
            if (weapon != null)
            {
                Plate.Init(itemRef, -1, BuyWeapon);
                InitWeapon(weapon);
            }
            else if (item is ICountableRef)
            {
                Plate.Init(itemRef, -1, BuyCountable);
                InitCountable(item.id, itemRef.Get_lid());
            }
        }

        private void InitWeapon(PlayerWeaponRef weapon)
        {
            Name.nonLocalizedText = Strings.GetString(weapon.lid);
            Power.nonLocalizedText = UIUtil.ToShortString(weapon.power);
            // The weapon and consumable blocks are toggled in opposite directions, so only one of
            // them is ever visible.
            Weapon.SetActive(true);
            Consumable.SetActive(false);

            StarsPlate.SetCount(weapon);
        }

        private void InitCountable(string id, string lid)
        {
            Name.nonLocalizedText = Strings.GetString(lid);
            // Shows how many of the item the inventory already holds.
            Amount.nonLocalizedText = Env.play.rules.gameState.Inventory.GetCountableItemCount(id).ToString();
            Consumable.SetActive(true);
            Weapon.SetActive(false);
        }
    }
}
