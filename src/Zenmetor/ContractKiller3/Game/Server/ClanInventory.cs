/*
 * Request bodies for clan inventory calls: adding an amount of an item, crafting an item by id,
 * and equipping a base map together with a string-to-string defenders map.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ClanInventoryAddItemBody
    {
        public string itemId;
        public long amount;
    }


    [Serializable]
    public class ClanInventoryCraftItemBody
    {
        public string itemId;
    }
    
    
    [Serializable]
    public class ClanInventoryEquipMapBody
    {
        public string equippedMapId;
        public Dictionary<string, string> defenders;
    }
}
