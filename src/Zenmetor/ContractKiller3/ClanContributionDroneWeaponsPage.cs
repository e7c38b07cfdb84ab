/*
 * Builds the drone-weapon contribution page from a type filter and a grid of
 * ClanContributionDroneWeaponItem plates. Init turns the inspector's weaponTypesMap into lookup
 * dictionaries, fills the popup filter and applies the first selection. That selection rebuilds
 * the plates for the chosen type through PopulateDroneWeaponsList. Every plate count change calls
 * back into RefreshPlates. RefreshPlates asks the clan rules whether the current selection, and
 * each one-step extension of it, can be contributed; it then enables or disables each plate's
 * adding and reports the uncapped clan XP through the base page callback. Contribute sends the
 * plates whose count is positive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	using Object = UnityEngine.Object;

	public class ClanContributionDroneWeaponsPage : ClanContributionPage
	{
		/// <summary>
		/// Inspector entry pairing a weapon type with the localization id of its filter label.
		/// </summary>
		[Serializable]
		public struct DroneWeaponTypeData
		{
			public DroneWeaponType weaponType;
			public string localizedName;
		}

		public UIPopupList droneWeaponTypeFilter;
		public UIScrollView ScrollView;
		public UIGrid Grid;

		public GameObject noWeaponsBlock;
		/// <summary>
		/// Consumed and set to null by the first Init, so later Init calls keep the dictionaries
		/// already built from it.
		/// </summary>
		public DroneWeaponTypeData[] weaponTypesMap = new DroneWeaponTypeData[0];

		private Dictionary<DroneWeaponType, string> _weaponTypesNames = new Dictionary<DroneWeaponType, string>();
		/// <summary>
		/// Maps each localized filter label back to its type; weapon types and localized labels
		/// must each be unique, because Dictionary.Add throws on a repeat.
		/// </summary>
		private Dictionary<string, DroneWeaponType> _weaponTypesMap = new Dictionary<string, DroneWeaponType>();
		private Dictionary<DroneWeaponType, DroneWeaponTypeData> _weaponTypesMapItemsDict = new Dictionary<DroneWeaponType, DroneWeaponTypeData>();
		private List<ClanContributionDroneWeaponItem> _plates = new List<ClanContributionDroneWeaponItem>();
		/// <summary>
		/// Holds the enum's zero value until a filter entry is chosen, and is kept while the all
		/// entry is selected.
		/// </summary>
		private DroneWeaponType _selectedWeaponType;
		private bool _showAll;

		/// <summary>
		/// Label of the first filter entry; HandleFilterChanged detects the all choice by comparing
		/// the popup value to this string.
		/// </summary>
		private string _allDroneWeaponsTypes = Strings.GetString("LID_CONTRIBUTION_ALL_DRONE_WEAPONS_FILTER_ITEM");

		public override string GetPageName()
		{
			return "ClanContributionDroneWeaponsPage";
		}

		public override void Init(Action<long, bool> cxpChangedCallback)
		{
			base.Init(cxpChangedCallback);
			if (weaponTypesMap != null)
			{
				_weaponTypesMapItemsDict.Clear();
				_weaponTypesNames.Clear();
				_weaponTypesMap.Clear();
				for (int i = 0; i < weaponTypesMap.Length; i++)
				{
					var item = weaponTypesMap[i];
					string localizedString = Strings.GetString(item.localizedName);

					_weaponTypesMapItemsDict.Add(item.weaponType, item);
					_weaponTypesNames.Add(item.weaponType, localizedString);
					_weaponTypesMap.Add(localizedString, item.weaponType);
				}
				weaponTypesMap = null;
			}
			// InitFilter must run before HandleFilterChanged, which reads the popup value that
			// InitFilter sets.
			InitFilter();
			HandleFilterChanged();
		}



		public override void Deactivate()
		{
			// Closes the filter popup before the base deactivation.
			droneWeaponTypeFilter.Close();
			base.Deactivate();
		}

		public void HandleFilterChanged()
		{
			// In all mode the previous _selectedWeaponType stays, and the list is rebuilt with
			// _showAll bypassing the type test.
			_showAll = droneWeaponTypeFilter.value == _allDroneWeaponsTypes;
			if (_showAll)
			{
				SetWeaponType(_selectedWeaponType);
				return;
			}

			DroneWeaponType newType = DroneWeaponType.minigun;
			// A label missing from the map leaves the current list unchanged.
			if (_weaponTypesMap.Count > 0 && _weaponTypesMap.TryGetValue(droneWeaponTypeFilter.value, out newType))
			{
				SetWeaponType(newType);
			}
		}

		/// <summary>
		/// Plate onChange callback for both increments and decrements; the plate argument is unused
		/// because every plate is re-evaluated.
		/// </summary>
		public void HandleItemAdded(ClanContributionDroneWeaponItem droneWeaponItemPlate)
		{
            RefreshPlates();
		}

		public override void Contribute()
		{
			// Only plates with a positive count are sent; availability is checked again before the
			// clan call, and any other result goes to the screen's error handler.
			var weaponsToContribute = _plates.Select(p => p.DroneWeaponItem).Where(dwi => dwi.count > 0).ToList();
			var res = Env.clan.rules.GetDroneWeaponsContributionAvailability(weaponsToContribute);
			if (res == ContributionResult.ResultType.Ok)
			{
                // Creation of the level-up dialog is passed as the callback of the contribution
                // call.
                Env.clan.ContributeDroneWeapons(weaponsToContribute, () => ClanContributionLevelUp.Create());
			}
			else
			{
				ClanContributionScreen.HandleContributionError(res);
			}
		}
			
		public override void ClearSelection()
		{
			// SetCount does not call onChange, so a single RefreshPlates afterwards updates every
			// plate.
			for (int i = 0; i < _plates.Count; i++)
			{
				_plates[i].SetCount(0);
			}
            RefreshPlates();
		}
        
        public override void Refresh()
        {
            PopulateDroneWeaponsList();
        }

		private void InitFilter()
		{
            droneWeaponTypeFilter.items.Clear();
            droneWeaponTypeFilter.items.Add(_allDroneWeaponsTypes);
            droneWeaponTypeFilter.items.AddRange(_weaponTypesNames.Values);
            // Selects the first concrete type when there is one, else the all entry; for example,
            // items [all, A, B] select A.
            droneWeaponTypeFilter.value = droneWeaponTypeFilter.items.Count <= 1 ? droneWeaponTypeFilter.items[0] : droneWeaponTypeFilter.items[1];
		}

		private void SetWeaponType(DroneWeaponType newType)
		{
			_selectedWeaponType = newType;
			PopulateDroneWeaponsList();
		}
        
        private IEnumerator DelayedScrollFix()
		{
			// Resets the scroll view a second time after the end of the current frame.
			yield return YieldWaiters.WaitForEndOfFrame;
	
	        ScrollView.ResetPosition();
	 
	        ScrollView.UpdateScrollbars();
        }

        private void PopulateDroneWeaponsList()
        {
            var items = Env.play.rules.gameState.Inventory.GetSupportDroneWeapons();
            var supportDroneWeaponRefDict = Env.play.reference.GetRefDict<SupportDroneWeaponRef>();
            List<SupportDroneWeaponData64> filteredItems = new List<SupportDroneWeaponData64>();

            for (int i = 0; i < items.Count; i++)
            {
                SupportDroneWeaponData64 item = items[i];
                EntityRef refItem = null;
                // Inventory entries with no weapon reference are skipped.
                if (supportDroneWeaponRefDict.TryGetValue(item.Id, out refItem))
                {
                    // A weapon whose only copy is equipped has nothing to offer, which matches the
                    // plate's cap of count minus one.
                    if (Env.play.rules.gameState.Inventory.IsSupportDroneWeaponEquipped(item.Inventory_index) && item.Count == 1)
                        continue;

                    if ((refItem as SupportDroneWeaponRef).weapon_type == _selectedWeaponType || _showAll)
                    {
                        filteredItems.Add(item);
                    }
                }
            }

            // Old plates are destroyed even when the filtered list is empty.
            RemoveAllPlates();
            if (filteredItems.Count > 0)
            {
                noWeaponsBlock.SetActive(false);
                ScrollView.gameObject.SetActive(true);

                // Aims for two lines with at least three per line: 7 items give ceil(3.5) = 4 per
                // line, and 2 items give 3.
                int maxPerLine = (int)Math.Ceiling(filteredItems.Count / 2f);
                maxPerLine = Math.Max(maxPerLine, 3);
                Grid.maxPerLine = maxPerLine;
                for (int i = 0; i < filteredItems.Count; i++)
                {
                    AddPlate(filteredItems[i]);
                }

                RefreshPlates();
                Grid.Reposition();
                ScrollView.ResetPosition();
                ScrollView.UpdateScrollbars();
                StartCoroutine(DelayedScrollFix());
            }
            else
            {
                noWeaponsBlock.SetActive(true);
                ScrollView.gameObject.SetActive(false);
            }
        }

		private void RemoveAllPlates()
		{
			// Clears the grid children and the list together so _plates matches the plates on
			// screen.
			Grid.transform.DestroyChildren();
			_plates.Clear();
		}
			
		private void AddPlate(SupportDroneWeaponData64 weaponData)
		{
            GameObject obj = Utils.LoadAndInstantiate("GUI/Common/Prefabs/ClanContributionDroneWeaponItem");
            Utils.PlaceUnderAndApplyLayer(obj, Grid.transform);

            ClanContributionDroneWeaponItem plate = obj.GetComponent<ClanContributionDroneWeaponItem>();
            // Passing HandleItemAdded makes every plate count change run RefreshPlates.
            plate.Init(weaponData.Inventory_index, HandleItemAdded);
			_plates.Add(plate);
		}

        private void RefreshPlates()
		{
            // The list holds the same data objects the plates own, so the temporary count changes
            // below are seen by the rules check.
            var selectedWeapons = _plates.Select(p => p.DroneWeaponItem).Where(dwi => dwi.count > 0).ToList();
            long cxpContributionUncapped = Env.clan.rules.CalculateClanXPFromDroneWeapons(selectedWeapons);
            var lastResult = Env.clan.rules.GetDroneWeaponsContributionAvailability(selectedWeapons);

			// bail out if the selected stuff cannot be contributed
            if ((lastResult != ContributionResult.ResultType.Ok) &&
                (lastResult != ContributionResult.ResultType.ZeroCXP))
            {
                // Disables adding on every plate; minus buttons still show on plates with a count.
                for (int j = 0; j < _plates.Count; j++)
                {
                    _plates[j].Refresh(false);
                }
                if (_cxpChangedCallback != null)
                {
                    _cxpChangedCallback(cxpContributionUncapped, true);
                }
                return;
            }

            // simulate contribution with each plate selected so we can see which one should be disabled due to surpassing CXP cap
            for (int i = 0; i < _plates.Count; i++)
            {
                // For a chosen plate, tests one more copy of it on top of the current selection.
                if (selectedWeapons.IndexOf(_plates[i].DroneWeaponItem) != -1)
                {
                    _plates[i].DroneWeaponItem.count++;
                    lastResult = Env.clan.rules.GetDroneWeaponsContributionAvailability(selectedWeapons);
                    bool isSelectedWeaponPlateContributionAvailable =
                        lastResult == ContributionResult.ResultType.Ok ||
                        lastResult == ContributionResult.ResultType.ZeroCXP;
                    // The count is restored before Refresh so the plate keeps its real value.
                    _plates[i].DroneWeaponItem.count--;
                    _plates[i].Refresh(isSelectedWeaponPlateContributionAvailable);
                }
                else
                {
                    // For an unchosen plate, appends it with count raised from 0 to 1 to test
                    // adding it, then removes it so selectedWeapons matches the real selection
                    // again.
                    selectedWeapons.Add(_plates[i].DroneWeaponItem);

                    _plates[i].DroneWeaponItem.count++;
                    lastResult = Env.clan.rules.GetDroneWeaponsContributionAvailability(selectedWeapons);
                    bool isEquipmentPlateContributionAvailable =
                        lastResult == ContributionResult.ResultType.Ok ||
                        lastResult == ContributionResult.ResultType.ZeroCXP;
                    _plates[i].DroneWeaponItem.count--;

                    selectedWeapons.RemoveAt(selectedWeapons.Count - 1);
                    _plates[i].Refresh(isEquipmentPlateContributionAvailable);
                }
            }
            // Reports the uncapped XP computed before the simulation; the second argument is
            // always true here.
            if (_cxpChangedCallback != null)
            {
                _cxpChangedCallback(cxpContributionUncapped, true);
            }
		}
    }
}
