/*
 * Shows shots as pooled instances of a prefab. Init creates five inactive copies. DrawTracer takes
 * the first pooled copy, or makes a new one when the pool is empty, then places it facing the
 * direction and activates it. A coroutine returns it to the pool after TimeToLive, deactivates it
 * and resets its particle systems. Distance is ignored, and HideTracer does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class WeaponShotEffectInstanced : WeaponShotEffect
	{
		private const int EFFECT_CACHE_COUNT = 5;
		
		List<GameObject> _pool = new List<GameObject>();
		
		public GameObject	EffectPrefab;
		public float		TimeToLive;

        /// <summary>
        /// The parameter hides the field, so the lifetime in force when DrawTracer ran is the one
        /// used.
        /// </summary>
        IEnumerator ReclaimEffect(GameObject obj, float TimeToLive)
		{
			yield return new WaitForSeconds(TimeToLive);

			// The object is back in the pool before it is deactivated and reset; this all runs in
			// one step, so no draw comes in between.
			_pool.Add(obj);
			ParticleSystem[] systems = obj.GetComponentsInChildren<ParticleSystem>();
			
			obj.SetActive(false);
			
			for (int i = 0; i < systems.Length; i++)
			{
				systems [i].Clear();
				systems [i].time = 0;	
			}		
		}
		
		public override void Init(float projectileSpeed)
		{
			// Each call to Init adds five more copies to the pool.
			for(int i =0; i < EFFECT_CACHE_COUNT; i++)
			{
				GameObject obj = Instantiate(EffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				obj.SetActive(false);
				_pool.Add(obj);
			}
		}

		public override void DrawTracer (Vector3 position, Vector3 direction, float distance)
		{
			GameObject obj = null;
			if (_pool.Count == 0)
			{
				obj = Instantiate(EffectPrefab, position, Quaternion.LookRotation(direction)) as GameObject;
			}
			else
			{
				obj = _pool[0];
				_pool.RemoveAt(0);
			}
			obj.SetActive(true);
			
			obj.transform.position = position;
			obj.transform.rotation = Quaternion.LookRotation(direction);
			
			StartCoroutine(ReclaimEffect(obj, TimeToLive));
		}

		public override void HideTracer ()
		{
		}
	}
}
