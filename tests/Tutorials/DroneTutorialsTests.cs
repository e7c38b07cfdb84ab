using System.Linq;
using Services;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Tutorials
{
    // The drone tutorials, run by taps on the menu's screens as the player makes them.
    public class DroneTutorialsTests : System.IDisposable
    {
        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            LeaveTheMenu();
        }

        // A tutorial takes the player longer in the menu than the game waits on a device with no
        // network before it asks for a restart: the device is on one.
        internal static void OnANetwork()
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        static InventoryData Inventory { get { return Env.play.rules.gameState.Inventory; } }

        // The tutorial's next tap goes to the object on the screen that it points at.
        internal static void Tap(GameObject button, System.Func<bool> until)
        {
            string log = Logged(() => Click(button), until);
            Assert.True(until(), log);
        }

        // The object on the screen in front that a tutorial step looks up, if it shows.
        internal static GameObject Element(TutorialElements.ItemType type)
        {
            return Object.FindObjectsOfType<TutorialElement>().SingleOrDefault(e => e.ItemType == type && e.gameObject.activeInHierarchy)?.gameObject;
        }

        // The menu first shows the player its dialogs (the log of the base's defences, the VIP
        // event's start, the next region's early unlock), which their close buttons close (the
        // log's is named Button); then the tutorial starts.
        internal static void ClosedTheMenusDialogsUntil(System.Func<bool> started)
        {
            for (int frame = 0; frame < 600 && !started(); frame++)
            {
                var dialog = Object.FindObjectOfType<ModalDialogContent>();
                if (dialog != null)
                    Click((dialog.transform.Find("CloseButton") ?? dialog.transform.Find("Button")).gameObject);
                Frames.RunUntil(() => false, 1);
            }
            Assert.True(started());
        }

        // The support drone mission won gives the support drone and its drone guns; in the menu
        // its tutorial starts and leads the player by taps, each on the one control it leaves
        // open: the base, the Drones plate, the drone's minigun slot, the equip button of a drone
        // gun and its upgrade button; its drone weapon screen ends it, and the server's completion
        // equips a drone gun and fuses two more into it; its completion dialog's OK button closes
        // the tutorial. The next mission, Mission_003, played from its briefing, loads: its
        // gameplay starts with the drone beside the player, the drone gun in its minigun slot,
        // and the boss's death wins it.
        [Fact]
        public void TheSupportDroneMissionGivesTheDroneAndItsTutorialRunsToItsEnd()
        {
            NoDialogsLeft();
            OnANetwork(); // offline, the no-connection dialog would come up, two fights in
            Play.PlayJobsTests.PlayedToLevelTwo();
            Play.PlayJobsTests.PastTheLevelUp();
            Assert.True(Inventory.HasSupportDrone("Support_drone_1"));
            ScreensManager menu = MenuScene();
            ClosedTheMenusDialogsUntil(() => TutorialProps.SupportDroneTutorialInProgress);

            Tap(menu.BottomBoard.BaseButton.gameObject, () => menu.GetCurrentScreen() is BaseCategoriesScreen);
            // The step leaves only the Drones plate open to taps: the robots' plate takes none.
            Click(((BaseCategoriesScreen)menu.GetCurrentScreen()).RobotsPlate.gameObject);
            Frames.RunUntil(() => false, 30);
            Assert.IsType<BaseCategoriesScreen>(menu.GetCurrentScreen());
            Tap(Element(TutorialElements.ItemType.Drones), () => menu.GetCurrentScreen() is SupportDroneScreen);
            Tap(menu.GetCurrentScreen().GetComponentsInChildren<SupportDroneWeaponPlate>().Single(p => p.WeaponSlotRef.id == "slot_minigun").gameObject,
                () => menu.GetCurrentScreen() is StoreScreen);
            Tap(Element(TutorialElements.ItemType.Equip), () => Inventory.GetEquippedSupportDroneWeaponsIndexes().Count == 1);
            Tap(Element(TutorialElements.ItemType.Upgrade), () => menu.GetCurrentScreen() is SupportDroneWeaponScreen);
            Frames.RunUntil(() => Object.FindObjectOfType<StandardDialog>() != null);
            Tap(Object.FindObjectOfType<StandardDialog>().transform.Find("OkGroup/ButtonOK").gameObject, () => !TutorialProps.SupportDroneTutorialInProgress);

            Assert.True(Env.play.rules.gameState.SupportDroneTutorialCompleted);
            var gun = Env.play.rules.GetEquippedSupportDroneWeaponsData().Single();
            Assert.Equal("drone_gun", gun.Id);
            Assert.Equal(5, gun.Xp);
            Assert.Null(Env.supportDroneTutorial);

            Menus.MenuJobsTests.PlayedFromItsBriefing(menu, "Mission_003");
            Gameplay.MissionEndTests.Loaded();
            Assert.Equal("Mission_003", PrototypeGame.Mission.Ref.id);
            PlayerController player = GameplayController.PlayerController;
            var drone = player.ProtagonistSupportDrone;
            Assert.True(drone.gameObject.activeInHierarchy);
            Assert.InRange(Vector3.Distance(player.Protagonist.transform.position, drone.transform.position), 0.5f, 2f);
            Assert.IsType<Zenmetor.ContractKiller3.SupportDrone.SupportDroneWeapon_Minigun_Player>(drone.weapons.Single());
            Assert.Same(drone.Model.WeaponSlots[0], drone.weapons[0].transform.parent);
            GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
            Frames.RunUntil(() => false, 2 * 30); // the player fights for a few seconds
            Gameplay.MissionEndTests.Hit(Gameplay.ObjectiveSuccessTests.Enemy("drone_boss"), 1000f);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            Assert.True(Env.play.rules.IsMissionCompleted("Mission_003"));
        }

        // A player who won the support drone mission and is past its tutorial (whose completion
        // equips a drone gun) starts the game again.
        internal static void PastTheSupportDroneTutorial()
        {
            NoDialogsLeft();
            Play.PlayJobsTests.PlayedToLevelTwo();
            Play.PlayJobsTests.PastTheLevelUp();
            Env.play.CompleteSupportDroneTutorial();
            Frames.RunUntil(() => Env.play.rules.gameState.SupportDroneTutorialCompleted);
            ((CGSOffline)Env.cgs).SaveOfflineGame();
            Started.Program(newGame: false);
            LoadingScreen.HideImmediately();
        }

        // That player, on a network (where the store's pages read their packs' status), in the menu
        // on its landing screen, its dialogs closed.
        internal static ScreensManager InTheMenuPastTheSupportDroneTutorial()
        {
            PastTheSupportDroneTutorial();
            OnANetwork();
            ScreensManager menu = MenuScene();
            ClosedTheMenusDialogsUntil(() => menu.GetCurrentScreen() is LandingScreen && Object.FindObjectOfType<ModalDialogContent>() == null);
            return menu;
        }

        // The base's Drones plate, then a weapon slot's plate on the drone's screen, each tapped until
        // what it opens shows.
        internal static void TappedToTheSlot(ScreensManager menu, string slot, System.Func<bool> until)
        {
            Tap(menu.BottomBoard.BaseButton.gameObject, () => menu.GetCurrentScreen() is BaseCategoriesScreen);
            Tap(Element(TutorialElements.ItemType.Drones), () => menu.GetCurrentScreen() is SupportDroneScreen);
            Tap(menu.GetCurrentScreen().GetComponentsInChildren<SupportDroneWeaponPlate>().Single(p => p.WeaponSlotRef.id == slot).gameObject, until);
        }

        // The drone tutorial's taps to its craft: the minigun slot, the story dialog that introduces
        // the craft, and the craft button, which the server answers as the tutorial completes.
        internal static void CraftedInTheDroneTutorial(ScreensManager menu)
        {
            TappedToTheSlot(menu, "slot_minigun", () => Object.FindObjectOfType<StoryDialog>() != null);
            Tap(Object.FindObjectOfType<StoryDialog>().transform.Find("Button").gameObject, () => Element(TutorialElements.ItemType.Craft)?.GetComponent<Collider>().enabled == true);
            Tap(Element(TutorialElements.ItemType.Craft), () => Env.play.rules.gameState.DroneTutorialCompleted);
        }

        // A player past the support drone tutorial buys the parts of the tutorial's drone weapon;
        // in the menu the drone tutorial starts and leads the player by taps: the base, the Drones
        // plate and the drone's minigun slot; the store selects the drone gun, whose craft the
        // story dialog introduces and the craft button starts: the server crafts it from the parts
        // as the tutorial completes, the store shows it and its equip button equips it, and the
        // story dialog that follows, closed, ends the tutorial.
        [Fact]
        public void TheDroneTutorialCraftsAndEquipsItsDroneWeapon()
        {
            PastTheSupportDroneTutorial();
            var equipped = Env.play.rules.GetEquippedSupportDroneWeaponsData().Single();
            for (int i = 0; i < 3; i++)
                Env.play.BuyCountable(Env.play.reference.Get<Zenmetor.ContractKiller3.Model.StoreItemRef>("store_part_drone_gun"), "hc", 5, false);
            OnANetwork();
            ScreensManager menu = MenuScene();
            ClosedTheMenusDialogsUntil(() => TutorialProps.DroneTutorialInProgress);

            CraftedInTheDroneTutorial(menu);
            Assert.Equal(0, Inventory.GetCountableItemCount("part_drone_gun"));
            var crafted = Inventory.GetSupportDroneWeapons().Last();
            Assert.NotEqual(equipped.Inventory_index, crafted.Inventory_index);

            Frames.RunUntil(() => Element(TutorialElements.ItemType.Equip)?.GetComponent<Collider>().enabled == true);
            Tap(Element(TutorialElements.ItemType.Equip), () => Object.FindObjectOfType<StoryDialog>() != null);
            Assert.Equal(new[] { crafted.Inventory_index }, Inventory.GetEquippedSupportDroneWeaponsIndexes());
            Tap(Object.FindObjectOfType<StoryDialog>().transform.Find("Button").gameObject, () => !TutorialProps.DroneTutorialInProgress);
            Assert.Null(Env.droneTutorial);
        }
    }
}
