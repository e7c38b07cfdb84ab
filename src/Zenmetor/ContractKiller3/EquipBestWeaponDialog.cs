/*
 * Checks, before an attack, whether a stronger weapon than the equipped one is owned for the
 * Assault, Sniper, Energy and Heavy types. If so, it opens a modal dialog offering them; if not,
 * it runs the action at once. GetWeaponList builds a fresh per-type list from the game rules and
 * inventory power, and NeedToShowDialog scans it. Inside the dialog, each equip press rebuilds
 * that list and redraws the plates and the attack label. The dialog then closes through
 * attack-anyway or cancel.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class EquipBestWeaponDialog : ModalDialogContent 
    {
        const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPEquipBestWeaponDialog";
        
        /// <summary>
        /// One entry per weapon type. The type is fixed at construction, and GetWeaponList fills
        /// the best weapon and whether it beats the equipped one.
        /// </summary>
        public class WeaponTypeItem 
        {
            public PlayerWeaponRef weaponToEquip;
            public bool needToEquip;
            public readonly WeaponType type;
            
            public WeaponTypeItem(WeaponType tp) 
            {
                this.type = tp;
            }
        }
        
        public LabelLocalization attackLabel;
        public WeaponPlate[] weaponPlates;
        public WeaponPlateEmpty[] weaponEmptyPlates;
        
        List<WeaponTypeItem> _weapons;
        
        Action _attackAnywayAction;
        
        Action _cancelAction;
        
        /// <summary>
        /// Loads the dialog prefab from RESOURCE_PATH, runs the base Init, then stores the list and
        /// callbacks and draws the plates.
        /// </summary>
        public static EquipBestWeaponDialog Create(List<WeaponTypeItem> weapons, Action attackAnyway, Action cancelAction) 
        {
            EquipBestWeaponDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as EquipBestWeaponDialog;
            dialog.Init();
            dialog.InitEquipBestWeaponDialog(weapons, attackAnyway, cancelAction);
            return dialog;
        }
        
        /// <summary>
        /// Runs doSomething straight away when no weapon type has a stronger owned weapon;
        /// otherwise the dialog decides when it runs.
        /// </summary>
        public static void CheckAndShow(Action doSomething, Action onCancel)
        {
            List<WeaponTypeItem> weapons = GetWeaponList();
            
            if (NeedToShowDialog(weapons))
            {
                Create(weapons, doSomething, onCancel);
            }
            else
            {
                doSomething();
            }
        }
        
        public void OnAttackAnyway() 
        {
            _attackAnywayAction();
            Destroy();
        }
        
        /// <summary>
        /// Passed to every weapon plate; after an equip, the list is rebuilt from the new game
        /// state.
        /// </summary>
        public void OnEquip()
        {
            UpdateWeaponList();
        }
        
        public void OnCancel()
        {
            LangUtils.InvokeEvent(_cancelAction);
            Destroy();
        }
        
        private void InitEquipBestWeaponDialog(List<WeaponTypeItem> weapons, Action attackAnyway, Action cancelAction) 
        {
            _weapons = weapons;
            _attackAnywayAction = attackAnyway;
            _cancelAction = cancelAction;
            UpdateWeaponList();
        }
        
        /// <summary>
        /// Power counts as 0 when no weapon exists. For example, equipped 120 against best 150 sets
        /// needToEquip; nothing equipped against a best of 80 gives 0 &lt; 80 and sets it; no
        /// weapon at all gives 0 &lt; 0 and does not. Equal power never sets it.
        /// </summary>
        private static List<WeaponTypeItem> GetWeaponList()
        {
            List<WeaponTypeItem> weapons = new List<WeaponTypeItem>(4);
            // The order fixes which index of weaponPlates and weaponEmptyPlates shows each type,
            // so both arrays need at least four entries.
            weapons.Add(new WeaponTypeItem(WeaponType.Assault));
            weapons.Add(new WeaponTypeItem(WeaponType.Sniper));
            weapons.Add(new WeaponTypeItem(WeaponType.Energy));
            weapons.Add(new WeaponTypeItem(WeaponType.Heavy));
            
            IReference reference = Env.play.reference;
            for (int i = 0; i < weapons.Count; i++) 
            {
                PlayerWeaponRef currentWeapon = Env.play.rules.GetEquippedWeaponByType(weapons[i].type);
                PlayerWeaponRef maxPowerWeapon = Env.play.rules.GetWeaponWithMaxPowerByType(weapons[i].type);                
                
                long powerCurrentWeapon = currentWeapon != null ? 
                    InventoryUtils.GetPower(reference, currentWeapon, Env.play.rules.gameState.Inventory) : 0;
                    
                long powerMaxPowerWeapon = maxPowerWeapon != null ? 
                    InventoryUtils.GetPower(reference, maxPowerWeapon, Env.play.rules.gameState.Inventory) : 0;
                
                weapons[i].weaponToEquip = maxPowerWeapon;
                weapons[i].needToEquip = powerCurrentWeapon < powerMaxPowerWeapon;
            }
            return weapons;
        }
        
        private static bool NeedToShowDialog(List<WeaponTypeItem> weapons) 
        {
            bool needToShowDialog = false;
            for (int i = 0; i < weapons.Count; i++) 
            {
                if (weapons[i].needToEquip) 
                {
                    needToShowDialog = true;
                    break;
                }
            }
            
            return needToShowDialog;
        }
        
        /// <summary>
        /// The list given to Create is emptied here and replaced by a fresh one. A type with a best
        /// weapon shows a full plate with an equip option; a type without one shows the empty plate
        /// for that type.
        /// </summary>
        private void UpdateWeaponList() 
        {
            _weapons.Clear();
            _weapons = null;
            _weapons = GetWeaponList();
            
            for (int i = 0; i < _weapons.Count; i++) 
            {
                if (_weapons[i].weaponToEquip != null) 
                {
                    weaponPlates[i].gameObject.SetActive(true);
                    weaponEmptyPlates[i].gameObject.SetActive(false);
                    weaponPlates[i].Init(_weapons[i].weaponToEquip);
                    weaponPlates[i].InitEquip(_weapons[i].needToEquip,OnEquip);
                }
                else
                {
                    weaponPlates[i].gameObject.SetActive(false);
                    weaponEmptyPlates[i].gameObject.SetActive(true);
                    weaponEmptyPlates[i].Init(_weapons[i].type);
                }
            }
            
            // The label says attack anyway while any type still has a stronger weapon, and plain
            // attack once none does.
            if (NeedToShowDialog(_weapons)) 
            {
                attackLabel.nonLocalizedText = Strings.GetString("LID_ATACK_ANYWAY");
            }
            else
            {
                attackLabel.nonLocalizedText = Strings.GetString("LID_ATTACK");
            }
        }
    }
}
