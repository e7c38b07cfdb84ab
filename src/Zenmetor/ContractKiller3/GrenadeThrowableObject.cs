/*
 * Moves a grenade in one of two ways: by a physics impulse, or along a given list of points at
 * constant speed. The trajectory overload of Throw makes the rigidbody kinematic and stores the
 * path. The inherited fixed update then calls Fly each step while the grenade has no parent. Fly
 * advances the travelled length, finds the segment that contains it and places the grenade on that
 * segment. A raycast toward the new point stops the grenade one radius short of anything on
 * collisionLayers. A collision only starts a short timer rather than ending the flight.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GrenadeThrowableObject : HomingThrowableObject
    {
        /// <summary>
        /// Seconds passed to StartTimer when any collision occurs.
        /// </summary>
        private const float LIFETIME_AFTER_COLLISION = 0.2f;

        private float _grenadeRadius;
        private List<Vector3> _trajectory;
        /// <summary>
        /// Path length covered so far along _trajectory; reset to zero by each trajectory throw.
        /// </summary>
        private float _flyingDistance;
        public LayerMask collisionLayers = new LayerMask();

        protected override void Start()
        {
        }

        public override void Throw(Vector3 direction, Zenmetor.Actor.DestructibleActor target, float throwStrength, float lifeTime)
        {
            base.Throw(direction, target, throwStrength, lifeTime);

            rigidbody.isKinematic = false;
            rigidbody.AddForce(throwStrength * direction, ForceMode.Impulse);
        }

        public void Throw(Vector3 direction, Zenmetor.Actor.DestructibleActor target, float throwStrength, float lifeTime, List<Vector3> trajectory)
        {
            base.Throw(direction, target, throwStrength, lifeTime);
            if(trajectory != null)
            {
                rigidbody.isKinematic = true;
                _flyingDistance = 0;
                // The cast requires the collider to be a SphereCollider; otherwise reading radius
                // throws. The radius keeps the grenade's centre one radius away from hit surfaces.
                _grenadeRadius  = (collider as SphereCollider).radius;
                _trajectory = trajectory;
            }
            else
            {
                rigidbody.isKinematic = false;
                rigidbody.AddForce(throwStrength * direction, ForceMode.Impulse);
            }
        }

        protected override void Fly()
        {
            // Grenades thrown without a trajectory are moved by the rigidbody alone.
            if(_trajectory == null)
            {
                return;
            }

            _flyingDistance += ConstantVelocity * Time.deltaTime;
            var pos = transform.position;
            var distance = 0f;
            // Accumulates segment lengths until one passes _flyingDistance. With points (0,0,0),
            // (2,0,0), (2,3,0) and 3 travelled: at i=1 the total is 2, which is not past 3; at i=2
            // the total is 5, and the 1 unit left lands at (2,1,0).
            for(int i=1; i<_trajectory.Count; ++i)
            {
                var prevDistance = _flyingDistance - distance;
                distance += (_trajectory[i] - _trajectory[i - 1]).magnitude;
                if(distance > _flyingDistance)
                {
                    pos = _trajectory[i-1] + (_trajectory[i] - _trajectory[i-1]).normalized * prevDistance;
                    RaycastHit hitInfo;
                    // The ray runs from the current position to the target point, extended by the
                    // radius so the sphere's front edge is tested.
                    if(Physics.Raycast(transform.position, (pos - transform.position).normalized, out hitInfo, (pos - transform.position).magnitude + _grenadeRadius, collisionLayers.value))
                    {
                        // Pulls the stop point back by the radius along the ray, so the sphere
                        // touches the surface instead of entering it.
                        pos = transform.position + (pos - transform.position).normalized*(hitInfo.distance - _grenadeRadius);
                        FlyComplete();
                    }
                    break;
                }
            }
            // This also fires when the path has fewer than two points, because the total length
            // stays 0. When no segment passed the travelled length, pos keeps the current
            // position.
            if(_flyingDistance >= distance)
            {
                FlyComplete();
            }
            transform.position = pos;
        }

        protected override void OnCollisionEnter(Collision col)
        {
            // Unlike the knife, the grenade does not finish its flight on impact; it ends after
            // the timer.
            StartTimer(LIFETIME_AFTER_COLLISION);
        }
    }
}
