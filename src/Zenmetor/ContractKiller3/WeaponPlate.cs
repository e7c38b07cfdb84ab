using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// A weapon the player has, shown by its type icon, name and power. Its buttons open the
    /// weapon's upgrades, equip it, or lead to the store item recommended instead of it.
    /// </summary>
    public class WeaponPlate : BaseWeaponPlate
    {
        public LabelLocalization NameLabel;
        public LabelLocalization PowerLabel;
        public GameObject EvolvedIcon;
        public GameObject UpgradeButton;
        public GameObject EquipButton;
        public GameObject BlockMessage;
        public LabelLocalization BlockMessageLabel;

        private PlayerWeaponRef _weapon;
        private StoreItemRef _recommendedItem;
        private Action _onEquip;

        public PlayerWeaponRef Weapon
        {
            get { return _weapon; }
        }

        /// <summary>
        /// Shows the weapon with the power it has for the player; the buttons and the block
        /// message stay hidden until set up.
        /// </summary>
        public void Init(PlayerWeaponRef weapon)
        {
            _weapon = weapon;
            base.Init(weapon.Get_type());
            StoreItemRef storeItem = Env.play.GetStoreItemFor(weapon);
            if (NameLabel != null && storeItem != null)
                NameLabel.nonLocalizedText = Strings.GetString(storeItem.Get_lid());
            UpdatePower(Env.play.GetShownPower(weapon), Env.play.GetShownEvolvePower(weapon), false);
            SetActive(UpgradeButton, false);
            SetActive(EquipButton, false);
            SetActive(BlockMessage, false);
        }

        public void UpdatePower(long power, long evolvePower, bool evolved)
        {
            if (PowerLabel != null)
                PowerLabel.nonLocalizedText = UIUtil.ToShortString(evolved ? evolvePower : power);
            SetActive(EvolvedIcon, evolved);
        }

        public void SetupUpgradeButton()
        {
            SetActive(UpgradeButton, true);
        }

        /// <summary>
        /// The equip button shows only when the weapon is not equipped yet; onEquip runs after
        /// the weapon is equipped.
        /// </summary>
        public void InitEquip(bool needToEquip, Action onEquip)
        {
            _onEquip = onEquip;
            SetActive(EquipButton, needToEquip);
        }

        /// <summary>
        /// The weapon can't be used as it is: the message says why, and the plate leads to the
        /// recommended store item.
        /// </summary>
        public void InitBlockMessageEvolve(string message, StoreItemRef recommendedItem)
        {
            _recommendedItem = recommendedItem;
            SetActive(BlockMessage, true);
            if (BlockMessageLabel != null)
                BlockMessageLabel.nonLocalizedText = message;
        }

        public void OnUpgrade()
        {
            PlayerWeaponRef weapon = _weapon;
            ScreensManager.Instance.SwitchTo<UpgradesScreen>(s => s.Init(Env.player.GetWeapon(weapon.id)));
        }

        public void OnEquip()
        {
            Env.play.EquipItem((string)_weapon.id);
            SetActive(EquipButton, false);
            LangUtils.InvokeEvent(_onEquip);
        }

        public void OnRecommended()
        {
            ShowInStore(_recommendedItem);
        }

        private static void SetActive(GameObject go, bool active)
        {
            if (go != null)
                go.SetActive(active);
        }
    }
}
