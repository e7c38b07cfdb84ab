/*
 * Answers robot slot and robot selection queries for three UI model interfaces from slots and
 * robot items set in the inspector, which Awake indexes by id. Slot queries look up the slot, then
 * resolve its equipped item id through the item dictionary. Change marks a slot as current and
 * raises events; Equip then writes a robot into that slot, raises slotUpdated and clears the
 * selection. Equip and IsRobotSelected therefore need Change to have run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DummyRobotSlotsProvider : MonoBehaviour, RobotSelectionPlate.IModel, RobotSlotPlate.IModel, RobotSlotsScreen.IModel
	{
		[SerializeField]
		private RobotItem[] _items;

		[SerializeField]
		private RobotSlot[] _slots;

		[Serializable]
		public class RobotSlot
		{
			public string id;
			public string name;
			public bool locked;
			public string equippedItem;
		}

		[Serializable]
		public class RobotItem
		{
			public string id;
			public string name;
			public GameObject storeIconPrefab;
			public GameObject bannerPrefab;
			public int power;
			public int maxPower;
			public float tier;
			public bool isAvailable;
		}

		/// <summary>
		/// A value of zero or less leaves the available robot list unlimited; with 3 and five
		/// items, only the first three keys the dictionary enumerates are returned.
		/// </summary>
		public int maxRobotsCount = -1;

		private Dictionary<InternedString, RobotSlot> _slotsDict = new Dictionary<InternedString, RobotSlot>();
		private Dictionary<InternedString, RobotItem> _itemsDict = new Dictionary<InternedString, RobotItem>();

		private void Awake()
		{
			// ToDictionary throws on duplicate ids, and the indexers used later throw for ids that
			// are not in these dictionaries.
			_slotsDict = _slots.ToDictionary(i => (InternedString)i.id);
			_itemsDict = _items.ToDictionary(i => (InternedString)i.id);
		}

		/// <summary>
		/// Set by Change and set to null by Equip; methods that index _slotsDict with it fail while
		/// no slot is selected.
		/// </summary>
		private InternedString _currentSlot;

		public bool SkipCommandWhileEquippingRobot
		{
			get; set;
		}

		public event Action<InternedString> changeItemRequested;
		public event Action<InternedString> slotSelected;
		public event Action<InternedString> slotUpdated;

		public InternedString GetSelectedSlotId()
		{
			return _currentSlot;
		}

		public void OpenStore()
		{

		}

		public string GetPower()
		{
			return "100";
		}

		public string GetMaxPower()
		{
			return "200";
		}

		public InternedString GetEquippedRobotId(InternedString slotId)
		{
			return _slotsDict[slotId].equippedItem;
		}

		public IEnumerable<InternedString> GetSlotsIds()
		{
			return _slotsDict.Keys;
		}

		public IEnumerable<InternedString> GetAvailableRobotsIds()
		{
			IEnumerable<InternedString> resultSet = _itemsDict.Keys;

			if (maxRobotsCount > 0)
			{
				resultSet = resultSet.Take(maxRobotsCount);
			}

			return resultSet;
		}

		public string GetLockHint(InternedString slotId)
		{
			return "elite region 100500 required";
		}

		public string GetAvailableHint(InternedString slotId)
		{
			return "slot available";
		}

		public string GetName(InternedString slotId)
		{
			return _slotsDict[slotId].name;
		}

		public long GetPower(InternedString slotId)
		{
			var equippedItem = _slotsDict[slotId].equippedItem;
			// An empty or null equipped id yields 0 without touching the item dictionary.
			return string.IsNullOrEmpty(equippedItem) ? 0 : GetRobotById(equippedItem).power;
		}

		public float GetTier(InternedString slotId)
		{
			var equippedItem = _slotsDict[slotId].equippedItem;
			return string.IsNullOrEmpty(equippedItem) ? 0f : GetRobotById(equippedItem).tier;
		}

		public bool IsLocked(InternedString slotId)
		{
			return _slotsDict[slotId].locked;
		}

		public Zenmetor.AOps.IFunc<GameObject> GetIcon(InternedString slotId)
		{
			return GetRobotIcon(_slotsDict[slotId].equippedItem);
		}

		public Zenmetor.AOps.IFunc<GameObject> GetBanner(InternedString slotId)
		{
			RobotItem robot = GetRobotById(_slotsDict[slotId].equippedItem);
			if (robot == null)
			{
				return null;
			}
			// Returns null above for an empty slot, otherwise wraps the wait operation so its
			// result is an instance of the banner prefab.
			return new WaitForSecondsOperation(3, gameObject).ToFunc(op => Utils.Instantiate(robot.bannerPrefab));
		}

		public void Change(InternedString slotId)
		{
			_currentSlot = slotId;
			// Listeners hear changeItemRequested before slotSelected for the same slot.
			changeItemRequested.InvokeEvent(slotId);
			slotSelected.InvokeEvent(slotId);
		}

		public void Upgrade(InternedString slotId)
		{

		}

		public void Equip(InternedString robotId)
		{
			// Overwrites the item id of the slot chosen by the last Change, whatever was equipped
			// there before.
			_slotsDict[_currentSlot].equippedItem = robotId;
			slotUpdated.InvokeEvent(_currentSlot);
			_currentSlot = null;
			// Raising slotSelected with null tells listeners that no slot is selected any more.
			slotSelected.InvokeEvent(null);
		}

		public bool IsRobotSelected(InternedString robotId)
		{
			var robotIdForCurrentlySelectedSlot = _slotsDict[_currentSlot].equippedItem;
			// Returns false when the current slot has no equipped item, even if robotId is also
			// null.
			return robotIdForCurrentlySelectedSlot != null && robotId == robotIdForCurrentlySelectedSlot;
		}

		public string GetRobotName(InternedString robotId)
		{
			return GetRobotById(robotId).name;
		}

		public long GetRobotPower(InternedString robotId)
		{
			return GetRobotById(robotId).power;
		}

		public float GetRobotTier(InternedString robotId)
		{
			return GetRobotById(robotId).tier;
		}

		public Zenmetor.AOps.IFunc<GameObject> GetRobotIcon(InternedString robotId)
		{
			RobotItem robot = GetRobotById(robotId);
			if (robot == null)
			{
				return null;
			}
			return new WaitForSecondsOperation(3, gameObject).ToFunc(op => Utils.Instantiate(robot.storeIconPrefab));
		}

		private RobotItem GetRobotById(InternedString robotId)
		{
			// Null or empty ids map to null so callers can test for an empty slot; an unknown
			// non-empty id throws from the indexer.
			return string.IsNullOrEmpty(robotId) ? null : _itemsDict[robotId];
		}
	}
}
