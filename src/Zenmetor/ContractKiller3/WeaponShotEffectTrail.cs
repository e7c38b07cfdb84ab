/*
 * Draws each shot with a bullet trail taken from BulletTrailManager for the prefab. The trail
 * blinks between the start point and the point distance along the direction. HideTracer
 * deactivates the most recently fetched trail, and Init ignores the speed.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{       
    public class WeaponShotEffectTrail : WeaponShotEffect
    {
        public GameObject ProjectileTrailPrefab;
        BulletTrail projectileTrail;

        public override void Init(float projectileSpeed)
        {

        }

        public override void DrawTracer(Vector3 position, Vector3 direction, float distance)
        {
            // A trail is fetched again on every shot and replaces the stored reference, so
            // HideTracer only reaches the latest one.
            projectileTrail = BulletTrailManager.instance.GetBulletTrail(ProjectileTrailPrefab);

            // When the manager returns null nothing is drawn, and the cleared reference makes
            // HideTracer do nothing.
            if (projectileTrail != null)
            {
                projectileTrail.Blink(position, position + direction * distance);
            }
        }

        public override void HideTracer()
        {
            if (projectileTrail != null)
            {
                projectileTrail.gameObject.SetActive(false);
            }
        }
    }
}
