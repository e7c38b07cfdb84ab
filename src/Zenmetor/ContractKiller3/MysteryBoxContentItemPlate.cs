/*
 * Fills one reward tile of a mystery box. Init picks the name texts by the kind of store item,
 * sets stars, power and an optional badge, and resets label alpha and auto-rotation. It looks up
 * the related weapon, body skin and clan war field through Env.play, so a part can be named after
 * what it belongs to. Awake exposes the widget and the name UILabel as properties. OnEnable plays
 * a click sound only while SetRotationState(true) is in effect, and each Init turns that off
 * again.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.SoundManager;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3 {
    public class MysteryBoxContentItemPlate : UIElement {
        public StoreItemIcon Icon;
        public LabelLocalization NameLabel;
        public LabelLocalization NameLabel2;
        public GameObject PowerGroup;
        public LabelLocalization PowerLabel;
        public ItemStarsPlate StarsPlate;
        public LabelLocalization BadgeLabel;
        public UIWidgetOverflow IconOverflow;

        /// <summary>
        /// Set by SetRotationState and cleared by each Init. OnEnable reads it to decide whether to
        /// play the click sound.
        /// </summary>
        private bool _autoRotation;

        public static MysteryBoxContentItemPlate Create() {
            return Create<MysteryBoxContentItemPlate>("GUI/Menu/Prefabs/Store/MysteryBoxContentItemPlate");
        }

        /// <summary>
        /// The store item passed to the latest Init.
        /// </summary>
        public StoreItemRef Item {
            get;
            private set;
        }
        /// <summary>
        /// Filled in Awake, which adds a UIWidget if the object has none.
        /// </summary>
        public UIWidget Widget {
            get;
            private set;
        }
        public UILabel Label {
            get;
            private set;
        }

        public void Init(StoreItemRef storeItem, bool desired) {
            Item = storeItem;

            UIUtil.InitItemIconWithStoreItem(Icon, storeItem);

            bool isPart = storeItem.item is CraftPartRef;
            PlayerWeaponRef playerWeaponRef = Env.play.GetRelatedWeapon(storeItem);
            PlayerBodySkinRef playerBodySkinRef = Env.play.GetRelatedBodySkin(storeItem);
            ClanWarFieldRef clanWarFieldRef = Env.play.GetRelatedClanWarField(storeItem);
            SupportDroneWeaponRef supportDroneWeapon = null;
            if (storeItem.item is SupportDroneWeaponRef) {
                supportDroneWeapon = storeItem.item as SupportDroneWeaponRef;
                // For drone weapons, the icon's first child is handed to IconOverflow. This is
                // skipped when no overflow component is assigned or the icon has no child.
                if (IconOverflow != null && Icon.transform.childCount > 0) {
                    IconOverflow.FindWidget(Icon.transform.GetChild(0).gameObject);
                    IconOverflow.Overflow();
                }
            }

            string lid = storeItem.Get_lid();
            // The branches are tried in order, so a part with a related weapon is named after the
            // weapon even if a skin or field is also found. Part counts use "n0", so 1500 shows
            // with a group separator, such as 1,500 in en-US.
            if (isPart && playerWeaponRef != null) {
                NameLabel.nonLocalizedText = Strings.GetString(playerWeaponRef.lid);
                NameLabel2.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_PARTS_COUNT", storeItem.Get_amount().ToString("n0"));
            } else if (isPart && playerBodySkinRef != null) {
                NameLabel.nonLocalizedText = Strings.GetStringFormat("LID_SKIN_PARTS_COUNT", storeItem.Get_amount().ToString("n0"));
                NameLabel2.nonLocalizedText = string.Empty;
            } else if (isPart && clanWarFieldRef != null) {
                NameLabel.nonLocalizedText = Strings.GetString(clanWarFieldRef.lid);
                NameLabel2.nonLocalizedText = Strings.GetStringFormat("LID_MAP_PARTS_COUNT", storeItem.Get_amount().ToString("n0"));
            } else if (storeItem.item is CurrencyRef) {
                NameLabel.nonLocalizedText = !string.IsNullOrEmpty(lid) ? Strings.GetStringFormat(lid, UIUtil.ToShortString(storeItem.Get_amount())) : string.Empty;
                NameLabel2.nonLocalizedText = string.Empty;
            } else if (storeItem.item is VaultCurrencyPercentRef) {
                var vaultPercentRef = storeItem.item as VaultCurrencyPercentRef;
                var amount = Env.play.rules.GetVaultCurrencyPercentAmount(vaultPercentRef);

                NameLabel.nonLocalizedText = UIUtil.ToShortString(amount);
                NameLabel2.nonLocalizedText = string.Empty;
            } else if (supportDroneWeapon != null) {
                // A drone weapon without its own lid takes the name of the slot whose weapon_type
                // matches.
                var instance = Env.play.reference.GetAll<SupportDroneWeaponSlotRef>().Find(s => s.weapon_type == supportDroneWeapon.weapon_type);
                NameLabel.nonLocalizedText = !string.IsNullOrEmpty(lid) ? Strings.GetString(lid) : Strings.GetString(instance.lid);
                NameLabel2.nonLocalizedText = string.Empty;
            } else if (storeItem.item is TrapRef) {
                // Traps read as the lid text, a colon and the raw amount. For example, amount 3
                // gives "<text>: 3", or ": 3" when the lid is empty.
                NameLabel.nonLocalizedText = (!string.IsNullOrEmpty(lid) ? Strings.GetString(lid) : string.Empty) + ": " + storeItem.Get_amount();
                NameLabel2.nonLocalizedText = string.Empty;
            } else {
                // Any other item uses its lid as a format string with the grouped amount.
                NameLabel.nonLocalizedText = !string.IsNullOrEmpty(lid) ? Strings.GetStringFormat(lid, storeItem.Get_amount().ToString("n0")) : string.Empty;
                NameLabel2.nonLocalizedText = string.Empty;
            }

            // Stars come from the related weapon when there is one, otherwise from the item
            // itself.
            StarsPlate.SetCount(playerWeaponRef == null ? storeItem.item : playerWeaponRef);
            // A related weapon's power shows only when the item is not a part. Drone weapons use
            // GetShownPower, and every other case hides the power group.
            if (playerWeaponRef != null && !isPart) {
                PowerGroup.SetActive(true);
                PowerLabel.nonLocalizedText = UIUtil.ToShortString(playerWeaponRef.power);
            } else if (supportDroneWeapon != null) {
                PowerGroup.SetActive(true);
                PowerLabel.nonLocalizedText = UIUtil.ToShortString(Env.play.GetShownPower(supportDroneWeapon));
            } else {
                PowerGroup.SetActive(false);
            }

            // The badge is shown only when the item has badge text. Otherwise it is hidden, so an
            // old badge never remains.
            string textSale = storeItem.Get_lid_box_badge_text();
            if (!string.IsNullOrEmpty(textSale)) {
                BadgeLabel.gameObject.SetActive(true);
                BadgeLabel.nonLocalizedText = Strings.GetString(textSale);
            } else {
                BadgeLabel.gameObject.SetActive(false);
            }

            // Both name labels get full alpha back on every Init, which undoes any fade left on
            // them.
            if (NameLabel != null) {
                var widget = NameLabel.GetComponent<UIWidget>();
                if (widget != null)
                    widget.alpha = 1f;
            }
            if (NameLabel2 != null) {
                var widget = NameLabel2.GetComponent<UIWidget>();
                if (widget != null)
                    widget.alpha = 1f;
            }
            _autoRotation = false;
        }

        public void SetRotationState(bool autoRotation) {
            _autoRotation = autoRotation;
        }

        private void Awake() {
            Widget = NGUITools.AddMissingComponent<UIWidget>(gameObject);
            // Awake reads NameLabel, so the prefab must have it assigned.
            Label = NameLabel.gameObject.GetComponent<UILabel>();
        }

        void OnEnable() {
            if (_autoRotation) {
                // The using block disposes the effect as soon as Play returns.
                using(ISoundEffect effect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect("mystery_box_click")) {
                    effect.Play();
                }
            }
        }
    }
}
