/*
 * Object pool for endless missions that groups defensive units by enemy class. CacheUnits records
 * the first cached unit id for each class. GetUnit then takes the pooled object of that id for any
 * requested unit of the same class and re-initialises it from the requested unit's reference. A
 * unit below the mode's enemy level is boosted to that level.
 */
using System.Collections.Generic;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3 {

	public class EndlessMissionUnitsPool : MissionUnitsPool {
		private Dictionary<string, string> _cachedDefensiveUnitsByEnemyClass = new Dictionary<string, string>();

		public override void CacheUnits(List<string> unitIds, bool elite){
			base.CacheUnits (unitIds, elite);

			foreach( var unitId in unitIds ) {
				// ContainsValue scans the whole dictionary, and it skips ids already stored for
				// some class.
				if (_cachedDefensiveUnitsByEnemyClass.ContainsValue (unitId)) {
					continue;
				}
				var unitRef = Env.play.reference.Get<DefensiveUnitRef>((Zenmetor.StringInterning.InternedString)unitId);

				// The first id seen for an enemy class wins; later ids of the same class are not
				// stored.
				if (_cachedDefensiveUnitsByEnemyClass.ContainsKey((string)unitRef.template_ref.enemyClass)){
					continue;
				}

				_cachedDefensiveUnitsByEnemyClass.Add((string)unitRef.template_ref.enemyClass, unitId);
			}
		}

		public override Unit GetUnit(string id){
			return GetUnit(id, PrototypeGame.Mission.IsElite);
		}

		public override Unit GetUnit(string id, bool elite) {
			var unitRef = Env.play.reference.Get<DefensiveUnitRef>((Zenmetor.StringInterning.InternedString)id);
			
			var unitId = string.Empty;

			// If the requested unit's class was never cached, the requested id itself is used.
			if (!_cachedDefensiveUnitsByEnemyClass.TryGetValue((string)unitRef.template_ref.enemyClass, out unitId)){
				unitId = id;
			}

			var unit = base.GetUnit(unitId, elite);

			// Stats come from the requested unit's reference, even when the pooled object belongs
			// to another id of the same class.
			unit.InitByRef(unitRef, elite);

			// Example: with enemy level 10, a level 7 unit gets level 10 and the boost factor for
			// both damage and health; a level 12 unit is left as it is.
			if (unit.Level < GameplayController.EndlessModeController.EnemyLevel) {
				unit.InitMetadata(new UnitMetaData {
					DamageFactor = GameplayController.EndlessModeController.EnemyBoostFactor,
					HealthFactor = GameplayController.EndlessModeController.EnemyBoostFactor,
					Level = GameplayController.EndlessModeController.EnemyLevel
				});
			}
			return unit;
		}
	}
}
