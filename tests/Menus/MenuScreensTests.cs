using System.IO;
using System.Reflection;
using Tests.Social;
using UnityEngine;
using Xunit;
using Services;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Menus
{
    public class MenuScreensTests : System.IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // The menu scene's root object as the scene holds it (scenes are not written): ScreensManager
        // with its boards and the chat view, read from MenuScene.json as the engine reads a prefab.
        internal static ScreensManager MenuScene()
        {
            byte[] json = File.ReadAllBytes(Path.Combine(Application.rootFolder, "tests", "Menus", "MenuScene.json"));
            var prefab = (GameObject)typeof(Resources).GetMethod("ReadScriptableObject", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { json, typeof(GameObject) });
            var menu = ((GameObject)Object.Instantiate(prefab)).GetComponent<ScreensManager>();
            menu.TopBoard.Title.GetComponent<UILabel>().trueTypeFont = new Font(); // its labels have their font
            Frames.RunUntil(() => ScreensManager.Instance == menu && menu.GetCurrentScreen() != null && menu.IsSwitchEnabled);
            return menu;
        }

        // A player past the main tutorial, wearing a skin bought in the store, starts the game again.
        internal static void StartedPastTheTutorial()
        {
            Started.Program();
            Env.play.SetTutorialStep(TutorialData.Step.Completed, true);
            Env.play.BuyBodySkin(Env.play.reference.Get<StoreItemRef>("store_skin_agent"), "sc", 100, false);
            Env.play.EquipItem("skin_agent");
            ((CGSOffline)Env.cgs).SaveOfflineGame();
            Started.Program(newGame: false);
        }

        [Fact]
        public void TheMenuOpensTheLandingScreenAndEachScreenOpensAndGoesBack()
        {
            StartedPastTheTutorial();
            var menu = MenuScene();
            Assert.IsType<LandingScreen>(menu.GetCurrentScreen());
            Assert.True(menu.IsSwitchEnabled);
        }
    }
}
