/*
 * A rocket that flies straight under rigidbody physics. Throw clears any motion, turns off
 * gravity, and adds spin and forward velocity. It disables the collider and raycasts ahead to find
 * a static destination. Update turns the collider back on once the rocket is far enough from its
 * start. It also completes the flight once the rocket has passed the destination. An earlier
 * collision moves the rocket to the contact point and clears the destination. _flyCompleted keeps
 * a later collision from completing the flight again. The destruction effect spawns at the
 * destination if one is set, or else at the rocket.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(Rigidbody))]
    public class LawRocketObject : ThrowableObject
    {
        public float rotationSpeed;
        /// <summary>
        /// World-space distance from launch within which the collider stays off and raycast hits
        /// are ignored.
        /// </summary>
        public float distanceForStartCollisions = 2.0f;

        private Vector3 _direction;
        private Vector3 _startPosition;
        private Vector3? _staticDestination;
        private bool _flyCompleted = false;

        protected override void Start()
        {
        }

        void Update()
        {
            if(!collider.enabled)
            {
                if((transform.position - _startPosition).magnitude > distanceForStartCollisions)
                {
                    collider.enabled = true;
                }
            }

            if(_staticDestination.HasValue)
            {
                var dd = _staticDestination.Value - transform.position;
                // A dot product of zero or less means the rocket is level with or past the
                // destination along its heading. Heading (0,0,1), destination z=10, rocket at
                // z=10.5: the gap is (0,0,-0.5) and the dot is -0.5.
                if(Vector3.Dot(dd, _direction) <= 0)
                {
                    _flyCompleted = true;
                    FlyComplete();
                } 
            }
        }

        public override void Throw(Vector3 direction, Zenmetor.Actor.DestructibleActor target, float throwStrength, float lifeTime)
        {
            base.Throw(direction, target, throwStrength, lifeTime);
            _direction = direction;
            transform.rotation = Quaternion.LookRotation(_direction);
            rigidbody.useGravity = false;
            rigidbody.isKinematic = false;
            rigidbody.angularVelocity = Vector3.zero;
            rigidbody.velocity = Vector3.zero;
            rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

            // rotationSpeed is in degrees per second and is turned into radians for angular
            // velocity. VelocityChange applies the change without regard to mass.
            rigidbody.AddRelativeTorque(Vector3.forward * (rotationSpeed * Mathf.Deg2Rad), ForceMode.VelocityChange);
            // With VelocityChange, throwStrength becomes the forward speed directly.
            rigidbody.AddRelativeForce(Vector3.forward * throwStrength, ForceMode.VelocityChange);

            // The collider stays off until the rocket leaves distanceForStartCollisions, so it
            // cannot hit things at the launch point.
            collider.enabled = false;
            
            _startPosition = transform.position;
            _flyCompleted = false;
            _staticDestination = null;
            // Raycasts up to 50 units. RaycastAll does not sort its hits by distance, so the
            // chosen hit is simply the first one in the array that qualifies.
            var hits = Physics.RaycastAll(_startPosition, _direction, 50);
            for(int i=0; i<hits.Length; ++i)
            {
                // Skips hits within the start distance and hits on BaseAIUnit objects, so the
                // destination is never one of those.
                if((_startPosition - hits[i].point).magnitude > distanceForStartCollisions && hits[i].transform.GetComponent<Zenmetor.ContractKiller3.BaseAIUnit>() == null)
                {
                    _staticDestination = hits[i].point;
                    break;
                }
            }
        }

        protected override void OnCollisionEnter(Collision col)
        {
            // stop rocket if collision detected
            if (!_flyCompleted)
            {
                // Moves the rocket to the first contact point and clears the destination, so the
                // effect spawns where it hit.
                if(col.contacts.Length > 0) {
                    transform.position = col.contacts[0].point;
                    _staticDestination = null;
                }
                FlyComplete();
                _flyCompleted = true;
            }
        }

        protected override void ShowVisualEffect()
        {
            if (VisualEffect == null)
            {
                return;
            }
            GameObject destructionVFX = Instantiate(VisualEffect.gameObject) as GameObject;
            // Uses the raycast destination while one is set, or else the rocket's position.
            destructionVFX.transform.position = _staticDestination != null ? _staticDestination.Value : transform.position;
        }
    }
}
