using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Crafting recipe.
    /// </summary>
    public class CraftRecipeRef : EntityRef, IOverridableRef
    {
        /// <summary>
        /// Converted list of <see cref="Ingredient"/>.
        /// </summary>
        [ConvertedList(typeof(Ingredient))]
        public string convertedList;

        /// <summary>
        /// List of needed ingredients for a recipe.
        /// </summary>
        public List<Ingredient> ingredients = new List<Ingredient>();

        public void Refresh()
        {
            // Takes the override for convertedList when one exists, otherwise the configured
            // string, and replaces the previous ingredient list.
            ingredients = RefUtils.ReadAll<Ingredient>(this.GetOverrideOrDefault("convertedList", convertedList));
            // The lookup result is discarded; each ingredient part id only passes through the
            // reference lookup.
            ingredients.ForEach(i => reference.Get<CraftPartRef>(i.craftPartId));
        }
        
        /// <summary>
        /// Recipe ingredients. Stores craft part id and amount needed for crafting.
        /// </summary>
        public class Ingredient
        {
            public string craftPartId;
            public int amount;
        }
    }
}
