using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ObjectCache
{
	/// <summary>
	/// An instance kept for reuse: taken from its prefab's cache, given back by Release (hidden
	/// until it is taken again), so effects and ragdolls are not built anew each time.
	/// </summary>
	public class CachedObject : MonoBehaviour
	{
		/// <summary>
		/// The instances of one prefab; an instance is made only when none is free.
		/// </summary>
		public class Cache
		{
			private readonly GameObject _prefab;
			private readonly Stack<CachedObject> _free = new Stack<CachedObject>();

			public Cache(GameObject prefab)
			{
				_prefab = prefab;
			}

			/// <summary>
			/// A free instance, still hidden, for the caller to place and show.
			/// </summary>
			public CachedObject RetainObject()
			{
				while (_free.Count > 0)
				{
					var free = _free.Pop();
					if (free != null)
						return free;
				}
				var instance = Object.Instantiate(_prefab) as GameObject;
				instance.SetActive(false);
				var cached = instance.GetComponent<CachedObject>();
				if (cached == null)
					cached = instance.AddComponent<CachedObject>();
				cached._cache = this;
				return cached;
			}

			public CachedObject Activate()
			{
				var cached = RetainObject();
				cached.gameObject.SetActive(true);
				return cached;
			}

			internal void Return(CachedObject cached)
			{
				if (!_free.Contains(cached))
					_free.Push(cached);
			}
		}

		private Cache _cache;

		public void Release()
		{
			gameObject.SetActive(false);
			if (_cache != null)
				_cache.Return(this);
		}
	}
}
