/*
 * Covers two aiming paths. A remote player's bones, built with the Bone helper, are turned in the
 * component's LateUpdate so that the muzzle, which is offset and already rotated, points at the
 * target. AITargeter's aim point is sampled 200 times with a fixed seed and checked for how far it
 * wobbles near and far.
 */
using UnityEngine;
using Xunit;

namespace Tests.Engine
{
    public class AimingTests
    {
        // A remote player's spine and chest turn after animation so that the gun's muzzle ray passes
        // through the point the player aims at.
        [Fact]
        public void RemotePlayerTurnsSoTheMuzzleRayPassesThroughTheTarget()
        {
            var player = new GameObject("player");
            var aiming = player.AddComponent<RemoteSyncPvPPlayerAiming>();
            Transform spine = Bone("spine", player.transform, new Vector3(0f, 1f, 0f));
            Transform chest = Bone("chest", spine, new Vector3(0f, 1.3f, 0f));
            aiming.spine = spine;
            aiming.chest = chest;
            aiming.neck = Bone("neck", chest, new Vector3(0f, 1.5f, 0f));
            // The muzzle sits to the side of the chest and ahead of it and is turned 20 degrees
            // about the vertical, so its ray starts neither at the spine nor along the body's
            // facing.
            Transform muzzle = Bone("muzzle", chest, new Vector3(0.3f, 1.2f, 0.6f));
            muzzle.rotation = Quaternion.Euler(0f, -20f, 0f);
            var target = new Vector3(4f, 2.5f, 9f);

            aiming.InitAimingSource(muzzle);
            aiming.AimTo(target);
            // SendMessage calls the component's LateUpdate directly, after InitAimingSource and
            // AimTo have set the muzzle and the point.
            player.SendMessage("LateUpdate");

            Vector3 ray = muzzle.rotation * Vector3.forward;
            Vector3 toTarget = target - muzzle.position;
            Assert.True(Vector3.Dot(toTarget, ray) > 0f);
            // The cross product's length is the distance times the sine of the angle between the
            // two vectors. With the target roughly 9 units away, a length under 0.01 means an
            // angle within about 0.06 degrees, and the positive dot product rules out pointing
            // straight away from the target.
            Assert.True(Vector3.Cross(toTarget, ray).magnitude < 0.01f);
        }

        // An enemy's aim wobbles sideways across the line of fire by at most 0.25 up close, and
        // further away by up to 1.5 sideways and from 1.8 below to 0.6 above, mostly low.
        [Fact]
        public void EnemyAimWobbleGrowsWithDistanceAndDriftsLow()
        {
            UnityEngine.Random.seed = 7;
            var shooter = new Vector3(1f, 0f, 1f);
            // lowest starts at 0 and highest at float.MinValue, so the range check on lowest needs
            // at least one draw under -0.5, while highest takes the first value it sees.
            float widestNear = 0f, widestFar = 0f, lowest = 0f, highest = float.MinValue, verticalSum = 0f;
            for (int i = 0; i < 200; i++)
            {
                var targeter = new AITargeter();
                var near = shooter + new Vector3(2f, 0f, 0f);
                targeter.Update(near, shooter);
                // The near target lies along x from the shooter, so the wobble shows only along z,
                // across the line of fire, and never vertically.
                Vector3 offset = targeter.targeterFunc() - near;
                Assert.Equal(0f, offset.y);
                Assert.Equal(0f, offset.x, 5);
                widestNear = Mathf.Max(widestNear, offset.magnitude);

                // The far target lies along z, so here x is sideways and y is vertical; the
                // vertical sum over all draws being negative is what "mostly low" means.
                var far = shooter + new Vector3(0f, 0f, 20f);
                targeter.Update(far, shooter);
                offset = targeter.targeterFunc() - far;
                Assert.Equal(0f, offset.z, 5);
                widestFar = Mathf.Max(widestFar, Mathf.Abs(offset.x));
                lowest = Mathf.Min(lowest, offset.y);
                highest = Mathf.Max(highest, offset.y);
                verticalSum += offset.y;
            }
            Assert.InRange(widestNear, 0.01f, 0.25f);
            Assert.InRange(widestFar, 0.25f, 1.5f);
            Assert.InRange(lowest, -1.8f, -0.5f);
            Assert.InRange(highest, 0f, 0.6f);
            Assert.True(verticalSum < 0f);
        }

        /// <summary>
        /// Parent is set before position, so the position is in world space and each bone sits at
        /// the world point it was given, wherever its parent is.
        /// </summary>
        static Transform Bone(string name, Transform parent, Vector3 position)
        {
            var bone = new GameObject(name).transform;
            bone.parent = parent;
            bone.position = position;
            return bone;
        }
    }
}
