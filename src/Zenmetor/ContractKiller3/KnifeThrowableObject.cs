/*
 * Flies a knife at constant speed and turns it toward the target's aim point each step. The flight
 * completes once that point is within one step's travel.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class KnifeThrowableObject : HomingThrowableObject
    {
        protected override void OnTargetCollision(Collision col)
        {
            FlyComplete();
        }

        protected override void Fly()
        {
            var displacement = ConstantVelocity * Time.deltaTime;
            if (_target != null)
            {
                var direction = _target.aimPoint - transform.position;
                _direction = direction.normalized;
                // Compares squared lengths, so no square root is needed. At speed 20 with a 0.02 s
                // step, the flight completes when the aim point is within 0.4 units.
                if (direction.sqrMagnitude <= displacement * displacement)
                {
                    OnTargetCollision(null);
                }
            }
            // With no target, the knife keeps going in the last stored direction.
            transform.position += _direction * displacement;
            transform.LookAt(transform.position + _direction);
        }
    }
}
