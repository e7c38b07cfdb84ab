/*
 * Abstract tracer component. Init receives the projectile speed, DrawTracer shows a shot from a
 * position along a direction for a distance, and HideTracer hides it.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class WeaponShotEffect : MonoBehaviour
    {
        public abstract void Init(float projectileSpeed);
        public abstract void DrawTracer(Vector3 position, Vector3 direction, float distance);
        public abstract void HideTracer();

        protected virtual void Start()
        {
        }

        protected virtual void OnDestroy()
        {
        }
    }
}
