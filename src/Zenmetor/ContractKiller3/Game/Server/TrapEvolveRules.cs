/*
 * Item vendor for traps: grants traps from store items through PlayRules and validates trap evolve
 * purchases. The id-based purchase check requires a trap the player already has at a nonzero
 * level, no purchase lock, a price equal to the evolve price for the chosen currency, and enough
 * trap copies for the evolve. Level and lock data come from PlayRules; crafting and countable
 * queries all answer false or zero.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
  public class TrapEvolveRules : IItemVendor
  {
    private IReference _reference;
    private GameState _gameState;
    private PlayRules _playRules;

    public TrapEvolveRules( IReference iReference, PlayRules playRules)
    {
      _reference = iReference;
      _playRules = playRules;
    }

    public void SetGameState(GameState gameState)
    {
      _gameState = gameState;
    }

    public bool AddStoreItem( StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride )
    {
      TrapRef trapRef = storeItem.item as TrapRef;

      if ( trapRef == null )
      {
        return false;
      }

      // Amount is narrowed to int before being passed on.
      _playRules.AddTrap( trapRef, ( int ) storeItem.amount );

      if( withAnalytic )
      {
        Env.gameAnalytics.ECO__ITEM_SOURCE( storeItem, eventSource, sourceOverride, null, null );
      }
     
      return true;
    }

    public bool CanAddItem(string id, string mainItemId = "")
    {
      EntityRef reference = _reference.Find<EntityRef>( id );
      if( reference is TrapRef )
      {
        return true;
      }

      return false;
    }

    public bool CanBuyItem( EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItem, bool shouldCheckLevel)
    {
      TrapRef itemExpected = buyingItem as TrapRef;

      if ( itemExpected == null )
      {
        return false;
      }

      if ( shouldCheckLevel && IsPurchaisingLocked( sItem ) )
      {
        return false;
      }

      return true;
    }

    public bool CanBuyItem(string storeItemId, string itemId, string mainItemId, string currency, long price, bool allowConversion, System.DateTime currentTime, TierCoefficientsRef coeffsRef)
    {
      StoreItemRef storeItem = _reference.Get<StoreItemRef>( storeItemId );
      TrapRef itemExpected = storeItem.item as TrapRef;

      if ( itemExpected == null )
      {
        return false;
      }

      int lvl = _playRules.GetTrapLevel( itemExpected );

      // A trap at level 0 cannot be evolved through this check.
      if ( lvl == 0 )
      {
        return false;
      }

      if ( itemExpected == null )
      {
        return false;
      }

      // Passing true here applies the purchase-lock check.
      if ( !CanBuyItem(storeItem.item, null, storeItem, true ) )
      {
        return false;
      }

      EvolveRef evolveRef = _playRules.GetEvolveRef( itemExpected );

      // Paying in the main price currency is matched against the main price, and any other
      // currency against the secondary price.
      long priceEv = evolveRef.GetMainPriceCurrency() == currency
        ? evolveRef.GetMainPrice()
        : evolveRef.GetSecondaryPrice();

      if (priceEv != price)
      {
        return false;
      }

      int countTrap = _playRules.GetTrapCount( itemExpected );

      // Requires at least the evolve's item count in owned copies, e.g. 4 needed and 3 owned
      // fails.
      if ( countTrap < evolveRef.Get_itemsCount() )
      {
        return false;
      }

      return true;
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

    public bool IsPurchaisingLocked(StoreItemRef sItem)
    {
      TrapRef itemExpected = sItem.item as TrapRef;
      if ( itemExpected == null )
      {
        return false;
      }

      int level = _playRules.GetPlayerLevel();
      string mainPriceCurrency = sItem.GetMainPriceCurrency();
      string secondaryPriceCurrency = sItem.GetSecondaryPriceCurrency();

      // Locked only when the main currency is locked and a secondary currency exists and is locked
      // too; with no secondary currency the item is never reported locked here.
      return _playRules.IsPurchaisingLocked( sItem, mainPriceCurrency, level ) &&
          string.IsNullOrEmpty( secondaryPriceCurrency ) == false &&
          _playRules.IsPurchaisingLocked( sItem, secondaryPriceCurrency, level );
    }

    public bool IsItemAvailable( EntityRef item )
    {
      return true;
    }

    public bool CanItemBeEquipped( string id, int inventoryIndex )
    {
      return true;
    }
  }
}
