/*
 * A large store plate for one item. It picks an armor or a countable controller from the item's
 * category and hands the per-kind display, ownership and buying to that controller.
 * Init(StoreItemRef) replaces the large icon, builds the controller, runs the base Init (which
 * calls Refresh), and only then places the icon under the controller's offset. Refresh updates the
 * controller and the equip controls before the base sale refresh. RefreshSale then moves the
 * layout according to the sale flag. Item-equipped messages also trigger Refresh.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.StringInterning;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BigItemPlate : PurchasableItemPlate,
        Message.ISubscriber, MessageItemEquipped.ISubscriber
    {
        public LabelLocalization Name;
        public Transform IconOffset;
        public Transform ArmorOffset;

        public LabelLocalization CountableAmounts;
        public GameObject ArmorGroup;
        public GameObject OwnedPlate;
        public LabelLocalization ArmorDamage;
        public LabelLocalization ArmorHits;

        public GameObject EquipButton;
        public GameObject EquippedPlate;

        public UIAnimationAutoPlay BuyAnimations;

        GameObject _icon;
        IController _controller;
        UIPositionsSwitcher _positionSwitcher;

        public static BigItemPlate Create()
        {
            return UIElement.Create<BigItemPlate>("GUI/Menu/Prefabs/Store/BigItemPlate");
        }

        public void Init(StoreItemRef item)
        {
            Name.nonLocalizedText = Strings.GetString(item.Get_lid());
            // The earlier icon is destroyed, so reusing the plate for another item leaves only one
            // large icon.
            if(_icon != null)
            {
                Destroy(_icon);
            }
            _icon = Utils.LoadAndInstantiate(item.Get_icon_large_path());
            // The controller has to exist before the base Init, because Init calls Refresh, which
            // calls into the controller.
            InitController(item);
            Init(item, -1);
            Utils.PlaceUnder(_icon, _controller.IconOffset);
        }

        public void OnItemEquipped(string itemId)
        {
            Refresh();
        }

        public override void Refresh()
        {
            _controller.Refresh();

            var itemId = (string)Item.item.id;
            var hasItem = Env.play.rules.gameState.Inventory.HasItem(itemId);
            var isEquipped = Env.play.rules.gameState.Inventory.IsItemEquipped(itemId);
            // The equip button shows only for owned items that are not equipped. The equipped
            // plate shows whenever the item is equipped.
            EquipButton.SetActive(!isEquipped && hasItem);
            EquippedPlate.SetActive(isEquipped);

            base.Refresh();
        }

        public override void RefreshSale()
        {
            base.RefreshSale();
            // The layout switches to position 1 when the item is on sale and to 0 otherwise.
            // _isOnSale is current because base RefreshSale has just recomputed it.
            _positionSwitcher.SetPositionNumber(_isOnSale ? 1 : 0);
        }

        void Awake()
        {
            _positionSwitcher = GetComponent<UIPositionsSwitcher>();
        }

        protected override void Start()
        {
            base.Start();
            GameMessenger.Get<MessageItemEquipped>().Subscribe(this);
        }

        protected override void Buy(StoreItemRef storeItem, string currency, long price, bool withConversion)
        {
            // The controller performs the actual purchase before the base Buy runs. The buy
            // animation is optional and plays only when it has been assigned.
            _controller.Buy(storeItem, currency, price, withConversion);
            base.Buy(storeItem, currency, price, withConversion);
            if(BuyAnimations != null)
            {
                BuyAnimations.Play();
            }
        }

        public void OnEquip()
        {
            // Equipping is attempted only when the store allows it for this item and inventory
            // index. Otherwise the tap does nothing.
            if(Env.store.CanItemBeEquipped((string)Item.item.id, Item.inventoryIndex))
            {
                Env.play.EquipItem((string)Item.item.id);
            }
        }

        void InitController(StoreItemRef item)
        {
            // Items whose category id equals the armor category get the armor controller. Every
            // other category gets the countable one.
            _controller = item.Get_category_id() == (InternedString)(Config.ARMOR_CATEGORY_ID) ?
                (IController) new BigItemPlateControllerArmor(this) : new BigItemPlateControllerCountable(this);
            _controller.Init(item);
        }

        /// <summary>
        /// The per-kind behaviour the plate delegates. Init fills the kind-specific labels, Refresh
        /// updates the ownership display, Buy performs the purchase, and IconOffset chooses where
        /// the large icon is placed.
        /// </summary>
        public interface IController
        {
            void Init(StoreItemRef item);
            void Refresh();
            void Buy(StoreItemRef storeItem, string currency, long price, bool withConversion);
            Transform IconOffset { get; }
        }
    }

    /// <summary>
    /// Armor behaviour: shows damage reduction and remaining hits, marks the plate as owned when
    /// the armor is in the inventory, and equips the armor straight after buying it.
    /// </summary>
    public class BigItemPlateControllerArmor : BigItemPlate.IController
    {
        BigItemPlate _plate;
        StoreItemRef _sItem;

        public BigItemPlateControllerArmor(BigItemPlate plate)
        {
            _plate = plate;
        }

        public Transform IconOffset
        {
            get
            {
                return _plate.ArmorOffset;
            }
        }

        public void Init(StoreItemRef item)
        {
            _sItem = item;

            var armor = Env.play.reference.Get<ArmorRef>(_sItem.item.id);
            // damage_reduction is multiplied by 100 for display, so 0.25 becomes 25.
            _plate.ArmorDamage.nonLocalizedText = Strings.GetParticularStringFormat("Blue", "LID_ARMOR_DAMAGE", armor.damage_reduction * 100);
            _plate.ArmorHits.nonLocalizedText = Strings.GetStringFormat("LID_ARMOR_HITS", Env.play.GetArmorRemainingHits(armor));

            _plate.ArmorGroup.SetActive(true);
            _plate.CountableAmounts.gameObject.SetActive(false);
        }

        public void Refresh()
        {
            _plate.OwnedPlate.SetActive(Env.play.rules.gameState.Inventory.HasArmor((string)_sItem.item.id));
        }

        public void Buy(StoreItemRef storeItem, string currency, long price, bool withConversion)
        {
            Env.play.BuyArmor(storeItem, currency, price, withConversion);
            Env.play.EquipItem((string)_sItem.item.id);
        }
    }

    /// <summary>
    /// Countable behaviour: shows the amounts label, never shows the owned plate, and buys without
    /// equipping.
    /// </summary>
    public class BigItemPlateControllerCountable : BigItemPlate.IController
    {
        BigItemPlate _plate;

        public BigItemPlateControllerCountable(BigItemPlate plate)
        {
            _plate = plate;
        }

        public Transform IconOffset
        {
            get
            {
                return _plate.IconOffset;
            }
        }

        public void Init(StoreItemRef item)
        {
            _plate.CountableAmounts.nonLocalizedText = Strings.GetString(item.Get_lid_amounts());

            _plate.CountableAmounts.gameObject.SetActive(true);
            _plate.ArmorGroup.SetActive(false);
        }

        public void Refresh()
        {
            _plate.OwnedPlate.SetActive(false);
        }

        public void Buy(StoreItemRef item, string currency, long price, bool withConversion)
        {
            Env.play.BuyCountable(item, currency, price, withConversion);
        }
    }
}
