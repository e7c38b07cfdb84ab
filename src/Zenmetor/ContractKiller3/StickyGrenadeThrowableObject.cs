/*
 * Thrown grenade that tracks a target actor, sticks to what it reaches and explodes after a delay.
 * Throw records the target, a fallback point and the starting distance, and subscribes to the
 * target's destructedEvent; each Fly step moves toward the target's aim point, lifts the grenade
 * along an arc early in flight and raycasts ahead for sticky surfaces. OnTargetCollision parents
 * the grenade to the struck transform, starts the countdown and raises StickEvent, after which
 * OnFixedUpdate stops calling the base fixed update. Destruction of the target ends the flight
 * through FlyComplete.
 */
using System;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class StickyGrenadeThrowableObject : HomingThrowableObject
    {
        public AnimationCurve flyingCurve;

        /// <summary>
        /// Evaluated at the starting distance, so it scales the arc height by how long the throw
        /// is.
        /// </summary>
        public AnimationCurve heightCurve;

        /// <summary>
        /// Fraction of the starting distance during which the height arc applies; at 0 no arc is
        /// added, since lerpMagnitude is never below 0.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float flyingUpDistance;
        public LayerMask stickyLayers = new LayerMask();

        private float _startDistanceToTarget;
        private float _currentHeight;
        /// <summary>
        /// Seconds until explosion once stuck, counted down in OnFixedUpdate by Env.realTime.Delta.
        /// </summary>
        private float _timeToExplosion = 2;
        private bool _collidedWithTarget;
        private float _grenadeRadius;

        private Transform _targetTransform;

        private Vector3 _lastTargetPosition;

        public event System.Action<StickyGrenadeThrowableObject> StickEvent;

        protected override void OnDestroy()
        {
            if (_target != null)
            {
                _target.destructedEvent -= new DestructibleActor.DestructedEventDelegate(this.Destructed);
            }
            base.OnDestroy();
        }

        public override void Throw(Vector3 direction, DestructibleActor target, float throwStrength, float lifeTime)
        {
            base.Throw(direction, target, throwStrength, lifeTime);
            // Needs the collider to be a SphereCollider; its radius keeps the raycast and the
            // stick point at the grenade's surface.
            _grenadeRadius = (collider as SphereCollider).radius;           
            _targetTransform = _target.destructible.isDestructed ? null : _target.transform;
            // Fallback point 10 units along the throw direction from the protagonist's current
            // traveling node, used when the target is already destroyed.
            _lastTargetPosition = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode.transform.position + direction * 10;
            _startDistanceToTarget = ((_target.destructible.isDestructed ? _lastTargetPosition : _target.aimPoint) - transform.position).magnitude;
            _currentHeight = 0;
            _target.destructedEvent += new DestructibleActor.DestructedEventDelegate(this.Destructed);
        }

        protected override void Fly()
        {
            if (!_target.destructible.isDestructed)
            {
                _lastTargetPosition = _target.aimPoint;
            }
            else
            {
                FlyComplete();
                return;
            }

            Vector3 difference = _lastTargetPosition - transform.position;
            // Capped at the remaining distance so one step never overshoots the target point.
            float delta = Mathf.Min(ConstantVelocity * Time.deltaTime, difference.magnitude);
            // Share of the starting distance covered: 20 at start and 15 left gives 1 - 15/20 =
            // 0.25; clamped so a target moving away cannot push it below 0.
            float lerpMagnitude = Mathf.Clamp01(1f - (difference.magnitude / _startDistanceToTarget));

            _direction = (difference.normalized);

            if (difference.sqrMagnitude <= delta * delta)
            {
                OnTargetCollision(null);
            }
            else
            {
                RaycastHit hit;
                if (Physics.Raycast(transform.position, _direction, out hit, delta + _grenadeRadius, stickyLayers))
                {
                    _targetTransform = hit.collider.transform;
                    // Shortens the step so the sphere's surface, not its center, meets the hit
                    // point.
                    delta = hit.distance - _grenadeRadius;
                    OnTargetCollision(null);
                }
            }

            transform.position += _direction * delta;

            if (lerpMagnitude < flyingUpDistance)
            {
                // Progress is rescaled to 0..1 over the arc phase: flyingUpDistance 0.5 and
                // lerpMagnitude 0.25 evaluate flyingCurve at 0.5, times heightCurve at the start
                // distance.
                float g = flyingCurve.Evaluate(lerpMagnitude / flyingUpDistance) * heightCurve.Evaluate(_startDistanceToTarget);
                // Only the change from the previous offset is added, so height never accumulates;
                // past flyingUpDistance the last offset stays.
                transform.position += Vector3.up * (g - _currentHeight);
                _currentHeight = g;
            }
        }

        protected override void OnTargetCollision(Collision col)
        {
            if (!_collidedWithTarget)
            {
                _collidedWithTarget = true;
                StartTimer(_timeToExplosion);
                transform.parent = _targetTransform;
                // GetComponentInChildren also checks this object itself, so the grenade's own
                // collider may be the one disabled.
                Collider childCollider = transform.GetComponentInChildren<Collider>();
                if (childCollider != null)
                {
                    childCollider.enabled = false;
                }
                if (StickEvent != null)
                {
                    StickEvent(this);
                }

                if (_target is BaseAIUnit)
                {
                    (_target as BaseAIUnit).messaging.TriggerEvent(AlertedByOthers.Instance);
                }
            }
        }

        protected override void OnFixedUpdate()
        {
            if (_collidedWithTarget)
            {
                if (_target.destructible.isDestructed)
                {
                    FlyComplete();
                }
                _timeToExplosion -= Env.realTime.Delta;
                if (_timeToExplosion < 0)
                {
                    FlyComplete();
                }
            }
            else
            {
                base.OnFixedUpdate();
            }
        }

        private void Destructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            // Keeps the world position while detaching from the destroyed target before exploding.
            Vector3 fullParentCoords = transform.position;
            transform.parent = null;
            transform.position = fullParentCoords;
            FlyComplete();
        }

    }
}
