/*
 * Store and crafting rules for items. The vendor checks whether an item can be added, bought,
 * crafted or equipped, counts and consumes recipe ingredients, and adds bought store items.
 */
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public interface IItemVendor
	{
		bool AddStoreItem(StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride = null);

		bool CanAddItem(string id, string mainItemId);

		bool CanBuyItem(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItem, bool shouldCheckLevel);

		/// <summary>
		/// This overload works from raw ids, price, currency and current time instead of refs, with
		/// a flag that allows currency conversion.
		/// </summary>
		bool CanBuyItem(string storeItemId, string itemId, string mainItemId, string currency, long price, bool allowConversion, DateTime currentTime, TierCoefficientsRef coeffsRef);

		bool CanCraftItem(EntityRef itemRef);

		bool IsEnoughIngredientsForRecipe(CraftRecipeRef recipe);

		void ConsumeIngredientByRecipe(CraftRecipeRef recipe);

		long GetCountOfIngredients(CraftRecipeRef recipe);

		long GetCountableItemCount(string id);

		bool IsPurchaisingLocked(StoreItemRef item);

		bool IsItemAvailable(EntityRef item);

		bool CanItemBeEquipped(string id, int inventoryIndex);
	}
}
