using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The bullet trails of all weapons: one pool for each trail prefab, a hidden trail reused
	/// before a new one is made, and every shown trail faded each frame.
	/// </summary>
	public class BulletTrailManager : MonoBehaviour
	{
		private static BulletTrailManager _instance;

		private readonly Dictionary<GameObject, List<BulletTrail>> _pools = new Dictionary<GameObject, List<BulletTrail>>();

		public static BulletTrailManager instance
		{
			get
			{
				if (_instance == null)
					_instance = new GameObject("BulletTrailManager").AddComponent<BulletTrailManager>();
				return _instance;
			}
		}

		public BulletTrail GetBulletTrail(GameObject prefab)
		{
			if (prefab == null)
				return null;
			List<BulletTrail> pool;
			if (!_pools.TryGetValue(prefab, out pool))
			{
				pool = new List<BulletTrail>();
				_pools.Add(prefab, pool);
			}
			pool.RemoveAll(trail => trail == null);
			foreach (var trail in pool)
			{
				if (!trail.gameObject.activeSelf)
					return trail;
			}
			var created = (Instantiate(prefab) as GameObject).GetComponent<BulletTrail>();
			if (created == null)
				return null;
			created.transform.parent = transform;
			created.Hide();
			pool.Add(created);
			return created;
		}

		private void Update()
		{
			foreach (var pool in _pools.Values)
			{
				foreach (var trail in pool)
				{
					if (trail != null && trail.gameObject.activeSelf)
						trail.DoUpdate();
				}
			}
		}

		private void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}
	}
}
