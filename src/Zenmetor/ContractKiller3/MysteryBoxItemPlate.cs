/*
 * Shows a mystery box in the store. Init runs the base plate setup with the item and level, fills
 * the name and info labels from the item's localization ids and sets the icon. Refresh only defers
 * to the base class.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class MysteryBoxItemPlate : BaseItemPlate {
        public LabelLocalization NameLabel;
        public LabelLocalization InfoLabel;
        public StoreItemIcon Icon;

        public static MysteryBoxItemPlate Create() {
            return Create<MysteryBoxItemPlate>("GUI/Menu/Prefabs/Store/MysteryBoxItemPlate");
        }

        public override bool IsCached() {
            return false;
        }

        public override void Init(StoreItemRef itemRef, int level) {
            base.Init(itemRef, level);
            NameLabel.nonLocalizedText = Strings.GetString(itemRef.Get_lid());
            InfoLabel.nonLocalizedText = Strings.GetString(itemRef.Get_lid_info());
            UIUtil.InitItemIconWithStoreItem(Icon, itemRef);
        }

        public override void Refresh() {
            base.Refresh();
        }
    }
}
