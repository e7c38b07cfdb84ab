using Services;
using Tests.Social;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

namespace Tests.Tutorials
{
    public class TutorialServicesTests : System.IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // The started program on a new game: Env starts every tutorial service, and the main tutorial
        // continues from its saved first step, which is done at once and hands on to the first mission,
        // whose step the game state saves.
        [Fact]
        public void TheStartedProgramRunsTheTutorialsAndTheFirstStepAdvances()
        {
            Started.Program();
            Assert.True(Env.flags.Has(EnvFlags.GameStarted));
            var services = new Service[] { Env.tutorial, Env.eliteModeTutorial, Env.mduTutorial,
                Env.droneTutorial, Env.supportDroneTutorial, Env.contextualTutorial };
            foreach (var service in services)
                Assert.Equal(SrvState.Running, service.srvState);

            Frames.RunUntil(() => Env.tutorial.CurrentStepType != typeof(TutorialStep_Start));
            Assert.Equal(typeof(TutorialStep_Mission_001), Env.tutorial.CurrentStepType);
            Assert.Equal(TutorialData.Step.Mission_001, TutorialProps.CurrentStep);
        }
    }
}
