/*
 * Converts CountableItemType values to and from their name strings and tests whether an id names
 * one of them.
 */
using System;

namespace Zenmetor.ContractKiller3.Model 
{
    public static class CountableItem
	{
		public static string id(CountableItemType itemType)
		{
			return itemType.ToString();
		}

		public static CountableItemType fromString(string str)
		{
			return (CountableItemType)EnumParseCache.Parse(typeof(CountableItemType), str);
		}

	    public static bool IsCountable(string itemId)
	    {
	        // Compares the id with each enum name in turn, case-sensitively; null or an unknown id
	        // returns false.
	        foreach (CountableItemType itemType in Enum.GetValues(typeof (CountableItemType)))
	        {
                if (CountableItem.id(itemType) == itemId)
                {
                    return true;
                }
	        }

	        return false;
	    }
	}
}
