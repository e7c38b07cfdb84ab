/*
 * Base weapon behaviour: it resolves hit surfaces, spawns pooled hit effects, reduces raycast hits
 * to one per destructible, and forwards damage. Start replaces the hitEffects prefabs with caches
 * from ObjectCacheManager, indexed by surface type. ProcessHit finds the surface and Hitable for a
 * collider. Damage passes the damage through the virtual ModifyDamage before the destructible
 * receives it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.ObjectCache;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class Weapon : MonoBehaviour, IWeapon
	{
		public GameObject[] hitEffects;
	    private CachedObject.Cache[] _hitEffectsCache;

		protected DamageDescription _damage;
		
		public virtual float GetScoreMultiplier() { return 1.0f; }

		public bool silenced { get; protected set; }
        public bool isCorpseGenerated { get { return true; } }

		// Properties
		public Transform transform { get; private set; }
		public object owner { get; set; }
		public float impactForceFactor { get
			{
				// Maps damage from 23 to 240 onto a push factor from 0.5 to 1.0. For example,
				// damage 131.5 gives 108.5/434 + 0.5 = 0.75.
				return (Mathf.Clamp(_damage.damage, 23f, 240f) - 23f) / 434f + 0.5f ; 
			} }

		protected virtual void Awake()
		{
			transform = base.transform;
		}

	    protected virtual void Start()
	    {
	        CacheHitEffects();
	    }

	    private void CacheHitEffects()
	    {
	        if(hitEffects == null)
	            return;

	        var cacheManager = ObjectCacheManager.instance;
	        int hitEffectsCount = hitEffects.Length;
	        if(hitEffectsCount != 0)
	        {
	            _hitEffectsCache = new CachedObject.Cache[hitEffectsCount];
	            // Cache i serves the surface type whose value is i; see GetHitEffect.
	            for(int i = 0; i != hitEffectsCount; ++ i)
	                _hitEffectsCache[i] = cacheManager.GetCache(hitEffects[i]);
	        }

	        // Prefab references are dropped after caching, so a repeated call returns early and
	        // hasHitEffects depends only on the cache.
	        hitEffects = null;
	    }

        protected virtual void OnDestroy()
        {
        }

		// Utility functions
		protected virtual Hitable ProcessHit(Collider collider, Vector3 point, Vector3 normal, bool withHitEffect)
		{
			// Stone is used when neither the material nor a Hitable supplies a surface.
			Hitable.SurfaceType surfaceType = Hitable.SurfaceType.Stone;
			Hitable hitable = null;
            var isSurfaceTypeCacheValid = false;

			if (collider != null)
			{
			    if(collider.sharedMaterial != null)
			    {
			        // get surface type from material
			        try
			        {
				        // The physics material's name is parsed as a SurfaceType; a name that does
				        // not match throws and falls through to the Hitable lookup. When parsing
				        // succeeds, no Hitable is looked up and the method returns null.
				        surfaceType = (Hitable.SurfaceType) Enum.Parse(typeof (Hitable.SurfaceType), collider.sharedMaterial.name);
                        isSurfaceTypeCacheValid = true; // if it's corrupted it will throw the exception
			        }
			        catch {}

					
				}

				if(!isSurfaceTypeCacheValid)
				{
					// get surface from Hitable
					hitable = collider.GetComponent<Hitable>();
					// Falls back to the Hitable on the collider's attached rigidbody.
					if (hitable == null && collider.attachedRigidbody)
					{
						hitable = collider.attachedRigidbody.GetComponent<Hitable>();
					}

					if (hitable != null)
						surfaceType = hitable.GetSurfaceType();
				}
			}
			
			if (hasHitEffects && withHitEffect)
			{
				var hitEffect = GetHitEffect(surfaceType);
				if (hitEffect != null)
					hitEffect.Activate(point, normal);
			}

            return hitable;
		}

		protected RaycastHit[] GetAffectedElements(RaycastHit[] hits)
		{
			// Hits are keyed by destructible, so several colliders of one object count once. The
			// first hit seen is kept unless a later one lands on an AI's head Hitable.
			var affectedDestructibles = new Dictionary<Destructible.Destructible, RaycastHit>();

            for(int i = 0; i < hits.Length; ++ i)
			{
                var hitable = hits[i].collider.GetComponent<Hitable>();
                if (hitable == null && hits[i].collider.attachedRigidbody)
                {
                    hitable = hits[i].collider.attachedRigidbody.GetComponent<Hitable>();
                }

			    if (hitable != null && hitable.destructible != null)
				{

                    if (!affectedDestructibles.ContainsKey(hitable.destructible))
                    {
                        affectedDestructibles.Add(hitable.destructible, hits[i]);
                    }
                    // for ai enemies we can hit multiple hitables -> need headshot stuff
                    else if (hitable.destructible is AIDestructible
                        && (hitable.destructible as AIDestructible).HeadHitable == hitable)
                    {
                        // most important: headshot to map
                        affectedDestructibles.Remove(hitable.destructible);
                        // Replaces the entry so that the headshot hit is the one returned.
                        affectedDestructibles.Add(hitable.destructible, hits[i]);
                    }
                }
			}

			return affectedDestructibles.Values.ToArray();
		}
		
		protected virtual DamageDescription ModifyDamage(DamageDescription damage, float distance)
		{
			return damage;
		}

		protected virtual DamageResult Damage(Hitable hitable, float distance, Vector3 hitPoint)
		{
			// The modified damage is stored back into _damage and is what the destructible
			// receives.
			_damage = ModifyDamage(_damage, distance);
			return hitable.destructible.ReceiveDamage(this, _damage, hitable);
		}

	    protected bool hasHitEffects { get { return _hitEffectsCache != null; } }
        protected HitEffect GetHitEffect(Hitable.SurfaceType surfaceType)
        {
            // Custom7 surfaces get no effect.
            if (surfaceType == Hitable.SurfaceType.Custom7)
                return null;
            var index = (int)surfaceType;
            // Surface values past the last cache fall back to cache 0. For example, with 3 caches,
            // surface value 5 uses the first cache.
            return _hitEffectsCache[index >= _hitEffectsCache.Length ? 0 : index].RetainObject() as HitEffect;
        }
	}
}
