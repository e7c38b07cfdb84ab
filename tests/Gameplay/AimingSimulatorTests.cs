using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3.SyncPvP;

namespace Tests.Gameplay
{
    public class AimingSimulatorTests
    {
        class Sight : IAiming
        {
            public Vector3 aim;
            public Vector3 GetAim() { return aim; }
            public void AimTo(Vector3 point) { aim = point; }
        }

        // The sync PvP bot moves its aim evenly from where it points to the point over the time
        // given, tells of its arrival once, and the next aim starts from there.
        [Fact]
        public void TheBotsAimMovesEvenlyAndArrivesOnce()
        {
            var sight = new Sight { aim = new Vector3(0f, 1f, 0f) };
            var simulator = new AimingSimulator(sight);
            int arrivals = 0;
            simulator.AimTo(new Vector3(4f, 1f, 0f), new AimByTime { time = 2f }, () =>
            {
                arrivals++;
                simulator.AimTo(new Vector3(4f, 3f, 0f), new AimByTime { time = 0f }, () => arrivals += 10);
            });

            simulator.Update(0.5f);
            Assert.Equal(new Vector3(1f, 1f, 0f), sight.aim);
            simulator.Update(2f);
            Assert.Equal(new Vector3(4f, 1f, 0f), sight.aim);
            Assert.Equal(1, arrivals);
            simulator.Update(0.1f);
            simulator.Update(0.1f);
            Assert.Equal(new Vector3(4f, 3f, 0f), sight.aim);
            Assert.Equal(11, arrivals);
        }
    }
}
