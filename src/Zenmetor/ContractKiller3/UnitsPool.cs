/*
 * Abstract base for unit pools. It owns the appearance controller that subclasses query for body
 * part paths and declares the caching, fetching and returning operations. It also provides helpers
 * that load prefabs and build units. The multi-prefab Instantiate overloads clone a carcass
 * prefab, graft part prefabs onto its skeleton with BonesReplacer and destroy the temporary part
 * copies. When the carcass has a CharacterRealLightSetup, they also collect skinned mesh materials
 * into it before calling its Init.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
	public abstract class UnitsPool
	{
		/// <summary>
		/// Created along with the pool; Init must run before subclasses ask it for parts.
		/// </summary>
		protected EnemyAppearanceController _enemyAppearanceController = new EnemyAppearanceController();

		public virtual void Init(string navmesh_id, InternedString chapter_id, int differentAppearancesCount, IReference reference, Dictionary<InternedString, EnemyAppearanceRef> enemyAppearanceOverrides)
		{
			_enemyAppearanceController.Init(navmesh_id, chapter_id, differentAppearancesCount, reference, enemyAppearanceOverrides);
		}

		public abstract void CacheUnits(List<string> unitIds);
		public abstract void CacheUnits(List<string> unitIds, bool elite);
		public abstract void CacheUnits(Dictionary<bool, List<string>> unitIdsByElite);

		public abstract Unit GetUnit(string id);
		public abstract Unit GetUnit(string id, bool elite);

		public abstract void ReturnUnit(Unit unit);

		public abstract void DebugOnGUI();

		protected Object Load(string path)
		{
			Object prefab = Utils.Load(path);
			return prefab;
		}

		protected Unit Instantiate(Object prefab)
		{
			// Returns the clone's Unit component.
			var go = Object.Instantiate(prefab) as GameObject;
			var unit = go.GetComponent<Unit>();
			return unit;
		}

        protected Unit Instantiate(Object prefabCarcass, Object prefabModel)
        {
            var carcassGO = Object.Instantiate(prefabCarcass) as GameObject;
            var bodypartsPlaceholderGo = Object.Instantiate(prefabModel) as GameObject;
			// Passes the carcass's bone map so the model's parts bind to the carcass skeleton; the
			// model copy is destroyed once its parts are moved.
			BonesReplacer.ReplaceBones(bodypartsPlaceholderGo, carcassGO, BonesReplacer.GetBonesMap(carcassGO));

			var realLight = carcassGO.GetComponent<CharacterRealLightSetup>();
			if(realLight != null)
			{
				foreach(var renderer in carcassGO.GetComponentsInChildren<SkinnedMeshRenderer>(true))
				{
					if(realLight != null)
					{
						LangUtils.AddArray(realLight.RealLightsMaterials, renderer.sharedMaterials);
					}
				}
				if(realLight != null)
				{
					realLight.Init();
				}
			}

			Object.Destroy(bodypartsPlaceholderGo);
			
            var unit = carcassGO.GetComponent<Unit>();
			return unit;
        }

		protected Unit Instantiate(Object prefabCarcass, Object prefabHead, Object prefabBody, Object prefabLeg)
		{
            var carcassGO = Object.Instantiate(prefabCarcass) as GameObject;

			// Builds the bone map once and reuses it for all three parts.
			var bonesMap = BonesReplacer.GetBonesMap(carcassGO);

			// Each part is optional; a null prefab skips that slot.
			if(prefabHead != null)
			{
	            var head = Object.Instantiate(prefabHead) as GameObject;
            	BonesReplacer.ReplaceBones(head, carcassGO, bonesMap);
				Object.Destroy(head);
			}

			if(prefabBody != null)
			{
	            var body = Object.Instantiate(prefabBody) as GameObject;
    	        BonesReplacer.ReplaceBones(body, carcassGO, bonesMap);
				Object.Destroy(body);
			}

			if(prefabLeg != null)
			{
	            var legs = Object.Instantiate(prefabLeg) as GameObject;
    	        BonesReplacer.ReplaceBones(legs, carcassGO, bonesMap);
				Object.Destroy(legs);
			}

			var realLight = carcassGO.GetComponent<CharacterRealLightSetup>();
			if(realLight != null)
			{
				foreach(var renderer in carcassGO.GetComponentsInChildren<SkinnedMeshRenderer>(true))
				{
					// Only renderers with a shared material add their material arrays, and all are
					// collected before realLight.Init runs.
					if(renderer.sharedMaterial != null)
					{
						LangUtils.AddArray(realLight.RealLightsMaterials, renderer.sharedMaterials);
					}
				}

				realLight.Init();
			}

            var unit = carcassGO.GetComponent<Unit>();

			return unit;
		}
	}
}
