/*
 * Builds units without caching: every GetUnit call loads prefabs and instantiates a fresh unit,
 * and ReturnUnit destroys it. Guards are assembled from a carcass plus head, body and legs, taken
 * either from the mission's boss fields or from the appearance controller. Sentry guns and drones
 * load a single prefab chosen for their appearance tag and the navmesh of the mission's first
 * room. Init sets up the appearance controller, then loads a ragdoll prefab that depends on
 * whether the mission is synchronous PvP. The CacheUnits overloads and DebugOnGUI do nothing here.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
	public class UnitsPoolSimple : UnitsPool
	{
		private GameObject _enemiesRagdollPrefab;
		
		public override void Init(string navmesh_id, InternedString chapter_id, int differentAppearancesCount, IReference reference, Dictionary<InternedString, EnemyAppearanceRef> enemyAppearanceOverrides)
		{
			base.Init(navmesh_id, chapter_id, differentAppearancesCount, reference, enemyAppearanceOverrides);

			LoadEnemiesRagdollPrefab();
		}
		
		public override void CacheUnits(List<string> unitIds)
		{
		}
		
		public override void CacheUnits(List<string> unitIds, bool elite)
		{
		}
		
		public override void CacheUnits(Dictionary<bool, List<string>> unitIdsByElite)
		{
		}

		public override void ReturnUnit(Unit unit)
		{
			Object.Destroy(unit.gameObject);
		}

		public override void DebugOnGUI()
		{
		}
		
		/// <summary>
		/// Builds a unit from explicit carcass and skin paths rather than appearance data, and
		/// always uses the mission's elite flag. The cast requires the carcass to carry a
		/// BaseAIUnit.
		/// </summary>
		public Unit GetUnit(string id, string carcassPrefab, string skinPrefab, string weaponPrefab)
		{
			Object carcassObject = Load(carcassPrefab);

			BaseAIUnit unit = (BaseAIUnit)Instantiate(carcassObject, Load(skinPrefab));
			WarmUp.WarmUpAllMaterialsIn(unit.gameObject);
			
			var unitRef = Env.play.reference.Get<DefensiveUnitRef>(id);

			unit.InitByRef(unitRef, PrototypeGame.Mission.IsElite, weaponPrefab);
			return unit;
		}
		
		public override Unit GetUnit(string id)
		{
			return GetUnit(id, PrototypeGame.Mission.IsElite);
		}
		
		public override Unit GetUnit(string id, bool elite)
		{
			Object headPrefab = null;
			Object bodyPrefab = null;
			Object legsPrefab = null;
			Object carcassPrefab = null;
			
			var unitRef = Env.play.reference.Get<DefensiveUnitRef>(id);
			var unitTemplateRef = PrototypeGame.Mission.GetTemplateRef(unitRef, elite);
			// Sentry and drone prefabs are picked for the navmesh of the room in the mission's
			// first room wave set.
			var navmeshID = Env.play.reference.Get<RoomRef>(PrototypeGame.Mission.Ref.room_wave_sets[0].Room).nav_mesh;

			if(unitRef is GuardRef)
			{
				// Boss-typed guards use the mission's boss part paths when at least one is set; an
				// empty boss field leaves that slot null rather than falling back to the
				// appearance controller.
				if(unitTemplateRef.type != null && unitTemplateRef.type.Equals("Boss")
				   && (!string.IsNullOrEmpty(PrototypeGame.Mission.Ref.boss_body) 
				   || !string.IsNullOrEmpty(PrototypeGame.Mission.Ref.boss_head) 
				   || !string.IsNullOrEmpty(PrototypeGame.Mission.Ref.boss_legs)))
				{
					headPrefab = string.IsNullOrEmpty(PrototypeGame.Mission.Ref.boss_head) ? null : Load(PrototypeGame.Mission.Ref.boss_head);
					bodyPrefab = string.IsNullOrEmpty(PrototypeGame.Mission.Ref.boss_body) ? null : Load(PrototypeGame.Mission.Ref.boss_body);
					legsPrefab = string.IsNullOrEmpty(PrototypeGame.Mission.Ref.boss_legs) ? null : Load(PrototypeGame.Mission.Ref.boss_legs);
				}
				else
				{
					// Each call raises usage counts in the controller, so successive guards with
					// the same tag get varied parts.
					var bodyparts = _enemyAppearanceController.GetBodypartsForSetting(unitTemplateRef.enemy_appearance_tag, Env.play.reference);

					headPrefab = string.IsNullOrEmpty(bodyparts.Head) ? null : Load(bodyparts.Head);
					bodyPrefab = string.IsNullOrEmpty(bodyparts.Body) ? null : Load(bodyparts.Body);
					legsPrefab = string.IsNullOrEmpty(bodyparts.Legs) ? null : Load(bodyparts.Legs);
				}

				var carcassPrefabPath = unitTemplateRef.prefab_path;
				// Low-end quality appends _lowend to the carcass path, so a path P becomes
				// P_lowend.
				if(Env.qualitySettings.Quality.currentQuality.simplifiedAICollision)
				{
					carcassPrefabPath += "_lowend";
				}
				
				carcassPrefab = Load(carcassPrefabPath);
				
				// Only a warning is logged, and instantiation still proceeds.
				if(carcassPrefab == null || (headPrefab == null && bodyPrefab == null && legsPrefab == null))
				{
					Debug.LogWarning("No details for unit" + unitRef.id);
				}
			}
            else if (unitRef is SentryGunRef)
            {
				string sentryPrefabPath = RefUtils.GetSentryGunPrefabForSetting(unitTemplateRef.enemy_appearance_tag, navmeshID, Env.play.reference);
				carcassPrefab = Load(sentryPrefabPath);
            }
            else if (unitRef is DroneRef)
            {
            	string dronePrefabPath = RefUtils.GetDronePrefabForSetting(unitTemplateRef.enemy_appearance_tag, navmeshID, Env.play.reference);
            	carcassPrefab = Load(dronePrefabPath);
            }

			Unit unit;
			// Guards get part assembly; every other unit type uses the carcass prefab alone.
			if(unitRef is GuardRef)
			{
				unit = Instantiate(carcassPrefab, headPrefab, bodyPrefab, legsPrefab);
			} 
			else 
			{
				unit = Instantiate(carcassPrefab);
			}

			WarmUp.WarmUpAllMaterialsIn(unit.gameObject);
			
			unit.InitByRef(unitRef, elite);
			return unit;
		}

		/// <summary>
		/// Returns null until Init has loaded the prefab.
		/// </summary>
		public GameObject GetEnemiesRagdollPrefab()
		{
			return _enemiesRagdollPrefab;
		}
		
		private void LoadEnemiesRagdollPrefab()
		{
			if(PrototypeGame.Mission.IsSyncPVP)
			{
				_enemiesRagdollPrefab = Utils.Load("Units/Prefabs/RagDollPlayer") as GameObject;
			} 
			else 
			{
				_enemiesRagdollPrefab = Utils.Load("Units/Prefabs/RagDoll") as GameObject;
			}
		}

		private Unit LoadUnit(string path)
		{
			Object prefab = Load(path);
			return Instantiate(prefab);
		}

		private Unit LoadUnit(string pathCarcass, string pathHead, string pathBody, string pathLegs)
		{
			Object prefabCarcass = Load(pathCarcass);
			Object prefabHead = Load(pathHead);
			Object prefabBody = Load(pathBody);
			Object prefabLeg = Load(pathLegs);
			return Instantiate(prefabCarcass, prefabHead, prefabBody, prefabLeg);
		}
	}
}
