/*
 * Base for thrown objects that move themselves each physics step. FixedUpdate runs OnFixedUpdate
 * before the base step. While the object has a parent it is pinned to the parent's origin;
 * otherwise Fly, overridden by subclasses, moves it. Throw records the target and direction that
 * Fly uses.
 */
using UnityEngine;
namespace Zenmetor.ContractKiller3
{
    public class HomingThrowableObject : ThrowableObject
    {
        protected Zenmetor.Actor.DestructibleActor _target;
        protected Vector3 _direction;

        public Zenmetor.Actor.DestructibleActor Target
        {
            get { return _target; }
            set { _target = value; }
        }

        protected override void FixedUpdate()
        {
            OnFixedUpdate();
            base.FixedUpdate();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The target is dropped after the base cleanup, so that cleanup can still read it.
            _target = null;
        }

        public override void Throw(Vector3 direction, Zenmetor.Actor.DestructibleActor target, float throwStrength, float lifeTime)
        {
            base.Throw(direction, target, throwStrength, lifeTime);
            _target = target;
            _direction = direction;
        }

        protected virtual void Fly()
        {

        }

        /// <summary>
        /// The empty override replaces the base collision handling; subclasses choose their own
        /// response.
        /// </summary>
        protected override void OnCollisionEnter(Collision col)
        {

        }

        protected virtual void OnTargetCollision(Collision col)
        {
            FlyComplete();
        }

        protected virtual void OnFixedUpdate()
        {
            // With a parent, the object sits at the parent's origin with no local rotation, and
            // Fly is skipped.
            if (transform.parent != null)
            {
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
            }
            else
            {
                Fly();
            }
        }
    }
}
