/*
 * Fills one weapon tile inside an item pack plate. Init casts the store item's item to WeaponRef
 * and shows its icon, stars, localized name and power in short form. SetWidth lets the parent
 * plate set the width of the widget cached in Awake.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ItemPackContentWeaponPlate : UIElement {
        public LabelLocalization NameLabel;
        public LabelLocalization PowerLabel;
        public StoreItemIcon Icon;
        public ItemStarsPlate StarsPlate;

        private UIWidget _widget;

        public static ItemPackContentWeaponPlate Create() {
            return Create<ItemPackContentWeaponPlate>("GUI/Menu/Prefabs/Store/ItemPackContentWeaponPlate");
        }

        public override bool IsCached() {
            return false;
        }

        public void Init(StoreItemRef storeItem) {
            // Init relies on the item being a WeaponRef, because weaponRef is dereferenced for its
            // power.
            WeaponRef weaponRef = storeItem.item as WeaponRef;
            UIUtil.InitItemIconWithStoreItem(Icon, storeItem);
            StarsPlate.SetCount(weaponRef);
            NameLabel.nonLocalizedText = Strings.GetString(storeItem.Get_lid());
            PowerLabel.nonLocalizedText = UIUtil.ToShortString(weaponRef.power);
        }

        /// <summary>
        /// ItemPackContentPlate.Resize calls this with the width it computed.
        /// </summary>
        public void SetWidth(int width) {
            _widget.width = width;
        }

        void Awake() {
            _widget = GetComponent<UIWidget>();
        }
    }
}
