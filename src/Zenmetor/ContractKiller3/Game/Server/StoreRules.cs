using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
  /// <summary>
  /// Holds the same five values that AddStoreItemGeneric takes.
  /// </summary>
  public class AddStoreItemGenericEvent
  {
    public StoreItemRef storeItem;
    public bool fromIap;
    public bool withAnalytic;
    public EventSource eventSource;
    public string sourceOverride;
  }
  
  /// <summary>
  /// Dispatches store operations over registered item vendors in the order AddItemVendor added
  /// them. Adding, buying, crafting-capability and locking checks stop at the first vendor that
  /// answers true, so registration order decides which vendor handles an item. Availability and
  /// equip checks instead need every vendor to agree, and ingredient and countable amounts are
  /// summed over all vendors. An empty vendor list makes adds no-ops, buy and craft checks false,
  /// and availability and equip checks true.
  /// </summary>
  public class StoreRules
  {
    private List<IItemVendor> _itemVendors = new List<IItemVendor>();

    public void AddStoreItemGeneric( StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource )
    {
      AddStoreItemGeneric( storeItem, fromIap, withAnalytic, eventSource, null );
    }

    public void AddStoreItemGeneric( StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride )
    {
      // Items no vendor recognises are dropped silently, as are null store items.
      if ( storeItem == null || !CanBeAdded( storeItem.item.id ) )
      {
        return;
      }

      for ( int i = 0; i < _itemVendors.Count; i++ )
      {
        // Only the first vendor that accepts the item adds it, so it is never granted twice.
        if ( _itemVendors[ i ].AddStoreItem( storeItem, fromIap, withAnalytic, eventSource, sourceOverride ) )
        {
          break;
        }
      }
    }

    public bool CanBeAdded( string id, string mainItemId = "" )
    {
      bool isItemVendor = false;
      for ( int i = 0; i < _itemVendors.Count; i++ )
      {
        if ( _itemVendors[ i ].CanAddItem( id, mainItemId ) )
        {
          isItemVendor = true;
          break;
        }
      }

      return isItemVendor;
    }

    public bool IsPurchaisingLocked(StoreItemRef item)
    {
      for (int i = 0; i < _itemVendors.Count; i++)
      {
        // Locked if any single vendor reports a lock.
        if (_itemVendors[i].IsPurchaisingLocked(item))
        {
          return true;
        }
      }

      return false;
    }
    
    public bool CanBeBought( string storeItemId, string itemId, string mainItemId, string currency, long price, DateTime currentTime, TierCoefficientsRef coeffsRef )
    {
      // This overload always forbids currency conversion.
      return CanBeBought( storeItemId, itemId, mainItemId, currency, price, false, currentTime, coeffsRef );
    }

    public bool CanBeBought(string storeItemId, string itemId, string mainItemId, string currency, long price, bool allowConversion, DateTime currentTime, TierCoefficientsRef coeffsRef)
    {
      bool canBeBought = false;
      for (int i = 0; i < _itemVendors.Count; i++)
      {
        if (_itemVendors[i].CanBuyItem(storeItemId, itemId, mainItemId, currency, price, allowConversion, currentTime, coeffsRef))
        {
          canBeBought = true;
          break;
        }
      }
      return canBeBought;
    }

    public bool CanBeBought(StoreItemRef sItem, bool shouldCheckLevel )
    {
      return CanBeBought( sItem.item, sItem.item, sItem, shouldCheckLevel );
    }

    public bool CanBeBought( EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItem, bool shouldCheckLevel )
    {
      bool canBeBought = false;

      for ( int i = 0; i < _itemVendors.Count; i++ )
      {
        if ( _itemVendors[ i ].CanBuyItem(buyingItem, mainItem, sItem, shouldCheckLevel ) )
        {
          canBeBought = true;
          break;
        }
      }

      return canBeBought;
    }

    public bool IsItemAvailable( EntityRef item )
    {
      bool itemAvail = true;
      // Any single vendor can veto availability.
      for ( int i = 0; i < _itemVendors.Count; i++ )
      {
        if ( !_itemVendors[ i ].IsItemAvailable( item ) )
        {
          itemAvail = false;
          break;
        }
      }
      return itemAvail;
    }

    public bool CanBeCraftedNow( StoreItemRef storeItem )
    {
      // Needs both a vendor able to craft the item and a vendor reporting enough ingredients.
      return CanBeCrafted( storeItem ) && IsEnoughIngredients( storeItem.craftRecipe );
    }
    
    public bool IsEnoughIngredients( CraftRecipeRef recipe )
    {
      // A null recipe never has enough ingredients.
      if ( recipe == null )
      {
        return false;
      }

      bool isEnoughIngredient = false;
      for ( int i = 0; i < _itemVendors.Count; i++ )
      {
        if ( _itemVendors[ i ].IsEnoughIngredientsForRecipe( recipe ) )
        {
          isEnoughIngredient = true;
          break;
        }
      }

      return isEnoughIngredient;
    }

    public bool CanBeCrafted( StoreItemRef storeItem )
    {
      if( storeItem.craftRecipe == null )
      {
        return false;
      }

      EntityRef itemRef = storeItem.item;
      bool itemCanBeCrafted = false;
      for ( int i = 0; i < _itemVendors.Count; i++ )
      {
        if ( _itemVendors[ i ].CanCraftItem( itemRef ) )
        {
          itemCanBeCrafted = true;
          break;
        }
      }

      return itemCanBeCrafted;
    }

    public long GetAmountOfIngredients( CraftRecipeRef recipe )
    {
      var ingredientCount = 0L;

      if ( recipe == null )
      {
        return ingredientCount;
      }

      for ( int i = 0; i < _itemVendors.Count; i++ )
      {
        // Every vendor's count is added, so ingredients held across several vendors combine.
        ingredientCount += _itemVendors[ i ].GetCountOfIngredients( recipe );
      }

      return ingredientCount;
    }

    public void ConsumeIngredients( CraftRecipeRef recipe )
    {
      for ( int i = 0; i < _itemVendors.Count; i++ )
      {
        // Unlike the first-match checks, every vendor is asked to consume its share of the recipe.
        _itemVendors[ i ].ConsumeIngredientByRecipe( recipe );
      }
    }

    public void Craft( StoreItemRef storeItem )
    {
      CraftRecipeRef recipe = storeItem.craftRecipe;

      // Gated on ingredient sufficiency alone; the crafted item is then added through the normal
      // add path with analytics and the Craft source.
      if ( IsEnoughIngredients( recipe ) )
      {
        ConsumeIngredients( recipe );

        AddStoreItemGeneric( storeItem, false, true, EventSource.Craft );
      }
    }

    public bool CanItemBeEquipped( string id, int inventoryIndex )
    {
      bool canBeEquipped = true;
      for ( int i = 0; i < _itemVendors.Count; i++ )
      {
        if ( !_itemVendors[ i ].CanItemBeEquipped( id, inventoryIndex ) )
        {
          canBeEquipped = false;
          break;
        }
      }
      return canBeEquipped;
    }

    public long GetCountableItemCount( string id )
    {
      long count = 0L;
      for ( int i = 0; i < _itemVendors.Count; i++ )
      {
        // Summed across all vendors; zero when none track the id.
        count += _itemVendors[ i ].GetCountableItemCount( id );
      }

      return count;
    }

    public void AddItemVendor( IItemVendor vendor )
    {
      _itemVendors.Add( vendor );
    }
  }
}
