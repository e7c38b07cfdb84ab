/*
 * Resolves store items and entities to the weapon, body skin or clan war field they stand for, and
 * finds a store item for a missing recipe ingredient. An entity of the wanted type is returned as
 * is. A craft part resolves to the first linked store item whose item has that type. Anything else
 * gives null.
 */
namespace Services
{
	using System.Linq;
	using Zenmetor.StringInterning;
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;
	
	
	public partial class Play : Service, IUserLevelProvider, Zenmetor.ContractKiller3.Game.Server.IClanInventoryListener, Zenmetor.ContractKiller3.Game.Server.IPlayRulesCallbackReceiver
	{
		
		public PlayerWeaponRef GetRelatedWeapon(StoreItemRef storeItem)
		{
			return GetRelatedWeapon(storeItem.item);
		}
		
		
		public PlayerWeaponRef GetRelatedWeapon(EntityRef item)
		{
			if (item is PlayerWeaponRef)
			{
				return (item as PlayerWeaponRef);
			}
			else if (item is CraftPartRef)
			{
				// Linked store items are scanned in order, so a part linked to several weapons
				// resolves to the first; FirstOrDefault gives null when none match.
				return (item as CraftPartRef).linkedStoreItems.Select(s =>s.item).FirstOrDefault(i => i is PlayerWeaponRef) as PlayerWeaponRef;
			}
			return null;
		}
		
		
		public PlayerBodySkinRef GetRelatedBodySkin(StoreItemRef storeItem)
		{
			return GetRelatedBodySkin(storeItem.item);
		}
		
		
		public PlayerBodySkinRef GetRelatedBodySkin(EntityRef item)
		{
			if (item is PlayerBodySkinRef)
			{
				return (item as PlayerBodySkinRef);
			}
			else if (item is CraftPartRef)
			{
				return (item as CraftPartRef).linkedStoreItems.Select(s =>s.item).FirstOrDefault(i => i is PlayerBodySkinRef) as PlayerBodySkinRef;
			}
			return null;
		}

		public ClanWarFieldRef GetRelatedClanWarField(StoreItemRef storeItem)
		{
			return GetRelatedClanWarField(storeItem.item);
		}

		public ClanWarFieldRef GetRelatedClanWarField(EntityRef item)
		{
			if (item is ClanWarFieldRef)
			{
				return (item as ClanWarFieldRef);
			}
			else if (item is CraftPartRef)
			{
				return (item as CraftPartRef).linkedStoreItems.Select(s => s.item).FirstOrDefault(i => i is ClanWarFieldRef) as ClanWarFieldRef;
			}
			return null;
		}

		public StoreItemRef GetStoreItemWithNeededPart(CraftRecipeRef recipe)
		{
			var inv = rules.gameState.Inventory;
			// Picks the first ingredient whose inventory count is below its required amount. With
			// part A needing 3 and holding 3, and part B needing 2 and holding 1, B is chosen. If
			// every ingredient is satisfied, the result is null.
			var neededPart = recipe.ingredients.FirstOrDefault(i => inv.GetCountableItemCount(i.craftPartId) < i.amount);
			if (neededPart != null)
			{
				return GetStoreItemFor(neededPart.craftPartId);
			}
			return null;
		}
	}
}
