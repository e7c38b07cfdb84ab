/*
 * Relays the hits of a group of shots to the ProcessHit delegate. MakeShot draws a tracer through
 * the shot effect, then processes a non-miss hit at once with the hit effect on.
 * MakeShotWithoutEffect does the same without the tracer and with the hit effect off. Init must be
 * called first, and ProcessHit must be set before any non-miss shot. Update handles the hits
 * listed in _hitIndices. Each frame it subtracts the distance a projectile covers, and it
 * processes and removes a hit once that distance runs out.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    // shot effect controller is just a helper holding data about one dynamic group of bullets
    public class WeaponProjectilesController
    {
        // hit processor is fired when a hit is processed
        public ProcessHitDelegate ProcessHit;
        private float _projectileSpeed;		// projectile speed (distance per second)
        private float _invProjectileSpeed;	// inverted projectile speed (for optimization)
        private int _activeHitCount;		// number of active hits
        private int[] _hitIndices;			// indices of active hits
        private int _currentHitIndex;		// index of the current hit to insert
        private RaycastHit[] _hits;

        private int _maxHitIndexMask;

        private WeaponShotEffect _shotEffect;

        public void Init(float projectileSpeed, WeaponShotEffect shotEffect)
        {
            _shotEffect = shotEffect;
            _projectileSpeed = projectileSpeed;
            _shotEffect.Init(_projectileSpeed);
            // projectileSpeed must not be zero; a zero speed gives an infinite inverse rather than
            // an exception.
            _invProjectileSpeed = 1.0f / _projectileSpeed;
            // Room for 32 active indices and 8 stored hits.
            _hitIndices = new int[32];
            _hits = new RaycastHit[8];
            _maxHitIndexMask = 4;
        }

        public void MakeShot(Vector3 visualPosition, Vector3 visualShotDir, float distance, bool missShot, RaycastHit hit)
        {
            // RaycastHit is a struct, so the hit is copied into the slot.
            _hits[_currentHitIndex] = hit;
            _shotEffect.DrawTracer(visualPosition, visualShotDir, distance);

            if (!missShot)
            {
                // The slot is passed by reference, so ProcessHit works on and can change the
                // stored copy.
                MakeHitShot(visualPosition, ref _hits[_currentHitIndex], true);
            }
        }

        public void MakeShotWithoutEffect(Vector3 visualPosition, Vector3 visualShotDir, float distance, bool missShot, RaycastHit hit)
        {
            _hits[_currentHitIndex] = hit;

            if(!missShot)
            {
                MakeHitShot(visualPosition, ref _hits[_currentHitIndex], false);
            }
        }

        private void MakeHitShot(Vector3 position, ref RaycastHit hit, bool withHitEffect)
        {
            float dt = hit.distance * _invProjectileSpeed;
            _currentHitIndex = ((_currentHitIndex + 1) & _maxHitIndexMask);
            float frameDeltaTime = Time.deltaTime;
            float time = _projectileSpeed;
            time *= dt * 0.5f / frameDeltaTime;
            // A null ProcessHit throws here.
            ProcessHit(ref hit, withHitEffect);
        }

        public void HideProjectiles()
        {
            _shotEffect.HideTracer();
        }

        /// <summary>
        /// Subtracts the frame's travel from the hit's remaining distance. Once that reaches zero,
        /// distance is replaced by barycentricCoordinate.y, the hit is processed and true is
        /// returned.
        /// </summary>
        private bool CheckHit(float deltaDistance, ref RaycastHit hit)
        {
            hit.distance -= deltaDistance;
            if (hit.distance <= 0.0f)
            {
                hit.distance = hit.barycentricCoordinate.y;
                ProcessHit(ref hit, true);
                return true;
            }

            return false;
        }

        public void Update()
        {
            // The do-while below assumes at least one active hit, so an empty set must skip it.
            if (_activeHitCount != 0)
            {
                // At speed 150 and a 0.02 s frame, each active hit moves 3 units closer.
                float deltaDistance = _projectileSpeed * Time.deltaTime;

                int i = 0;
                do
                {
                    // check hit
                    if (CheckHit(deltaDistance, ref _hits[_hitIndices[i]]))
                    {
                        // remove active hit
                        _hitIndices[i] = _hitIndices[--_activeHitCount];
                    }
                    else
                    {
                        // The index only advances on a kept hit, because a removal swaps the last
                        // active index into slot i, and that hit must be checked too.
                        ++i;
                    }
                } while (i != _activeHitCount);
            }
        }

        /// <summary>
        /// Takes the hit by reference so the handler can read and change the stored hit.
        /// </summary>
        public delegate void ProcessHitDelegate(ref RaycastHit hit, bool withHitEffect);
    };
}
