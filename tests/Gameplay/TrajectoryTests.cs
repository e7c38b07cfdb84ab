/*
 * Checks that the sampled points of the grenade arc follow the free-fall formula from the given
 * start and velocity.
 */
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Tests.Gameplay
{
    public class TrajectoryTests
    {
        [Fact]
        public void TheGrenadeArcFollowsGravityFromItsStartAndVelocity()
        {
            var go = new GameObject("trajectory");
            go.AddComponent<LineRenderer>();
            var trajectory = go.AddComponent<BallisticTrajectoryOrientedLine>();
            trajectory.maxStepsCount = 5;
            // Five points 0.5 s apart fall at t = 0, 0.5, 1, 1.5 and 2 s, so positions[2] is the
            // point at 1 s and positions[0] is the start itself.
            trajectory.timeStep = 0.5f;

            var start = new Vector3(0, 2, 0);
            var velocity = new Vector3(10, 5, 0);
            trajectory.UpdateTrajectory(start, velocity);

            Assert.Equal(5, trajectory.positions.Count);
            // p(t) = start + v t + g t^2 / 2: after 1 s, x = 10 and y = 2 + 5 - 4.905.
            Assert.Equal(10f, trajectory.positions[2].x, 3);
            Assert.Equal(2f + 5f - 0.5f * 9.81f, trajectory.positions[2].y, 3);
            Assert.Equal(start, trajectory.positions[0]);
        }
    }
}
