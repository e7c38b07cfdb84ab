using System.Linq;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary> Also referred to as CraftPart</summary>
    public class CraftPartRef : EntityRef, IAlwaysAddableRef, IOverridableRef, ICountableRef, IFusedItemRef
    {
        public string icon_path;
        
        [LocalizableField]
        public string lid_part_category;

        private List<StoreItemRef> _linkedStoreItems;

        /// <summary>
        /// Fused value for drone.
        /// </summary>
        public long fusion_value_for_drone { get; set; }

        /// <summary>
        /// Fused value for drone weapon.
        /// </summary>
        public long fusion_value_for_drone_weapon { get; set; }

        /// <summary>
        /// Drops the cached store item list so the next read of linkedStoreItems rebuilds it from
        /// current reference data.
        /// </summary>
        public virtual void Refresh()
        {
            _linkedStoreItems = null; 
        }

        /// <summary>
        /// Caches result on first read.
        /// </summary>
        public List<StoreItemRef> linkedStoreItems
        {
            get
            {
                // Null means not built yet. An empty result is cached too, so a part used by no
                // recipe is not searched again.
                if (_linkedStoreItems == null)
                {
                    // get and cache all store items that can be crafted from this part
                    _linkedStoreItems = reference.GetAll<StoreItemRef>()
                        .Where(s => !string.IsNullOrEmpty(s.Get_recipe_id()) && reference.Get<CraftRecipeRef>(s.Get_recipe_id()).ingredients.Any(i => i.craftPartId == id)).ToList();
                }

                return _linkedStoreItems;
            }
        }

        /// <summary>
        /// Is this part refference to a weapon .
        /// Used for showing separate messages for weapon and robot parts.
        /// Call IsBodySkinPart if this method returns false.
        /// </summary>
        public bool IsWeaponPart()
        {
            // False when no store item crafted from this part holds a player weapon, including
            // when no recipe uses the part.
            return linkedStoreItems.Any(s => s.item is PlayerWeaponRef);
        }

        /// <summary>
        /// Is this part refference to body skin.
        /// Used for showing separate messages for body skin parts and all else (weapon,device etc.).
        /// Call IsWeaponPart if this method returns false.
        /// </summary>
        public bool IsBodySkinPart()
        {
            return linkedStoreItems.Any(s => s.item is PlayerBodySkinRef);
        }
    }
}
