/*
 * Starts the game's environment offline and checks what it loads, that it passes frame updates and
 * pauses on to its services and stops them on restart, and that an offline game saved on one start
 * is found on the next. xUnit builds a new instance for each test and disposes it afterwards, so
 * Started.Stop runs after every test, passed or failed.
 */
using Services;
using Xunit;

namespace Tests.Core
{
    public class EnvTests : System.IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        /// <summary>
        /// Counts the Update calls that reach it and keeps the last pause flag, so the test can see
        /// which of Env's calls arrived.
        /// </summary>
        class ProbeService : Service
        {
            public int updates;
            public bool paused;

            public override void Update()
            {
                updates++;
            }

            public override void OnApplicationPause(bool pause)
            {
                paused = pause;
            }
        }

        // EnvComponent's Start calls Env.Startup, its Update Env.Update, its pause Env.OnApplicationPause.
        [Fact]
        public void StartupLoadsTheOfflinePropertiesAndEnvDrivesItsServices()
        {
            Env.Startup();

            Assert.False(Env.Online);
            Assert.True(Env.flags.Has(EnvFlags.UsesOfflineProxy));
            Assert.True(Env.flags.Has(EnvFlags.SkipDCP));
            Assert.Equal("Config", Env.props.SKU.ConfigExport.OutputFolder);

            // After one Env.Update, both the service and the OnUpdate handler have counted 1, and
            // the pause has reached the service; the handler is removed before the restart so it
            // counts no later frame.
            var probe = Env.StartupService<ProbeService>();
            int frames = 0;
            System.Action countFrame = () => frames++;
            Env.OnUpdate += countFrame;
            Env.Update();
            Env.OnApplicationPause(true);
            Env.OnUpdate -= countFrame;
            Assert.Equal(1, probe.updates);
            Assert.Equal(1, frames);
            Assert.True(probe.paused);

            // Restart leaves the probe in Stoped, so the Update after it no longer reaches the
            // probe and updates stays at 1, while the offline flags still hold.
            Env.Restart();
            Env.Update();
            Assert.Equal(SrvState.Stoped, probe.srvState);
            Assert.Equal(1, probe.updates);
            Assert.True(Env.flags.Has(EnvFlags.UsesOfflineProxy));
        }

        // The first start creates the offline game from the reference data and saves it; a second
        // start, as after the player quits, loads what the first saved.
        [Fact]
        public void TheOfflineGameIsCreatedOnTheFirstStartAndFoundOnTheNext()
        {
            Started.Program();
            var inventory = Env.play.rules.gameState.Inventory;
            // A new game starts with 1000 of "sc", and the 5 added and saved here make 1005 when
            // the second start loads the save.
            Assert.Equal(1000, inventory.GetCurrencyAmount("sc"));
            inventory.AddCurrency("sc", 5);
            (Env.cgs as CGSOffline).SaveOfflineGame();

            Started.Program(newGame: false);
            Assert.Equal(1005, Env.play.rules.gameState.Inventory.GetCurrencyAmount("sc"));
        }
    }
}
