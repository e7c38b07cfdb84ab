/*
 * Item vendor and rules for robots: adds robots from store items, equips them into slots, evolves
 * them and reports defence power, all over an InventoryData set through SetInventory before any
 * inventory call. Store checks accept only RobotRef items, and purchase locking is delegated to
 * PlayRules. Slots hold at most one robot id each, and equipping removes the robot from any slot
 * it already sits in. Evolution charges currency through PlayRules, then removes robot copies and
 * raises the level by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
  public class RobotRules : IItemVendor
  {
    private InventoryData _inventory;
    private readonly PlayRules _playRules;
    private readonly IReference _reference;

    public RobotRules( PlayRules playRules, IReference reference )
    {
      _playRules = playRules;
      _reference = reference;
    }

    public void SetInventory( InventoryData inventory )
    {
      _inventory = inventory;
    }

    public bool AddStoreItem( StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride )
    {
      EntityRef item = storeItem.item;

      // Returning true only for robots lets StoreRules stop at this vendor and try others for any
      // other item type.
      if ( item is RobotRef )
      {
        AddToInventory( item.id, storeItem.amount );

        if( withAnalytic )
        {
          Env.gameAnalytics.ECO__ITEM_SOURCE( storeItem, eventSource, sourceOverride, null, null );
        }

        return true;
      }

      
      return false;
    }

    public bool CanAddItem( string id, string mainItemId )
    {
      EntityRef reference = _reference.Find<EntityRef>( id );
      return reference is RobotRef;
    }

    public bool CanBuyItem( EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItem, bool shouldCheckLevel )
    {
      RobotRef itemExpected = buyingItem as RobotRef;
      if( itemExpected == null )
      {
        return false;
      }

      if ( shouldCheckLevel && IsPurchaisingLocked( sItem ) )
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Always false, so the id-based StoreRules.CanBeBought never succeeds through this vendor.
    /// </summary>
    public bool CanBuyItem(string storeItemId, string itemId, string mainItemId, string currency, long price, bool allowConversion, System.DateTime currentTime, TierCoefficientsRef coeffsRef)
    {
      return false;
    }

    public bool CanCraftItem( EntityRef itemRef )
    {
      return false;
    }

    public bool IsEnoughIngredientsForRecipe(CraftRecipeRef recipe)
    {
      return false;
    }

    public void ConsumeIngredientByRecipe(CraftRecipeRef recipe)
    {
    }

    public long GetCountOfIngredients(CraftRecipeRef recipe)
    {
      return 0L;
    }

    public long GetCountableItemCount( string id )
    {
      return 0L;
    }

    public bool IsPurchaisingLocked( StoreItemRef item )
    {
      if( !( item.item is RobotRef ) )
      {
        return false;
      }

      return _playRules.IsPurchaisingLocked( item );
    }

    public bool IsItemAvailable( EntityRef item )
    {
      return true;
    }

    public bool CanItemBeEquipped( string id, int inventoryIndex )
    {
      return true;
    }

    public Dictionary<string, int> GetEquippedRobotsLevels()
    {
      var result = new Dictionary<string, int>();
      foreach( string robotId in GetEquippedRobots() )
      {
        result[ robotId ] = _inventory.GetRobotLevel( robotId );
      }

      return result;
    }

    public int TechDefencePower()
    {
      // Takes the largest shield capacity among equipped robots at their current evolve level;
      // with none equipped, DefaultIfEmpty makes the result 0.
      return GetEquippedRobots()
        .Select( ( robotId ) =>
          {
            var robotLevel = _inventory.GetRobotLevel( robotId );
            RobotRef robotRef = _reference.Get<RobotRef>( robotId );
            RobotEvolveRef evolveRef = GetEvolveRef( robotRef, robotLevel );
            return evolveRef.guardRef.robot_shield_capacity;
          }
        ).DefaultIfEmpty().Max();
    }

    public void AddToInventory( string robotId, long count )
    {
      _inventory.AddRobot( robotId, count );
    }

    public bool IsSlotUnlocked( string slotId )
    {
      RobotSlotRef robotSlotRef = _reference.Get<RobotSlotRef>( slotId );
      if ( robotSlotRef == null )
      {
        return false;
      }

      // A slot with no required mission is always open.
      if ( robotSlotRef.reqMisId.IsNull() )
      {
        return true;
      }

      // An occupied slot counts as unlocked whatever its mission state.
      if ( !String.IsNullOrEmpty( GetEquippedRobot( slotId ) ) )
      {
        return true;
      }

      return _playRules.IsMissionCompleted( robotSlotRef.reqMisId );
    }

    public bool IsSlotEmpty( string slotId )
    {
      string robotId = _inventory.GetRobotInSlot( slotId );
      // Only null counts as empty here, while GetEquippedRobots also drops empty strings.
      return robotId == null;
    }

    public RobotRef GetRobotRefBySlot( string slotId )
    {
      var robotId = _inventory.GetRobotInSlot( slotId );

      if ( robotId.IsNull() )
      {
        return null;
      }

      return _reference.Get<RobotRef>( robotId );
    }

    public RobotSlotRef GetSlotRefByRobot( string robotId )
    {
      // Linear search over every slot reference; the first slot holding the robot is returned, or
      // null if none.
      List<RobotSlotRef> robotSlotRefs = _reference.GetAll<RobotSlotRef>();

      for ( int i = 0; i < robotSlotRefs.Count; i++)
      {
        var robotIdInSlot = _inventory.GetRobotInSlot( robotSlotRefs[ i ].id );
        if ( robotIdInSlot  == robotId )
        {
          return robotSlotRefs[ i ];
        }
      }

      return null;
    }

    public IEnumerable<string> GetEquippedRobots()
    {
      return _inventory.GetEquippedRobots().Where(
        i => String.IsNullOrEmpty( i ) == false
        );
    }

    public string GetEquippedRobot( string slotId )
    {
      return _inventory.GetRobotInSlot( slotId );
    }

    public IEnumerable<string> GetOwnedRobots()
    {
      // Lazily yields only robots with a positive count; ids with zero or fewer copies are treated
      // as locked.
      foreach ( string robotId in _inventory.GetRobotIdsInInventory() )
      {
        if( !IsRobotLocked( robotId ) )
        {
          yield return robotId;
        }
      }
    }

    public bool IsRobotLocked( string robotId )
    {
      return _inventory.GetRobotCount( robotId ) <= 0;
    }

    public bool CanEquipInSlot( string robotId, string slotId )
    {
      return !IsRobotLocked( robotId ) && IsSlotUnlocked( slotId );
    }

    public bool EquipInSlot( string robotId, string slotId )
    {
      if ( !CanEquipInSlot( robotId, slotId ) )
      {
        return false;
      }

      // Clearing the robot's old slot first keeps it from appearing in two slots after the move.
      RobotSlotRef robotInSlot = GetSlotRefByRobot( robotId );
      if ( robotInSlot != null )
      {
        FreeSlot( robotInSlot.id );
      }

      _inventory.SetRobotToSlot( robotId, slotId );
      return true;
    }

    public bool IsEquipped( string robotId )
    {
      return !( null == GetSlotRefByRobot( robotId ) );
    }

    public void FreeSlot( string slotId )
    {
      _inventory.SetRobotToSlot( null, slotId );
    }

    public bool CanBeEvolved( string robotId )
    {
      var level = _inventory.GetRobotLevel( robotId );
      RobotRef robotRef = _reference.Get<RobotRef>( robotId );
      RobotEvolveRef evolveRef = GetEvolveRef( robotRef, level );
      // At or above max level no evolve is possible, whatever the copy count.
      if( level >= robotRef.maxLevel )
      {
        return false;
      }

      var countRobot = _inventory.GetRobotCount( robotId );
      
      return countRobot >= evolveRef.itemsToEvolveCount;
    }

    public void Evolve( string robotId, string currency, long price, bool conversion, DateTime now )
    {
      RobotEvolveRef evolveRef = GetCurEvolveRef( robotId );
      StoreItemRef storeItem = _playRules.GetStoreItemOf( evolveRef.id );

      // The purchase check runs before any currency is consumed, so a refused evolve leaves
      // currency, copies and level unchanged.
      bool canEvolve = _playRules.CanBuyItem( storeItem.id, storeItem.item.id, storeItem.item.id, currency, price, true, now, _playRules.GetCoeffsByTier() );
      if ( !canEvolve || !CanBeEvolved( robotId ) )
      {
        return;
      }
      long priceOf = PlayRules.GetPrice( storeItem, currency );

      TierCoefficientsRef coeffsRef = _playRules.GetCoeffsByTier();
      _playRules.ConsumeCurrency( storeItem, currency, price, conversion, coeffsRef, null, null, EventSource.Craft );

      // One copy fewer than the requirement is removed when it exceeds one: a requirement of 3
      // removes 2, a requirement of 1 removes 1.
      long count = evolveRef.itemsToEvolveCount;
      if (count > 1)
      {
        count -= 1L;
      }

      int level = _inventory.GetRobotLevel( robotId );
      _inventory.RemoveRobot(robotId, count);
      _inventory.SetRobotLevel( robotId, level + 1 );
    }

    public RobotEvolveRef GetCurEvolveRef( string robotId )
    {
      var level = _inventory.GetRobotLevel( robotId );
      var robotRef = _reference.Get<RobotRef>( robotId );
      return GetEvolveRef( robotRef, level );
    }

    /// <summary>
    /// Levels above maxLevel are clamped, so with maxLevel 5 a level of 7 reads robotEvolves[5];
    /// the array therefore needs maxLevel + 1 entries.
    /// </summary>
    public static RobotEvolveRef GetEvolveRef( RobotRef robotRef, int robotLevel )
    {
      if ( robotLevel > robotRef.maxLevel )
      {
        robotLevel = robotRef.maxLevel;
      }
      return robotRef.robotEvolves[ robotLevel ];
    }
  }
}
