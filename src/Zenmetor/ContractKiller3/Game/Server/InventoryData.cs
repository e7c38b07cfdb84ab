/*
 * Holds one player's inventory as a single serializable object. It covers weapons, base unit sets,
 * armor, body skins, early-unlock items, traps, robots, countable items, currencies, per-item
 * upgrades, and a support drone with its weapons. Each kind lives in its own list or dictionary,
 * and the methods read or change those collections in place. The Equip methods for weapons, unit
 * sets, skins and armor first run their Can checks, so equipping an unowned item does nothing.
 * Getters hand out the internal collections themselves, and drone weapons are addressed by an
 * inventory index that DroneState snapshots and restores together with the drone.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	using System;
	using System.Collections.Generic;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.StringInterning;
	using UnityEngine;
	using System.Linq;

	[Serializable]
	public class InventoryData
	{
		/// <summary>
		/// Id of the worn armor, matched against ArmorData.Id in _armors; Clear resets it to
		/// string.Empty, and RemoveArmor does the same when the worn armor is removed.
		/// </summary>
		[SerializeField]
		private string _equippedArmorId;

		[SerializeField]
		private string _equippedBaseUnitSet;

		[SerializeField]
		private string _equippedBodySkin;

		[SerializeField]
		private string _baseRoomSet;

		/// <summary>
		/// This field and the three long fields after it are read only by MigrateCurrencies, which
		/// copies them into _currencies; the balance methods use _currencies alone.
		/// </summary>
		[SerializeField]
		private long _hardCurrency64;

		[SerializeField]
		private long _softCurrency64;

		[SerializeField]
		private long _thirdCurrency64;

		[SerializeField]
		private long _fourthCurrency64;

		/// <summary>
		/// Entries added through EquipWeapon are unique and were owned in _weapons at the time they
		/// were added.
		/// </summary>
		[SerializeField]
		private List<string> _equippedWeaponIds = new List<string>();

		[SerializeField]
		private SupportDroneData64 _supportDrone64 = new SupportDroneData64();

		/// <summary>
		/// Holds Inventory_index values of entries in _supportDroneWeapons64, not positions in that
		/// list.
		/// </summary>
		[SerializeField]
		private List<int> _supportDroneEquippedWeaponsIndexes = new List<int>();

		[SerializeField]
		private List< SupportDroneWeaponData64 > _supportDroneWeapons64 = new List< SupportDroneWeaponData64 >();

		[SerializeField]
		private List<string> _weapons = new List<string>();

		[SerializeField]
		private List<string> _baseUnitSets = new List<string>();

		[SerializeField]
		private List<string> _baseUnitSetsUpgrades = new List<string>();

		/// <summary>
		/// Keyed by item id; ClearWeaponUpgrades keeps only the keys that are also in
		/// _baseUnitSets.
		/// </summary>
		[SerializeField]
		private Dictionary<string, UpgradesData> _upgrades = new Dictionary<string, UpgradesData>();

		[SerializeField]
		private List<string> _earlyUnlockItems = new List<string>();

		[SerializeField]
		// currency ids to balances
		private Dictionary<string, long> _currencies = new Dictionary<string, long>();

		/// <summary>
		/// Maps countable item id to amount; RemoveCountableItem deletes a key rather than store
		/// zero or less.
		/// </summary>
		[SerializeField]
		private Dictionary<string, long> _countableItems64 = new Dictionary<string, long>();

		[SerializeField]
		private List<ArmorData> _armors = new List<ArmorData>();

		[SerializeField]
		private List<string> _bodySkins = new List<string>();

		/// <summary>
		/// Keyed by TrapRef.id.
		/// </summary>
		[SerializeField]
		private Dictionary<string, int> _trapCounts = new Dictionary<string, int>();

		/// <summary>
		/// Per-robot stack holding the count owned and a level, both starting at zero; as a class
		/// it is held by reference, so changing a fetched entry changes the inventory.
		/// </summary>
		[Serializable]
		public class RobotItem {
			public long count = 0;
			public int level = 0;
		}

		[SerializeField]
		private Dictionary<string, RobotItem> _robotItems = new Dictionary<string, RobotItem>();

		/// <summary>
		/// Maps slot id to robot id, so each slot holds at most one robot, while nothing stops one
		/// robot id from filling several slots.
		/// </summary>
		[SerializeField]
		private Dictionary<string, string> _robotSlots = new Dictionary<string, string>();

		/// <summary>
		/// Returns the live list, so callers that add to it skip the duplicate and ownership checks
		/// of EquipWeapon.
		/// </summary>
		public List<string> GetEquippedWeaponIds()
		{
			return this._equippedWeaponIds;
		}

		public List<string> GetAllWeapons()
		{
			return this._weapons;
		}

		/// <summary>
		/// Example: an owned, unequipped "a" gives true; once it is equipped, or if it was never
		/// added, the result is false.
		/// </summary>
		public bool CanWeaponBeEquipped( string id )
		{
			if(this._equippedWeaponIds.Contains(id))
			{
				return false;
			}

			return HasWeapon(id);
		}

		public void EquipWeapon(string id)
		{
			if(CanWeaponBeEquipped(id))
			{
				this._equippedWeaponIds.Add(id);
			}
		}

		public void UnequipWeapon(string id)
		{
			this._equippedWeaponIds.Remove(id);	
		}

		public bool HasWeapon(string id )
		{
			return this._weapons.Contains(id);			
		}

		/// <summary>
		/// Appends without a duplicate check; call CanWeaponBeAdded first to keep _weapons unique.
		/// </summary>
		public void AddWeapon(string id)
		{
			this._weapons.Add(id);				
		}

		public bool CanWeaponBeAdded(string id)
		{
			return !HasWeapon(id);
		}

		public Dictionary<string, UpgradesData> GetAllUpgrades()
		{
			return this._upgrades;
		}

		/// <summary>
		/// When the item has no entry, a fresh UpgradesData is returned but not stored, so changes
		/// to it never reach _upgrades; use ChangeUpgrade to persist.
		/// </summary>
		public UpgradesData GetUpgrades( string itemId )
		{
			UpgradesData value;
			if( _upgrades.TryGetValue( itemId, out value ) == false )
			{
				value = new UpgradesData();
			}
			
			return value;
		}

		public void ClearUpgrades()
		{
			this._upgrades.Clear();
		}

		/// <summary>
		/// Rebuilds _upgrades with only the entries keyed by a base unit set id, which drops every
		/// other item's upgrades, weapons included.
		/// </summary>
		public void ClearWeaponUpgrades()
		{
			var tempUpgrades = new Dictionary<string, UpgradesData>();
			foreach( var baseSet in this._baseUnitSets )
			{
				UpgradesData upgradeData;
				if( this._upgrades.TryGetValue( baseSet, out upgradeData ) )
				{
					tempUpgrades.Add( baseSet, upgradeData );
				}
			}

			this._upgrades.Clear();
			this._upgrades = tempUpgrades;
		}

		/// <summary>
		/// Creates and stores an empty UpgradesData on first use, then sets the slot for
		/// upgradeType through its indexer.
		/// </summary>
		public void ChangeUpgrade( string itemId, UpgradeType upgradeType, string newUpgradeId )
		{
			UpgradesData item;
			if( this._upgrades.TryGetValue( itemId, out item ) == false )
			{
				item = new UpgradesData();
				this._upgrades.Add( itemId, item );
			}

			item[ upgradeType ] = newUpgradeId;
		}

		/// <summary>
		/// Uses string equality, so the set already worn returns false, as does a set not present
		/// in _baseUnitSets.
		/// </summary>
		public bool CanBaseUnitSetBeEquipped(string id)
		{
			if(_equippedBaseUnitSet == id)
			{
				return false;
			}

			return HasUnitSet(id);
		}

		public void EquipBaseUnitSet( string id )
		{
			if(CanBaseUnitSetBeEquipped(id))
			{
				this._equippedBaseUnitSet = id;
			}
		}

		public void AddBaseUnitSet( string id  )
		{
			this._baseUnitSets.Add(id);
		}

		/// <summary>
		/// Clearing first leaves exactly one owned set, so the HasUnitSet check inside
		/// EquipBaseUnitSet passes; the set is only re-equipped if it differs from the one already
		/// worn.
		/// </summary>
		public void SetAndEquipBaseUnitSet( string id )
		{
			this._baseUnitSets.Clear();
			AddBaseUnitSet(id);
			EquipBaseUnitSet(id);
		}

		public void SetBaseRoomSet( string id )
		{
			this._baseRoomSet = id;
		}

		/// <summary>
		/// Returns the live list; no other method in this class writes to it or clears it.
		/// </summary>
		public List<string> GetOldBaseUpgrades()
		{
			return this._baseUnitSetsUpgrades;
		}

		public bool CanBaseUnitSetBeAdded( string id  )
		{
			return !HasUnitSet( id );
		}

		public void AddEarlyUnlockItem( string id  )
		{
			this._earlyUnlockItems.Add(id);
		}

		public bool CanBeEarlyUnlockItemAdded(string id )
		{
			return !this.HasEarlyUnlockItem(id);
		}

		/// <summary>
		/// TryGetValue sets countValue to 0 when the id is missing, so an unknown trap reads as
		/// zero.
		/// </summary>
		public int GetTrapCount( TrapRef trapRef )
		{
			var countValue = 0;
			this._trapCounts.TryGetValue( trapRef.id, out countValue );
			 
			return countValue;
		}

		/// <summary>
		/// Example: holding 3 and adding 2 stores 5; an unknown id starts at count.
		/// </summary>
		public void AddTrap( TrapRef trapRef , int count )
		{
			if( this._trapCounts.ContainsKey(trapRef.id) )
			{
				this._trapCounts[ trapRef.id ] = this._trapCounts[ trapRef.id ] + count;
			}
			else
			{
				this._trapCounts[ trapRef.id ] = count;
			}
		}

		/// <summary>
		/// Example: holding 3 and removing 5 stores 0 rather than -2; an unknown id is left absent
		/// rather than created.
		/// </summary>
		public void RemoveTrap( TrapRef trapRef , int count )
		{
			if( this._trapCounts.ContainsKey(trapRef.id) )
			{
				this._trapCounts[ trapRef.id ] = this._trapCounts[ trapRef.id ] - count;
				if( this._trapCounts[trapRef.id] < 0 )
				{
					this._trapCounts[ trapRef.id ] = 0;
				}
			}
		}

		/// <summary>
		/// Example: AddRobot("r", 2) on an empty inventory creates count 2, and a second
		/// AddRobot("r", 3) raises it to 5, keeping the level.
		/// </summary>
		public void AddRobot(string robotId, long count)
		{
			RobotItem item;
			if (!this._robotItems.TryGetValue(robotId, out item))
			{
				item = new RobotItem();
				item.count = count;
				this._robotItems.Add(robotId, item);
			}
			else
			{
				item.count += count;
			}
		}

		/// <summary>
		/// Ignores ids with no entry, so a level can only be set after AddRobot.
		/// </summary>
		public void SetRobotLevel(string robotId, int level)
		{
			RobotItem item;
			if (!this._robotItems.ContainsKey(robotId))
			{
				return;
			}

			item = this._robotItems[robotId];
			item.level = level;
		}

		public void UnequipAllRobots()
		{
			_robotSlots.Clear();
		}

		public void RemoveRobot(string robotId, long count)
		{
			RobotItem item;
			if (!this._robotItems.TryGetValue(robotId, out item))
			{
				return;
			}
			
			if (item.count < count)
			{
			}
			else
			{
				item.count -= count;
			}
		}

		/// <summary>
		/// Entries are never removed by RemoveRobot, so ids whose count has dropped to zero remain
		/// in this sequence; HasRobot checks the count instead.
		/// </summary>
		public IEnumerable<string> GetRobotIdsInInventory()
		{
			return this._robotItems.Keys;
		}

		public long GetRobotCount(string robotId)
		{
			RobotItem item;
			if (this._robotItems.TryGetValue(robotId, out item) && item != null)
			{
				return item.count;
			}
			return 0;
		}

		public int GetRobotLevel(string robotId)
		{
			RobotItem item;
			if (this._robotItems.TryGetValue(robotId, out item) && item != null)
			{
				return item.level;
			}
			return 0;
		}

		public IEnumerable<string> GetEquippedRobots()
		{
			return this._robotSlots.Values;
		}

		/// <summary>
		/// Returns null for a slot with no robot.
		/// </summary>
		public string GetRobotInSlot(string slotId)
		{
			string robotId;
			if (this._robotSlots.TryGetValue(slotId, out robotId))
			{
				return robotId;
			}
			return null;
		}

		public void SetRobotToSlot(string robotId, string slotId)
		{
			this._robotSlots[slotId] = robotId;
		}

		public void ClearCountable()
		{
			this._countableItems64.Clear();
		}

		/// <summary>
		/// The enum overload turns the type into its string id through CountableItem.id, so both
		/// overloads share one dictionary entry.
		/// </summary>
		public void AddCountableItem(CountableItemType itemType , long amount )
		{
			string id = CountableItem.id( itemType );
			AddCountableItem( id, amount );
		}

		/// <summary>
		/// Example: adding 4 to an id holding 6 stores 10; an unknown id is added with the amount
		/// as given.
		/// </summary>
		public void AddCountableItem( string id , long amount )
		{
			long currentAmount = 0;
			if( this._countableItems64.TryGetValue( id, out currentAmount ) == true )
			{
				this._countableItems64[ id ] = currentAmount + amount;
			}
			else
			{
				this._countableItems64.Add( id, amount );
			}
		}

		public void RemoveCountableItem( CountableItemType itemType , long amount )
		{
			string id = CountableItem.id( itemType );
			RemoveCountableItem( id, amount );
		}

		/// <summary>
		/// Example: removing 5 from 5 deletes the key, removing 2 from 5 stores 3, and an unknown
		/// id is ignored.
		/// </summary>
		public void RemoveCountableItem( string id , long amount )
		{
			long currentAmount = 0;
			if(this._countableItems64.TryGetValue(id, out currentAmount) == true)
			{
				currentAmount -= amount;

				if(currentAmount <= 0)
				{
					this._countableItems64.Remove(id);
				}
				else
				{
					this._countableItems64[id] = currentAmount;
				}
			}
		}

		public long GetCountableItemCount( CountableItemType itemType)
		{
			string id = CountableItem.id( itemType );
			return GetCountableItemCount( id );
		}

		public long GetCountableItemCount( string id )
		{
			long amount;
			return _countableItems64.TryGetValue( id, out amount ) ? amount : 0;
		}

		/// <summary>
		/// Goes through RemoveArmor, which also resets _equippedArmorId.
		/// </summary>
		public void RemoveEquippedArmor()
		{
			this.RemoveArmor(this._equippedArmorId);
		}

		public void ClearCurrency()
		{
			this._currencies.Clear();
		}

		/// <summary>
		/// Stores the caller's dictionary itself, so later changes the caller makes to it show up
		/// here.
		/// </summary>
		public void SetCurrencies( Dictionary<string, long> currencies )
		{
			_currencies = currencies;
		}

		public long AddCurrency( string currency, long value )
		{
			// A missing currency counts as 0, so the first add creates the entry.
			long amount = GetCurrencyAmount( currency );
			// A positive overflow, which wraps to a negative long, is clamped to Int64.MaxValue.
			// Example: MaxValue + 1 wraps negative and yields MaxValue. A negative value lowers
			// the balance, and a negative result is kept as it is.
			amount = ( value > 0 && amount + value < amount ) ? Int64.MaxValue : amount + value;
			_currencies[ currency ] = amount;
			return amount;
		}

		public long GetCurrencyAmount( string currency )
		{
			long amount;
			if( _currencies.TryGetValue( currency, out amount ) == true )
			{
				return amount;
			}

			return 0;
		}

		/// <summary>
		/// Replaces _currencies with a new dictionary, then copies the four separate long fields
		/// into it under their string ids; any balance held only in the old dictionary is dropped.
		/// </summary>
		public void MigrateCurrencies()
		{
			_currencies = new Dictionary<string, long>();
			FillCurrency( "sc", _softCurrency64 );
			FillCurrency( "hc", _hardCurrency64 );
			FillCurrency( "tc", _thirdCurrency64 );
			FillCurrency( "fc", _fourthCurrency64 );
		}

		/// <summary>
		/// Overwrites the balance for id, unlike AddCurrency, which adds to it.
		/// </summary>
		public void FillCurrency( string id, long amount )
		{
			var currency = new CurrencyAmount();
			currency.amount = amount;
			currency.currencyId = id;

			FillCurrencies( currency );
		}

		/// <summary>
		/// Example: a balance of 10 minus 15 stores 0, and an unknown currency minus anything
		/// stores 0, creating the entry.
		/// </summary>
		public long ConsumeCurrency( string currency, long value )
		{
			long amount = GetCurrencyAmount( currency );
			long diff = amount - value;

			if( diff < 0 )
			{
				diff = 0;
			}
			_currencies[ currency ] = diff;
			return diff;
		}

		/// <summary>
		/// Entries are applied in order, so a later entry with the same currencyId overwrites an
		/// earlier one.
		/// </summary>
		public void FillCurrencies( params CurrencyAmount[] amounts )
		{
			for( int i = 0; i < amounts.Length; i++ )
			{
				CurrencyAmount amount = amounts[ i ];
				_currencies[ amount.currencyId ] = amount.amount;
			}
		}

		/// <summary>
		/// Snapshot of the support drone, its equipped weapon indexes and its weapon list, built
		/// from new lists filled with Clone results so that list changes on either side do not leak
		/// into the other.
		/// </summary>
		public class DroneState
		{
			private SupportDroneData64 _supportDrone;
			private List<int> _supportDroneEquippedWeaponsIndexes;
			private List< SupportDroneWeaponData64 > _supportDroneWeapons;

			/// <summary>
			/// Reads through the public getters and copies each list, so later adds and removes on
			/// the inventory leave the snapshot unchanged.
			/// </summary>
			public static DroneState CreateFrom( InventoryData inventory )
			{
				var state = new DroneState();
				state._supportDrone = inventory.GetSupportDrone().Clone();
				state._supportDroneEquippedWeaponsIndexes = new List<int>( inventory.GetEquippedSupportDroneWeaponsIndexes() );
				state._supportDroneWeapons = new List<SupportDroneWeaponData64>();
				foreach( var w in inventory.GetSupportDroneWeapons() ) {
					state._supportDroneWeapons.Add( w.Clone() );
				}

				return state;
			}

			/// <summary>
			/// Copies again when restoring, so the same snapshot can be applied more than once.
			/// </summary>
			public void ApplyTo( InventoryData inventory )
			{
				inventory._supportDrone64 = this._supportDrone.Clone();
				inventory._supportDroneEquippedWeaponsIndexes = new List<int>( this._supportDroneEquippedWeaponsIndexes );
				inventory._supportDroneWeapons64 = new List<SupportDroneWeaponData64>();
				foreach( var w in this._supportDroneWeapons ) {
					inventory._supportDroneWeapons64.Add( w.Clone() );
				}
			}
		}

		/// <summary>
		/// Asks the reference for every id of type T and removes each one from the countable items,
		/// whatever its amount.
		/// </summary>
		public void RemoveAllCountableItemsOfType<T>(IReference reference) where T : EntityRef
		{	
			List<InternedString> ids = reference.GetAllIds<T>();
			foreach(string id in ids)
			{
				this._countableItems64.Remove(id);
			}
		}

		/// <summary>
		/// Resolves each stored id through reference.Get and keeps only those that cast to T; a
		/// null condition keeps them all, and each amount is copied as currently stored.
		/// </summary>
		public Dictionary<T, long> GetAllCountableItemsOfType<T>( IReference reference, Func<T, bool> condition ) where T : EntityRef
		{

			Dictionary<T, long> results = new Dictionary<T, long>();			
			foreach(var pair in this._countableItems64)
			{
				T item = reference.Get<EntityRef>( pair.Key ) as T;
				if( item != null )
				{

					// apply the condition which means it is going to exclude some items
					if(condition != null && condition(item) == false)
					{
						continue;
					}

					results.Add(item, pair.Value);
				}
			}

			return results;
		}

		public void ConsumeItem( string id , long count = 1 )
		{			
			this._countableItems64[id] -= count;
		}

		/// <summary>
		/// Also runs ClearWeaponUpgrades, so only upgrades keyed by base unit sets survive.
		/// </summary>
		public void ClearWeapons()
		{	
			this._equippedWeaponIds.Clear();
			this._weapons.Clear();
			this.ClearWeaponUpgrades();
		}

		public string GetBaseRoomSet()
		{
			return this._baseRoomSet;
		}
		
		public string GetEquippedBaseUnitSet()
		{
			return this._equippedBaseUnitSet;
		}

		/// <summary>
		/// Resets most collections and the equipped ids; _currencies, the robot data and
		/// _baseUnitSetsUpgrades are left as they are, and ClearCurrency or UnequipAllRobots handle
		/// parts of those.
		/// </summary>
		public void Clear()
		{
			this._equippedWeaponIds.Clear();
			this._weapons.Clear();
			
			this._baseRoomSet = string.Empty;
			
			this._baseUnitSets.Clear();

			this._hardCurrency64 = 0;
			this._softCurrency64 = 0;
			this._thirdCurrency64 = 0;
			this._fourthCurrency64 = 0;

			this._countableItems64.Clear();

			this._armors.Clear();
			
			this._equippedArmorId = string.Empty;
			this._equippedBaseUnitSet = string.Empty;
			
			this._earlyUnlockItems.Clear();
			this._trapCounts.Clear();

			// Clear support drone data
			this.ClearAllSupportDroneData();

			// Clear body skins
			ClearBodySkins();

			// Clear upgrades
			ClearUpgrades();
		}		

		/// <summary>
		/// Orders armor by Id with string CompareTo; used by SortById.
		/// </summary>
		private int CompareArmorData( ArmorData x , ArmorData y  )
		{
			return x.Id.CompareTo( y.Id );	
		}

		public bool HasUnitSet( string id  )
		{
			return this._baseUnitSets.Contains(id);
		}

		private bool HasEarlyUnlockItem( string id  )
		{
			return this._earlyUnlockItems.Contains(id);
		}

		public bool HasArmor(string id)
		{
			return GetArmor(id) != null;
		}

		/// <summary>
		/// A null or empty drone Id means there is no drone.
		/// </summary>
		public bool HasAnySupportDrone()
		{
			return !String.IsNullOrEmpty(this._supportDrone64.Id);
		}

		public bool HasSupportDrone(string id)
		{
			return this.HasAnySupportDrone() && this._supportDrone64.Id == id;
		}
		
		public long GetSupportDroneXp()
		{
			return this._supportDrone64.Xp;
		}

		public void SetSupportDroneXp(long xp)
		{
			this._supportDrone64.Xp = xp;
		}

		/// <summary>
		/// Replaces the whole drone object with a new one built from id.
		/// </summary>
		public void SetSupportDrone(string id)
		{
			this._supportDrone64 = new SupportDroneData64(id);
		}
		
		public SupportDroneData64 GetSupportDrone()
		{
			return this._supportDrone64;
		}

		public void SetSupportDroneData(SupportDroneData64 newDrone)
		{
			_supportDrone64 = newDrone;
		}

		public List< SupportDroneWeaponData64 > GetSupportDroneWeapons()
		{
			return this._supportDroneWeapons64;
		}

		public List<int> GetEquippedSupportDroneWeaponsIndexes()
		{
			return this._supportDroneEquippedWeaponsIndexes;
		}
		
		public void UnequipAllSupportDroneWeapons()
		{
			this._supportDroneEquippedWeaponsIndexes.Clear();
		}

		public void ClearAllDroneWeapons()
		{
			this._supportDroneWeapons64.Clear();
		}

		/// <summary>
		/// Clears the drone, its equipped indexes and its weapon list, leaving the drone object in
		/// place.
		/// </summary>
		public void ClearAllSupportDroneData()
		{
			this._supportDrone64.Clear();

			this.UnequipAllSupportDroneWeapons();
			this.ClearAllDroneWeapons();
		}

		/// <summary>
		/// Looks up the weapon whose Inventory_index matches, not the list position, and returns
		/// null when none does.
		/// </summary>
		private SupportDroneWeaponData64 GetSupportDroneWeapon(int inventoryIndex)
		{
			var index = this._supportDroneWeapons64.FindIndex(w => w.Inventory_index == inventoryIndex);
			if(index < 0)
			{
				return null;
			}

			return this._supportDroneWeapons64[index];
		}

		public int AddSupportDroneWeapon(string id)
		{
			return this.AddSupportDroneWeapon(id, 0L);
		}

		/// <summary>
		/// A weapon with the same id and Xp is stacked by raising its Count; otherwise a new entry
		/// gets the last entry's index plus one. Example: with indexes 0, 1 and 4, a new weapon
		/// gets 5; on an empty list it gets 0.
		/// </summary>
		private int AddSupportDroneWeapon(string id, long xp)
		{
			int lastInventoryIndex = 0;
			for (int i = 0; i < this._supportDroneWeapons64.Count; i++)
			{
				var weapon = this._supportDroneWeapons64[i];
				if (weapon.Id.Equals(id) && weapon.Xp == xp)
				{
					weapon.Count++;
					return weapon.Inventory_index;
				}
			}

			if (this._supportDroneWeapons64.Count > 0)
			{
				lastInventoryIndex = _supportDroneWeapons64[_supportDroneWeapons64.Count - 1].Inventory_index + 1;
			}

			this._supportDroneWeapons64.Add(new SupportDroneWeaponData64(id, lastInventoryIndex) { Xp = xp });
			return lastInventoryIndex;		
		}

		public void RemoveSupportDroneWeapon(int inventoryIndex)
		{
			this.RemoveSupportDroneWeapon(inventoryIndex, 1L);
		}

		/// <summary>
		/// Removes removeCount units from the stack; at exactly zero the index is unequipped first,
		/// so _supportDroneEquippedWeaponsIndexes never points at an entry that has been removed.
		/// </summary>
		public void RemoveSupportDroneWeapon(int inventoryIndex, long removeCount)
		{
			var weapon = this.GetSupportDroneWeapon(inventoryIndex); 
			weapon.Count -= removeCount;
			if (weapon.Count == 0)
			{
				this.UnequipSupportDroneWeapon(weapon.Inventory_index);
				this._supportDroneWeapons64.Remove(weapon);
			}	
		}

		public long GetSupportDroneWeaponXp(int inventoryIndex)
		{
			var weapon = this.GetSupportDroneWeapon(inventoryIndex);
			return weapon.Xp;
		}

		public string GetSupportDroneWeaponId(int inventoryIndex)
		{
			var weapon = this.GetSupportDroneWeapon(inventoryIndex);
			if(weapon == null)
			{
				return null;
			}
			return weapon.Id;
		}

		public long GetSupportDroneWeaponCount(int inventoryIndex)
		{
			var weapon = this.GetSupportDroneWeapon(inventoryIndex);
			if (weapon == null)
			{
				return 0;
			}
			return weapon.Count;
		}

		public bool HasSupportDroneWeaponsWithId(string id) 
		{			
			var weapon = this._supportDroneWeapons64.Find(w => w.Id == id);
			if (weapon == null)
			{
				return false;
			}
			return true;
		}

		public bool HasSupportDroneWeapon(int inventoryIndex)
		{
			var weapon = this.GetSupportDroneWeapon(inventoryIndex);
			if (weapon == null)
			{
				return false;
			}
			return true;
		}

		public bool HasRobot(string robotId)
		{
			return this.GetRobotCount(robotId) > 0;
		}

		/// <summary>
		/// Moves one unit to a new Xp by removing it and adding it back, keeping its equipped
		/// state. Example: a stack at index 2 with Count 1 moved to an Xp already held by index 5
		/// merges into index 5, which is then equipped and returned.
		/// </summary>
		public int SetSupportDroneWeaponXp(int inventoryIndex, long xp)
		{
			var weapon = this.GetSupportDroneWeapon(inventoryIndex);
			bool isEquipped = this.IsSupportDroneWeaponEquipped(inventoryIndex);
			if (isEquipped)
			{
				this.UnequipSupportDroneWeapon(inventoryIndex);
			}

			this.RemoveSupportDroneWeapon(inventoryIndex);
			var newInventoryIndex = this.AddSupportDroneWeapon(weapon.Id, xp);
			if (isEquipped)
			{
				this.EquipSupportDroneWeapon(newInventoryIndex);
			}
			return newInventoryIndex;
		}

		public bool CanSupportDroneWeaponBeEquipped(int inventoryIndex)
		{
			if (IsSupportDroneWeaponEquipped(inventoryIndex))
			{
				return false;
			}

			return HasSupportDroneWeapon(inventoryIndex);
		}

		public bool IsSupportDroneWeaponEquipped(int inventoryIndex)
		{
			return this._supportDroneEquippedWeaponsIndexes.Contains(inventoryIndex);
		}

		/// <summary>
		/// Does not check that the index exists; CanSupportDroneWeaponBeEquipped does that.
		/// </summary>
		public void EquipSupportDroneWeapon(int inventoryIndex)
		{
			if (!this.IsSupportDroneWeaponEquipped(inventoryIndex))
			{
				this._supportDroneEquippedWeaponsIndexes.Add(inventoryIndex);
			}
		}

		public void UnequipSupportDroneWeapon(int inventoryIndex)
		{
			if (this.IsSupportDroneWeaponEquipped(inventoryIndex))
			{
				this._supportDroneEquippedWeaponsIndexes.Remove(inventoryIndex);
			}
		}
		
		/// <summary>
		/// Sorts the weapon, equipped weapon and base unit set lists with the default string order,
		/// and the armor list by Id.
		/// </summary>
		public void SortById()
		{
			this._equippedWeaponIds.Sort();
			this._weapons.Sort();
			this._baseUnitSets.Sort();
			this._armors.Sort(CompareArmorData);
		}

		public InventoryData.DroneState GetDroneState()
		{
			return DroneState.CreateFrom( this );
		}

		public void ApplyDroneState( DroneState droneState )
		{
			droneState.ApplyTo( this );
		}

		/// <summary>
		/// An empty list counts as a match; otherwise the owned skins go into a HashSet so that
		/// each lookup is constant time.
		/// </summary>
		public bool HasAnyOfBodySkins(IList<string> skinIds)
		{
			if(skinIds.Count == 0)
			{
				return true;
			}

			var skinSet = new HashSet<string>(_bodySkins);

			foreach(var id in skinIds)
			{
				if(skinSet.Contains(id))
				{
					return true;
				}
			}
			
			return false;
		}

		public bool HasBodySkin(string id)
		{
			return _bodySkins.Contains(id);
		}

		/// <summary>
		/// Static String.Equals treats two nulls as equal, so a null id is rejected when no skin is
		/// worn.
		/// </summary>
		public bool CanBodySkinBeEquipped(string id)
		{
			if(String.Equals(_equippedBodySkin, id))
			{
				return false;
			}
			
			return HasBodySkin(id);
		}

		public void EquipBodySkin( string id )
		{
			if( CanBodySkinBeEquipped( id ) )
			{
				_equippedBodySkin = id;
			}
		}

		public string GetEquippedBodySkin()
		{
			return _equippedBodySkin;
		}

		public bool CanBodySkinBeAdded(string id  )
		{
			return !HasBodySkin(id);
		}

		public void AddBodySkin(string id)
		{
			_bodySkins.Add(id);
		}

		public void RemoveBodySkin(string id)
		{
			_bodySkins.Remove(id);
		}

		/// <summary>
		/// Also unequips, so the worn skin never refers to a skin that was removed.
		/// </summary>
		public void ClearBodySkins()
		{
			_bodySkins.Clear();
			_equippedBodySkin = string.Empty;
		}

		public bool HasItem(string id)
		{
			return HasItem(id, 0);
		}

		/// <summary>
		/// A drone weapon counts only when the weapon at inventoryIndex has this id; the
		/// one-argument overload checks index 0.
		/// </summary>
		public bool HasItem(string id, int inventoryIndex)
		{
			return this.HasArmor(id) || 
				this.HasWeapon(id) || 
				this.HasBodySkin(id) || 
				this.HasUnitSet(id) || 
				this.HasEarlyUnlockItem(id) || 
				this.HasSupportDrone(id) || 
				(this.HasSupportDroneWeaponsWithId(id) && this.GetSupportDroneWeaponId(inventoryIndex) == id) || 
				this.HasRobot(id);
		}

		/// <summary>
		/// An item with no entry is checked against a fresh UpgradesData from GetUpgrades.
		/// </summary>
		public bool HasUpgrade( string itemId, string upgradeId )
		{
			return GetUpgrades(itemId).ContainsValue(upgradeId);
		}
			
		public bool IsItemEquipped(string id)
		{
			return this.IsItemEquipped(id, 0);
		}

		/// <summary>
		/// Checks run in a fixed order and the first match decides; owning the support drone counts
		/// as having it equipped.
		/// </summary>
		public bool IsItemEquipped(string id, int inventoryIndex)
		{
			if (this._equippedBaseUnitSet == id)
			{
				return true;
			}

			if (this._equippedBodySkin == id)
			{
				return true;
			}

			if (this._equippedArmorId == id)
			{
				return true;
			}

			if (this._equippedWeaponIds.Contains(id))
			{
				return true;
			}

			if (this.HasSupportDrone(id))
			{
				return true;
			}

			// Once a drone weapon with this id exists, the answer is whether the given index holds
			// it equipped, and the robot check below is never reached.
			if (this.HasSupportDroneWeaponsWithId(id))
			{
				return this.GetSupportDroneWeaponId(inventoryIndex) == id && this.IsSupportDroneWeaponEquipped(inventoryIndex);
			}

			if (this.HasRobot(id))
			{
				return this.GetEquippedRobots().Contains(id);
			}

			return false;
		}

		/// <summary>
		/// Unlike the other Can checks, this one returns true for the armor already worn, and
		/// equipping it again just reassigns the same id.
		/// </summary>
		public bool CanArmorBeEquipped( string id )
		{			
			return this.HasArmor(id);
		}

		public void EquipArmor( string id )
		{
			if(this.CanArmorBeEquipped(id))
			{
				this._equippedArmorId = id;
			}
		}

		public ArmorData GetArmor(string id)
		{
			return this._armors.Find(a => a.Id == id);
		}

		public void RemoveArmor(string id)
		{
			var armor = this.GetArmor(id);
			if(armor != null)
			{
				this._armors.Remove(armor);
				if(id == this._equippedArmorId)
				{
					this._equippedArmorId = string.Empty;
				}
			}
		}

		/// <summary>
		/// When armor with the same Id is already owned, that entry is Reset and the passed data is
		/// discarded; otherwise the passed object is stored as is.
		/// </summary>
		public void AddArmor( ArmorData data )
		{
			var armor = this.GetArmor( data.Id );
			if( armor != null )
			{
				armor.Reset();
			}
			else
			{
				this._armors.Add( data );
			}
		}

		public ArmorData GetEquippedArmor()
		{
			return this.GetArmor(this._equippedArmorId);
		}

		/// <summary>
		/// Logger for inventory code; the constructor sets the name it logs under.
		/// </summary>
		public class Logger : LoggerSingleton< Logger >
		{
			public Logger()
			{
				SetLoggerName( "GlobalLogger.GameState.Inventory" );
			}	
		}
	}
}
