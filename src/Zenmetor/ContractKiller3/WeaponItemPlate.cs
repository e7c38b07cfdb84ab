/*
 * Adds inventory state to StoreItemPlate's content refresh. The plate marks its item, at its
 * inventory index, as equipped, owned or locked, and tints the glows and border by whether the
 * item has a craft recipe. For support drone weapons it also enlarges the icon, shows the matching
 * slot's name, and recolors the power label when an owned, unequipped weapon cannot be equipped.
 */
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Visual representation of weapon in the player's inventory
    /// </summary>
    public class WeaponItemPlate: StoreItemPlate
    {
        public GameObject Owned;
        public GameObject Equipped;
        public GameObject Locked;

        public UISprite Glow1;
        public UISprite Glow2;
        public UIButton BorderButton;

        public UnityEngine.Color UnequippablePowerColor;

        /// <summary>
        /// Regular and crafted glow and border colors. The readonly ones are fixed in code, while
        /// the public ones are serialized by Unity and can be changed in the inspector.
        /// </summary>
        readonly Color Glow1ColorRegular = UIUtil.ColorRGBA255(0, 255, 255, 84);
        public Color Glow2ColorRegular = UIUtil.ColorRGBA255(0, 200, 255, 140);
        public Color BorderButtonColorRegular = UIUtil.ColorRGBA255(60, 156, 198, 255);

        readonly Color Glow1ColorCrafted = UIUtil.ColorRGBA255(255, 174, 0, 58);
        readonly Color Glow2ColorCrafted = UIUtil.ColorRGBA255(255, 174, 0, 98);
        public Color BorderButtonColorCrafted = UIUtil.ColorRGBA255(255, 195, 0, 255);

        public LabelLocalization AdditionalInfo;

        public static WeaponItemPlate Create()
        {
            return UIElement.Create<WeaponItemPlate>("GUI/Menu/Prefabs/Store/WeaponItemPlate");
        }

        protected override void UpdateContent()
        {
            base.UpdateContent();

            var inventory = Env.play.rules.gameState.Inventory;
            var id = Item.item.id;
            var owned = inventory.HasItem(id, Item.inventoryIndex);
            var equipped = inventory.IsItemEquipped(id, Item.inventoryIndex);
            Equipped.SetActive(equipped);
            // An equipped item hides the Owned mark, so at most one of the two marks shows.
            Owned.SetActive(equipped ? false : owned);
            // Only unowned items that the store reports as locked get the lock mark.
            var locked = !owned && Env.store.IsPurchaisingLocked(Item);
            Locked.SetActive(locked);

            var isCrafted = (Item.craftRecipe != null);
            Glow1.color = isCrafted ? Glow1ColorCrafted : Glow1ColorRegular;
            Glow2.color = isCrafted ? Glow2ColorCrafted : Glow2ColorRegular;
            BorderButton.defaultColor = isCrafted ? BorderButtonColorCrafted : BorderButtonColorRegular;

            // The scale is set on every refresh, 1.8 for drone weapons and 1 otherwise.
            Icon.transform.SetLocalScale(Item.item is Model.SupportDroneWeaponRef ? 1.8f : 1f);

            if (Item.item is Model.SupportDroneWeaponRef)
            {
                var weapon = Item.item as Model.SupportDroneWeaponRef;
                // The slot is found by matching weapon_type, and its lid is used without a check,
                // so each drone weapon type needs a slot ref.
                Model.SupportDroneWeaponSlotRef slot = Env.play.reference.GetAll<Model.SupportDroneWeaponSlotRef>().Find(s => s.weapon_type == weapon.weapon_type);

                AdditionalInfo.nonLocalizedText = Strings.GetString(slot.lid);

                // The power label is recolored only for a drone weapon that is owned, not
                // equipped, and fails the equip check.
                if (!Env.play.rules.CanSupportDroneWeaponBeEquipped(Item.inventoryIndex) && !equipped)
                {
                    if (owned)
                    {
                        PowerLabel.color = UnequippablePowerColor;
                    }
                }
            }
            else
            {
                // Non-drone items get no extra info text.
                AdditionalInfo.nonLocalizedText = string.Empty;
            }
        }
    }
}
