/*
 * Crafts a store item locally and then tells the server, and reports a recipe's total required
 * ingredient amount and how many of its ingredients the store holds.
 */
namespace Services
{
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.ContractKiller3.Game.Server;
	using System.Linq;

	public partial class Play
	{
		public void CraftItem(StoreItemRef item)
		{
			Env.store.Craft(item);
			Env.cgs.SendCmd_craftItem(new Zenmetor.ContractKiller3.Game.Server.Cmd_craftItem.Request.Parameters
			{
				itemId = item.id
			}, delegate
			{
			});
		}

		/// <summary>
		/// Adds the amounts of all ingredients: a recipe needing 2 of one part and 3 of another
		/// gives 5, and a recipe with no ingredients gives 0.
		/// </summary>
		public int GetSumIngedientsCount(CraftRecipeRef recipe)
		{
			return recipe.ingredients.Select(i => i.amount).Sum();
		}

		public long GetAvailableIngredientsCount(CraftRecipeRef recipe)
		{
			return Env.store.GetAmountOfIngredients(recipe);
		}
	}
}
