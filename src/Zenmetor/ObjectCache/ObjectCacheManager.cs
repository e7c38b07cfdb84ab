/*
 * Provides one lazily created instance that maps each prefab GameObject to a single
 * CachedObject.Cache. The cache is built on the first request for a prefab, and the same cache
 * object is returned for every later request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ObjectCache
{
	/// <summary>
	/// One cache for each prefab.
	/// </summary>
	public class ObjectCacheManager
	{
		private static ObjectCacheManager _instance;

		public static ObjectCacheManager instance
		{
			get
			{
				// The instance is created on first access to the property.
				if (_instance == null)
					_instance = new ObjectCacheManager();
				return _instance;
			}
		}

		/// <summary>
		/// Keys are prefab references, so two different prefab objects get separate caches. Nothing
		/// here removes an entry.
		/// </summary>
		private readonly Dictionary<GameObject, CachedObject.Cache> _caches = new Dictionary<GameObject, CachedObject.Cache>();

		public CachedObject.Cache GetCache(GameObject prefab)
		{
			CachedObject.Cache cache;
			if (!_caches.TryGetValue(prefab, out cache))
			{
				cache = new CachedObject.Cache(prefab);
				_caches.Add(prefab, cache);
			}
			return cache;
		}
	}
}
