using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Services;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Menus
{
    // The menu as its scene holds it: ScreensManager opens each screen from its prefab, and the
    // screens' buttons reach their handlers.
    public class MenuScreensTests : IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        // The menu is left as a level load leaves it, and the dialogs that it left open, which outlive
        // the scene, go with their parent; then the program stops.
        internal static void LeaveTheMenu()
        {
            if (ScreensManager.Instance != null)
                ScreensManager.Instance.OnLoadLevel();
            UIElement.manager.ClearCache(true); // the screens it keeps for a next visit hold this start's reference rows
            Started.Stop();
        }

        // A tap as the UI camera delivers it to the object under the finger: it selects the object,
        // then clicks it.
        internal static void Click(GameObject button)
        {
            button.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
            button.SendMessage("OnClick");
        }

        // The screen that the menu has switched to, once switching is released.
        internal static T Opened<T>(ScreensManager menu) where T : BaseScreen
        {
            Frames.RunUntil(() => menu.GetCurrentScreen() is T && menu.IsSwitchEnabled);
            Assert.IsType<T>(menu.GetCurrentScreen());
            return (T)menu.GetCurrentScreen();
        }

        // The screen that a tap on the button opens, once switching is released, with nothing failing on its way.
        internal static T OpenedBy<T>(ScreensManager menu, GameObject button) where T : BaseScreen
        {
            string log = Logged(() => Click(button), () => menu.GetCurrentScreen() is T && menu.IsSwitchEnabled);
            Assert.False(log.Contains("Exception"), log);
            return Opened<T>(menu);
        }

        // The menu scene's root object as the scene holds it (scenes are not written): ScreensManager
        // with its boards and the chat view, read from MenuScene.json as the engine reads a prefab.
        internal static ScreensManager MenuScene()
        {
            byte[] json = File.ReadAllBytes(Path.Combine(Application.rootFolder, "tests", "Menus", "MenuScene.json"));
            var prefab = (GameObject)typeof(Resources).GetMethod("ReadScriptableObject", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { json, typeof(GameObject) });
            var menu = ((GameObject)UnityEngine.Object.Instantiate(prefab)).GetComponent<ScreensManager>();
            menu.TopBoard.Title.GetComponent<UILabel>().trueTypeFont = new Font(); // its labels have their font
            Frames.RunUntil(() => ScreensManager.Instance == menu && menu.GetCurrentScreen() != null && menu.IsSwitchEnabled);
            return menu;
        }

        // A player past the main tutorial, wearing a skin bought in the store, starts the game again as
        // the application starts: no dialog open or waiting for the menu from an earlier start, nor
        // screens kept for reuse.
        internal static void StartedPastTheTutorial()
        {
            Started.Program();
            Env.play.SetTutorialStep(TutorialData.Step.Completed, true);
            Env.play.BuyBodySkin(Env.play.reference.Get<StoreItemRef>("store_skin_agent"), "sc", 100, false);
            Env.play.EquipItem("skin_agent");
            ((CGSOffline)Env.cgs).SaveOfflineGame();
            Started.Stop();
            NoDialogsLeft();
            Started.Program(newGame: false);
            UIElement.manager.ClearCache(true);
            Frames.RunUntil(() => false, 1);
        }

        // No dialog is open or waiting for the menu from an earlier start, as in a new run.
        internal static void NoDialogsLeft()
        {
            foreach (Singleton dialogs in Resources.FindObjectsOfTypeAll<Singleton>())
                UnityEngine.Object.DestroyImmediate(dialogs.gameObject);
            foreach (string name in new[] { "_dialogsQueue", "_mainScreenDialogsQueue" })
            {
                var queue = (Zenmetor.ContractKiller3.Game.GameActionQueue)typeof(ScreensManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                GameAction waiting = queue.currentAction;
                queue.Clear();
                waiting?.Terminate();
            }
        }

        // What the program logs while the action and the frames after it run.
        internal static string Logged(Action action, Func<bool> until = null)
        {
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
                Frames.RunUntil(until ?? (() => false), until == null ? 5 : 300);
                Frames.RunUntil(() => false, 30); // its first second, in which offline answers come
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }

        // The screen opens by SwitchTo with nothing failing and switching released, and the menu goes
        // back from it: by the top board's back button where the screen has one, else by the home tab.
        internal static void OpensAndGoesBack<T>(ScreensManager menu, Action<T> init) where T : BaseScreen
        {
            string log = Logged(() => menu.SwitchTo(init), () => menu.GetCurrentScreen() is T && menu.IsSwitchEnabled);
            Assert.True(menu.GetCurrentScreen() is T, typeof(T).Name + " did not open:\n" + log);
            Assert.False(log.Contains("Exception"), log);
            GameObject back = menu.TopBoard.BackButton;
            log = Logged(() => (back.activeSelf ? back : menu.BottomBoard.HomeButton.gameObject).SendMessage("OnClick"),
                () => menu.GetCurrentScreen() is LandingScreen && menu.IsSwitchEnabled);
            Assert.True(menu.GetCurrentScreen() is LandingScreen, "no way back from " + typeof(T).Name + ":\n" + log);
            Assert.False(log.Contains("Exception"), log);
        }

        [Fact]
        public void TheMenuOpensTheLandingScreenAndEachScreenOpensAndGoesBack()
        {
            StartedPastTheTutorial();
            ScreensManager menu = null;
            string log = Logged(() => menu = MenuScene());
            Assert.IsType<LandingScreen>(menu.GetCurrentScreen());
            Assert.True(menu.IsSwitchEnabled, log);
            Assert.False(log.Contains("Exception"), log);

            OpensAndGoesBack<PVECampaignScreen>(menu, null);
            OpensAndGoesBack<StoreCategoriesScreen>(menu, null);
            OpensAndGoesBack<StoreScreen>(menu, s => StoreScreen.SetupAsDefault("weapons"));
            OpensAndGoesBack<EquipmentStoreScreen>(menu, null);
            OpensAndGoesBack<BodySkinStoreScreen>(menu, s => s.Init());
            OpensAndGoesBack<CraftCategoriesScreen>(menu, null);
            OpensAndGoesBack<BaseCategoriesScreen>(menu, null);
            OpensAndGoesBack<UpgradesScreen>(menu, s => s.Init(Env.play.GetEquippedBaseDescriptor()));
            OpensAndGoesBack<VIPEventScreen>(menu, null);
            OpensAndGoesBack<ClansScreen>(menu, null);
            OpensAndGoesBack<SocialScreen>(menu, s => s.Init(0, 0));
            OpensAndGoesBack<PVPLandingScreen>(menu, null);
            OpensAndGoesBack<SettingsScreen>(menu, null);
            OpensAndGoesBack<SyncPVPScreen>(menu, null);

            // The screens of a support drone and its weapons and of a clan open for a player who has
            // them: the drone and its drone guns are the support drone mission's reward, paid as the
            // offline server pays a mission won.
            var store = Env.play.reference;
            Env.play.rules.GiveReward(Env.play.rules.GetRewardsForMission(store.Get<MissionRef>("Mission_002"), true), DateTime.UtcNow, EventSource.Game);
            var gun = store.Get<SupportDroneWeaponRef>("drone_gun");
            OpensAndGoesBack<SupportDroneScreen>(menu, s => s.Init());
            OpensAndGoesBack<SupportDroneWeaponScreen>(menu, s => s.Init(gun, 0));
            OpensAndGoesBack<FuseItemsScreen>(menu, s => s.Init(gun, 0, new List<FuseItemData>()));
            Cmd_createClan.Status? created = null;
            Env.clan.CreateClan("OWLS", "", "", ClanState.JoinType.AnyoneCanJoin, 1, 0, status => created = status);
            Frames.RunUntil(() => created != null);
            OpensAndGoesBack<ClanContributionScreen>(menu, null);

            // A found duel's screen opens for a player who bought no gun: the new game's starter
            // assault is the gun for the opponent's short-range rooms.
            Cmd_findOpponent.Response found = null;
            Env.play.TryToFindOpponent((currency, price, conversion) =>
                Env.play.FindOpponent(null, currency, price, conversion, response => found = response), null);
            Frames.RunUntil(() => found != null);
            OpensAndGoesBack<PVPMatchupScreen>(menu, s => s.Setup(found));

            // The invasion screen shows the bot of the PvP event that the synced leaderboards hold
            // as running; the offline game syncs none, so the screen hands over to the PvP landing.
            log = Logged(() => menu.SwitchTo<InvasionMatchupScreen>(s => s.Setup(true)),
                () => menu.GetCurrentScreen() is PVPLandingScreen && menu.IsSwitchEnabled);
            Assert.IsType<PVPLandingScreen>(menu.GetCurrentScreen());
            Assert.False(log.Contains("Exception"), log);
        }
    }
}
