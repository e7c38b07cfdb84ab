/*
 * Shows one plate for each of four weapon types. A plate is filled from the player's weapons, or
 * empty when none of that type is owned, and tab buttons choose which pair is visible. Init stores
 * the callbacks that supply the weapon keys and power values. Refresh then destroys and rebuilds
 * every plate and reselects a tab, and Select activates only the plates for that tab's types.
 * Awake must run before Refresh, since the tab control is taken there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using NGUIControlsLibrary;

namespace Zenmetor.ContractKiller3
{
    public class WeaponsPanel : MonoBehaviour
    {
        public GameObject WeaponPlatePrefab;
        public GameObject WeaponPlateEmptyPrefab;
        public Transform WeaponPositionLeft;
        public Transform WeaponPositionRight;

        public bool showOnlyInfo;

        private List<BaseWeaponPlate> _weaponPlates = new List<BaseWeaponPlate>();

        private Func<List<string>> _getWeaponsListFunc;
        /// <summary>
        /// The three power callbacks are used together: when the first is set, the other two are
        /// called as well.
        /// </summary>
        private Func<PlayerWeaponRef, long> _getWeaponPowerFunc;
        private Func<PlayerWeaponRef, long> _getWeaponEvolvePowerFunc;
        private Func<PlayerWeaponRef, bool> _getIsWeaponEvolved;

        private TabControl _tabControl;
        private TabButton _lastSelectedTabButton;

        /// <summary>
        /// This order sets the order in which plates are built. GetPositionForWeaponType puts
        /// Sniper and Energy on the left and the other two on the right.
        /// </summary>
        private static readonly List<WeaponType> DisplayedTypes = new List<WeaponType> { WeaponType.Assault, WeaponType.Sniper, WeaponType.Energy, WeaponType.Heavy };

        public void Init(Func<List<string>> getWeaponsList, Func<PlayerWeaponRef, long> getWeaponPower, Func<PlayerWeaponRef, long> getWeaponEvolvePower, Func<PlayerWeaponRef, bool> getIsWeaponEvolved)
        {
            _getWeaponsListFunc = getWeaponsList;
            _getWeaponPowerFunc = getWeaponPower;
            _getWeaponEvolvePowerFunc = getWeaponEvolvePower;
            _getIsWeaponEvolved = getIsWeaponEvolved;
            Refresh();
        }

        public void Refresh()
        {
            // Without a list callback, every type gets an empty plate.
            List<string> allWeapons = _getWeaponsListFunc == null ? new List<string>() : _getWeaponsListFunc();

            foreach (WeaponType weaponType in DisplayedTypes)
            {
                BaseWeaponPlate oldPlate = GetPlateForType(weaponType);
                if (oldPlate != null)
                {
                    // The old plate leaves the list before the new one is added, so
                    // GetPlateForType finds only the current plate. The old plate is detached and
                    // destroyed immediately rather than at the end of the frame.
                    _weaponPlates.Remove(oldPlate);
                    oldPlate.gameObject.transform.parent = null;
                    DestroyImmediate(oldPlate.gameObject);
                }

                // find owned weapons
                PlayerWeaponRef playerWeaponRef = null;

                // The first key in list order whose weapon has this type wins; later weapons of
                // the same type are not shown.
                foreach (string realWeaponKey in allWeapons)
                {
                    PlayerWeaponRef weaponRef = Env.play.reference.Get<PlayerWeaponRef>(realWeaponKey);
                    if (weaponRef.Get_type() == weaponType)
                    {
                        playerWeaponRef = weaponRef;
                        break;
                    }
                }

                GameObject pushingObject = null;
                if (playerWeaponRef != null)
                {
                    pushingObject = Utils.Instantiate(WeaponPlatePrefab);
                    WeaponPlate plate = pushingObject.GetComponent<WeaponPlate>();
                    plate.Init(playerWeaponRef);
                    // The upgrade button is set up only when the panel is not in info-only mode.
                    if (!showOnlyInfo)
                    {
                        plate.SetupUpgradeButton();
                    }

                    if (_getWeaponPowerFunc != null)
                        plate.UpdatePower(_getWeaponPowerFunc(playerWeaponRef), _getWeaponEvolvePowerFunc(playerWeaponRef), _getIsWeaponEvolved(playerWeaponRef));

                    _weaponPlates.Add(plate);
                }
                else
                {
                    pushingObject = Utils.Instantiate(WeaponPlateEmptyPrefab);
                    WeaponPlateEmpty plate = pushingObject.GetComponent<WeaponPlateEmpty>();
                    plate.Init(weaponType);
                    _weaponPlates.Add(plate);
                }

                // Hands the new plate and its left or right slot to the placement helper.
                Utils.PlaceUnderAndApplyLayer(pushingObject, GetPositionForWeaponType(weaponType));
            }

            // Reselects the last chosen button, or the first item when none has been chosen yet.
            _tabControl.SelectItem(_lastSelectedTabButton ?? _tabControl.Items.FirstOrDefault(), true, true);
        }

        public void Select(TabButton button)
        {
            _lastSelectedTabButton = button;
            // Only the name "ButtonPrimary" maps to Sniper and Assault; any other button shows
            // Energy and Heavy. Each tab therefore shows one left plate and one right plate.
            List<WeaponType> weaponTypesForButton = GetWeaponTypesForButton(button.gameObject.name);
            foreach (WeaponType type in DisplayedTypes)
            {
                BaseWeaponPlate plate = GetPlateForType(type);
                plate.gameObject.SetActive(weaponTypesForButton.Contains(type));
            }
        }

        public BaseWeaponPlate GetPlateForType(WeaponType type)
        {
            // Linear search that returns the first plate of the type, or null before the first
            // Refresh.
            foreach (BaseWeaponPlate plate in _weaponPlates)
            {
                if (plate.WeaponType == type)
                {
                    return plate;
                }
            }

            return null;
        }

        private Transform GetPositionForWeaponType(WeaponType type)
        {
            switch (type)
            {
                case WeaponType.Sniper:
                case WeaponType.Energy:
                    return WeaponPositionLeft;
                default:
                    return WeaponPositionRight;
            }
        }

        private List<WeaponType> GetWeaponTypesForButton(string buttonName)
        {
            switch (buttonName)
            {
                case "ButtonPrimary":
                    return new List<WeaponType> { WeaponType.Sniper, WeaponType.Assault };
                default:
                    return new List<WeaponType> { WeaponType.Energy, WeaponType.Heavy };
            }
        }

        void Awake()
        {
            _tabControl = GetComponent<TabControl>();
            // Tab selections from the control are routed to Select.
            _tabControl.OnSelected += Select;
        }
    }
}
