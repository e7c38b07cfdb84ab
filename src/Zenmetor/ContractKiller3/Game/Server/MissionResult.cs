/*
 * Collects one mission's outcome: the win flag, the armor damage taken and a count of consumed
 * items per id.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class MissionResult
	{
		public bool win;
        public List<Consumable> consumables = new List<Consumable>();
		public float armorSufferedDamage;

        public MissionResult()
        {
        }

		public void ItemConsumed( string itemId )
        {
            // Linear search by id: the first use of an id adds an entry and later uses increment
            // it, so consuming one id twice gives a single entry with count 2.
            Consumable consumable = consumables.Find(m => m.id.Equals(itemId));
			if ( consumable == null ) 
            {
                consumable = new Consumable();
                consumable.id = itemId;
				consumables.Add( consumable );
			}
            consumable.count++;
		}

        public void Clear()
        {
            // Clear leaves win unchanged.
            armorSufferedDamage = 0;
            consumables.Clear();
        }


        public class Consumable
        {            
            public string id;
            public int count;
        }
	}
}
