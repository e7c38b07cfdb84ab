/*
 * Keeps pre-built guard and sentry gun units per unit id so a mission can reuse them instead of
 * instantiating new ones. CacheUnits counts how many of each cacheable id a list asks for and
 * builds only the shortfall through the base pool. GetUnit hands out a free cached unit whose
 * elite flag matches; on a miss, it builds one through the base pool and adds it to the cache.
 * ReturnUnit marks a cached unit free and hides it, while units the cache does not hold go to the
 * base pool, which destroys them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
	public class MissionUnitsPool: UnitsPoolSimple
	{
		/// <summary>
		/// Wraps one pooled unit; isBusy tracks whether it is handed out, and its GameObject is
		/// inactive while it is free.
		/// </summary>
		private class CachedUnit
		{
			public CachedUnit(Unit u, bool elite)
			{
				isBusy = false;
				isElite = elite;
				unit = u;
				unit.gameObject.SetActive(false);	// NOTE but not child renderer objects, such as bottom circle abovehead
			}

			public Unit unit { get; private set; }
			public bool isBusy { get; private set; }
			public bool isElite { get; private set; }

			public Unit GetUnit()
			{			
				isBusy = true;
				unit.gameObject.SetActive(true);	// NOTE but not child renderer objects, such as bottom circle abovehead
				return unit;
			}
			
			public void ReturnUnit()
			{
				isBusy = false;
				unit.Deactivate();
				unit.gameObject.SetActive(false);	// NOTE but not child renderer objects, such as bottom circle abovehead
				unit.transform.parent = null; //detach the unit prefab from parents for future GameObject cloning
			}
		}

		
		/// <summary>
		/// Counts GetUnit calls that found no free matching unit; DebugOnGUI shows the total.
		/// </summary>
		public int _cacheMisses;

		/// <summary>
		/// Maps each unit id to every unit built for it, busy or free, elite or not.
		/// </summary>
		private Dictionary<string, List<CachedUnit>> _units;
		
		public MissionUnitsPool()
		{
		}

		public override void CacheUnits(List<string> unitIds)
		{
			// Applies the current mission's elite flag to all ids.
			CacheUnits(unitIds, PrototypeGame.Mission.IsElite);
		}

		public override void CacheUnits(Dictionary<bool, List<string>> unitIdsByElite)
		{
			foreach(var kvp in unitIdsByElite)
			{
				CacheUnits(kvp.Value, kvp.Key);
			}
		}

		/// <summary>
		/// Creates only the difference between the needed count and the units already cached for
		/// the id, so repeat calls top up rather than duplicate. Example: ids [g1, g1, g1] with two
		/// g1 already cached builds one more. The existing count includes busy units and units of
		/// the other elite flag.
		/// </summary>
		public override void CacheUnits(List<string> unitIds, bool elite)
		{			
			if (_units == null)
			{
				_units = new Dictionary<string, List<CachedUnit>>(4);
			}

			var dictOfNumbers = CalculateKeysList(unitIds);
			foreach(var id in dictOfNumbers.Keys)
			{
				List<CachedUnit> cachedUnits = null;
				if(!_units.TryGetValue(id, out cachedUnits))
				{
					cachedUnits = new List<CachedUnit>();
					_units.Add(id, cachedUnits);
				}

				var unitsToCreateCount = dictOfNumbers[id] - cachedUnits.Count;

				if(unitsToCreateCount > 0) 
				{
					for(int i=0; i<unitsToCreateCount; i++)
					{
						var unit = base.GetUnit(id, elite);
						
						cachedUnits.Add(new CachedUnit(unit, elite));
					}
				}
			}

		}
		
		/// <summary>
		/// Searches every id list for this exact unit by reference; a unit found in none of them
		/// goes to the base pool.
		/// </summary>
		public override void ReturnUnit(Unit unit)
		{
			foreach(var list in _units.Values)
			{
				var cachedUnit = list.Find(delegate(CachedUnit u) { return u.unit == unit; });
				if(cachedUnit != null)
				{
					cachedUnit.ReturnUnit();
					return;
				}
			}
			
			base.ReturnUnit(unit);
		}
		
		public override Unit GetUnit(string id)
		{
			return GetUnit(id, PrototypeGame.Mission.IsElite);
		}
		
		public override Unit GetUnit(string id, bool elite)
		{
			List<CachedUnit> cachedUnits = null;
			if(_units != null && _units.TryGetValue(id, out cachedUnits))
			{
				// A free unit must also match the elite flag; a free unit of the other flag counts
				// as a miss.
				var cachedUnit = cachedUnits.Find(delegate(CachedUnit un) { return !un.isBusy && un.isElite == elite; });
				if(cachedUnit != null)
				{
					return cachedUnit.GetUnit();
				}
			}
						
			_cacheMisses++;
			
			// On a miss, _units is created here if CacheUnits has not run yet.
			if (_units == null)
			{
				_units = new Dictionary<string, List<CachedUnit>>(4);
			}
			List<CachedUnit> cachedUnitsUpd = null;
			if(!_units.TryGetValue(id, out cachedUnitsUpd)) 
			{
				cachedUnitsUpd = new List<CachedUnit>();
				_units.Add(id, cachedUnitsUpd);
			}
			
			// The new unit joins the cache, so returning it later keeps it for reuse instead of
			// destroying it.
			Unit unit = base.GetUnit(id, elite);
			
			var newCachedUnit = new CachedUnit(unit, elite);
			cachedUnitsUpd.Add(newCachedUnit);
			
			return newCachedUnit.GetUnit();
		}

		public override void DebugOnGUI()
		{
			GUILayout.BeginArea(new Rect(2*Screen.width*0.135f, 2, Screen.width*0.25f, Screen.height));
			if(_units != null)
			{
				foreach(var key in _units.Keys)
				{
					List<CachedUnit> units = _units[key];
					int freeUnits = units.FindAll(delegate(CachedUnit u) { return !u.isBusy; }).Count;
					GUILayout.Label(key + " free: "+ freeUnits + " of "+ units.Count);
				}
			} 
			else
			{
				GUILayout.Label("no units cache at all!");
			}
			
			GUILayout.Label("Cache misses: " + _cacheMisses);
			GUILayout.EndArea();
		}
		
		/// <summary>
		/// Counts occurrences of each cacheable id and skips ids that are neither guards nor sentry
		/// guns. Example: [g1, d1, g1] gives g1 → 2 when d1 is a drone.
		/// </summary>
		private Dictionary<string, int> CalculateKeysList(List<string> unitIds)
		{
			// unitRef ids from sequence => number of units in sequence
			var dictOfUnitRefNumbers = new Dictionary<string, int>();

			foreach(string id in unitIds)
			{
				var unitRef = Env.play.reference.Get<DefensiveUnitRef>(id);
				
				if(! IsCacheable(unitRef))
				{
					continue;
				}
				
				if(!dictOfUnitRefNumbers.ContainsKey(id))
				{
					dictOfUnitRefNumbers.Add(id, 1);
				}
				else
				{
					dictOfUnitRefNumbers[id] += 1;
				}
			}

			return dictOfUnitRefNumbers;
		}
		
		private bool IsCacheable(DefensiveUnitRef unitRef)
		{
			return unitRef is GuardRef || unitRef is SentryGunRef;
		}
	}
}
