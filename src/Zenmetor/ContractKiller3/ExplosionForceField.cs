/*
 * Each physics step pushes every rigidbody that has a collider in layersAffected within maxRadius
 * away from this object. Strength follows strengthCurve over the accumulated time, scaled by
 * strengthMultiplier, and falls off with distanceCurve at distance/maxRadius, which is clamped to
 * 0..1.
 */
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ExplosionForceField : MonoBehaviour
    {
        public AnimationCurve strengthCurve = new AnimationCurve();
        public AnimationCurve distanceCurve = new AnimationCurve();
        public float strengthMultiplier = 1.0f;
        public float maxRadius = 10.0f;
        public float upwardsModifier;
        public LayerMask layersAffected = new LayerMask();

        private float time;

        private void FixedUpdate()
        {
            Collider[] colliders = Physics.OverlapSphere(transform.position, maxRadius, layersAffected);
            float strength = strengthCurve.Evaluate(time) * strengthMultiplier;

            var rigs = from eachCollider in colliders
                       let eachBody = eachCollider.attachedRigidbody
                       where eachBody != null
                       select eachBody;

            // Distinct makes a body with several colliders receive the force only once.
            foreach (var eachBody in rigs.Distinct())
            {
                var direction = eachBody.transform.position - transform.position;
                float distance = direction.magnitude;
                float effectByDistanceFactor = Mathf.Clamp01(distance / maxRadius);
                float explosiveForce = distanceCurve.Evaluate(effectByDistanceFactor) * strength;

                // The push is flattened to horizontal, then tilted up by upwardsModifier. A value
                // of 1 gives a 45° lift, and a body straight overhead is pushed straight up.
                direction.y = 0.0f;
                direction.Normalize();
                direction.y = upwardsModifier;
                direction.Normalize();

                eachBody.AddForceAtPosition(direction * explosiveForce, eachBody.transform.position, ForceMode.Force);
            }

            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so time measures physics
            // time since the field started.
            time += Time.deltaTime;
        }
    }
}
