/*
 * Draws each shot as one projectile particle and one trail particle. Their emitters come from
 * ParticleEffectManager, one for each prefab, and a missing prefab turns off that part. The
 * projectile particle moves at the projectile speed. Its lifetime ends when its leading edge would
 * reach the shot distance. The trail particle takes the emitter's minimum lifetime and a speed
 * derived from TracerMaxRange and TrailSpeed. HideTracer sets the size in both emitters' particle
 * settings to zero.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class WeaponShotEffectParticles : WeaponShotEffect
	{	
		private const float TracerMaxRange = 100.0f;
		public GameObject ProjectileEffectPrefab;
        public GameObject TrailEffectPrefab;
        public float TrailSpeed = 60.0f;

		private   ParticleEmitter _projectileEffect;
		private   ParticleEmitter _trailEffect;
		private	  float _projectileSpeed;
        /// <summary>
        /// Inverse of TrailSpeed, set in Init; a TrailSpeed of zero makes it infinite.
        /// </summary>
        private float _invProjectileTrailSpeed;

        public override void Init(float projectileSpeed)
        {
			_projectileSpeed        = projectileSpeed;			

            if (ProjectileEffectPrefab != null)
            {
                _projectileEffect = ParticleEffectManager.instance.GetParticleEmitter(ProjectileEffectPrefab);
            }
            else
            {
                _projectileEffect = null;
            }

            if (TrailEffectPrefab != null)
            {
                _trailEffect = ParticleEffectManager.instance.GetParticleEmitter(TrailEffectPrefab);
            }
            else
            {
                _trailEffect = null;
            }

            _invProjectileTrailSpeed = 1.0f / TrailSpeed;
		}		

		public override void DrawTracer (Vector3 position, Vector3 direction, float distance)
		{
            // ReferenceEquals tests for a plain null reference and bypasses UnityEngine.Object's
            // overloaded equality.
            if (!object.ReferenceEquals(_projectileEffect, null))
            {
				// Lifetime is the distance left after the particle's length, divided by speed.
				// With distance 50, length 2 and speed 150, dt = 48/150 = 0.32 s.
				var dt = (distance - _projectileEffect.particleLength) / _projectileSpeed;
				
                _projectileEffect.particle.position = position;
                _projectileEffect.particle.velocity = direction * _projectileSpeed;
                _projectileEffect.particle.size     = _projectileEffect.minSize;
                _projectileEffect.particle.color    = _projectileEffect.color;
				
                _projectileEffect.particle.lifetime = 
					_projectileEffect.particle.startLifetime = dt;
				
				_projectileEffect.Emit();					
            }

            if (!object.ReferenceEquals(_trailEffect, null))
            {
                float t = _trailEffect.minLifetime;
                // Speed is (TracerMaxRange - t/TrailSpeed)/TrailSpeed. With TrailSpeed 60 and t
                // 0.5, that is (100 - 0.0083)/60, about 1.667 along the direction.
                _trailEffect.particle.velocity = direction * (TracerMaxRange - t * _invProjectileTrailSpeed) * _invProjectileTrailSpeed;
                _trailEffect.particle.size = _trailEffect.minSize;
                _trailEffect.particle.position = position;
                _trailEffect.particle.color = _trailEffect.color;
                _trailEffect.particle.lifetime = 
					_trailEffect.particle.startLifetime = t;

				_trailEffect.Emit();						
            }
        }
		
		public override void HideTracer()
		{
            if (!object.ReferenceEquals(_projectileEffect, null))
            {					
                _projectileEffect.particle.size = 0.0f;
            }
			
            if (!object.ReferenceEquals(_trailEffect, null))
            {
                _trailEffect.particle.size = 0.0f;				
            }
        }
	}
}
