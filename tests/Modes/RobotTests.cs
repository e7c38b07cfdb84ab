using System;
using System.Collections.Generic;
using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Modes
{
    // Robots guard the base: won from the robot box, put in a slot of the robot slots screen,
    // evolved from their store page and counted in the screen's defence power.
    public class RobotTests : IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        static long Amount(string currency) { return Env.play.rules.GetCurrencyRules().GetCurrencyAmount(currency); }

        // The store's page of a category, opened from its plate on the store tab.
        internal static StoreScreen OpenStore(ScreensManager menu, string plate)
        {
            Click(menu.BottomBoard.StoreButton.gameObject);
            Click(Opened<StoreCategoriesScreen>(menu).transform.Find(plate).gameObject);
            StoreScreen store = Opened<StoreScreen>(menu);
            Frames.RunUntil(() => false, 1); // it selects its first plate
            return store;
        }

        // The robot box's page on the deals, shown from its plate.
        static StoreScreenContentMysteryBox RobotBox(StoreScreen deals)
        {
            Click(deals.GetComponentsInChildren<MysteryBoxItemPlate>().Single(p => p.Item.id == "box_robots").gameObject);
            Frames.RunUntil(() => false, 1); // its page's buy button takes clicks from the next frame
            return (StoreScreenContentMysteryBox)deals.GetCurrentStoreScreenContent();
        }

        // The robot tutorial's next step starts on the frame after a tap or a screen has opened.
        static void Next() { Frames.RunUntil(() => false, 1); }

        static T Led<T>(ScreensManager menu) where T : BaseScreen
        {
            T screen = Opened<T>(menu);
            Next();
            return screen;
        }

        internal static void Spin(StoreScreenContentMysteryBox box)
        {
            Click(box.StoreBuyButtonNormal.gameObject);
            Frames.RunUntil(() => box.ClaimButton.activeSelf, 100);
        }

        // The repeatable mission's win pays a robotoken. The deals plate opens the deals, whose
        // robot box's page spins the box for it: its claim button gives the two copies of the robot
        // that the box drops. On the robot slots screen, opened from the base tab's robots plate, the
        // robot is first put in the slot that the second mission opens, which is refused, then in
        // the open slot. The screen's store button opens its page, whose buy button evolves it with
        // its second copy, and back on the screen it shows the evolved robot's power.
        [Fact]
        public void ARobotIsWonFromTheRobotBoxPutInASlotEvolvedAndCounted()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            var inventory = Env.play.rules.gameState.Inventory;
            EndlessModeTests.Win("Mission_003");
            Assert.Equal(1, Amount("robotokens"));
            ScreensManager menu = MenuScene();

            var box = RobotBox(OpenStore(menu, "DealsPlate"));
            Assert.False(box.ClaimButton.activeSelf);
            Spin(box);
            Assert.Equal(0, Amount("robotokens"));
            Assert.Equal(0, inventory.GetRobotCount("robot_guardian"));
            Click(box.ClaimButton);
            Assert.Equal(2, inventory.GetRobotCount("robot_guardian"));
            Assert.False(box.ClaimButton.activeSelf);

            Click(menu.BottomBoard.BaseButton.gameObject);
            Click(Opened<BaseCategoriesScreen>(menu).RobotsPlate.gameObject);
            RobotSlotsScreen screen = Opened<RobotSlotsScreen>(menu);
            Assert.False(screen.powerBlock.activeSelf);
            RobotSlotPlate open = screen.GetPlateOfSlot((InternedString)"robot_slot_1");
            RobotSlotPlate locked = screen.GetPlateOfSlot((InternedString)"robot_slot_2");
            RobotSelectionPlate robot = screen.GetRobotSelectionPlate((InternedString)"robot_guardian");
            Assert.Equal(RobotSlotPlate.Status.Locked, locked.status);

            Click(locked.changeButton.gameObject);
            Click(robot.equipButton.gameObject);
            Assert.Null(inventory.GetRobotInSlot("robot_slot_2"));
            Assert.Equal(RobotSlotPlate.Status.Locked, locked.status);
            Click(open.changeButton.gameObject);
            Click(robot.equipButton.gameObject);
            Assert.Equal("robot_guardian", inventory.GetRobotInSlot("robot_slot_1"));
            Assert.Equal(RobotSlotPlate.Status.Equipped, open.status);
            Assert.Equal("100", screen.currentPower.nonLocalizedText);

            long sc = Amount("sc");
            Click(screen.transform.Find("StoreButton").gameObject);
            var page = (StoreScreenContentRobo)Opened<StoreScreen>(menu).GetCurrentStoreScreenContent();
            Frames.RunUntil(() => false, 1); // its buy buttons take clicks from the next frame
            Assert.Equal("1/1", page.PartsLabel.nonLocalizedText);
            Click(page.BuyButtonsRoot.GetComponentInChildren<StoreBuyButton>().gameObject);
            Frames.RunUntil(() => inventory.GetRobotLevel("robot_guardian") == 1, 100);
            Assert.Equal(1, inventory.GetRobotCount("robot_guardian"));
            Assert.Equal(sc - 200, Amount("sc"));
            Assert.Equal("2", page.TierLabel.nonLocalizedText);

            Click(menu.TopBoard.BackButton);
            screen = Opened<RobotSlotsScreen>(menu);
            Assert.True(screen.powerBlock.activeSelf);
            Assert.Equal("150", screen.currentPower.nonLocalizedText);
        }

        // The robot slots screen's store button opens the robot page, which lists the robot once,
        // as it stays over the frames; its redirect button goes to the deals on the robot box that
        // drops the robot, whose page is shown.
        [Fact]
        public void TheRobotPageListsEachRobotOnceAndRedirectsToTheRobotBox()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            Click(menu.BottomBoard.BaseButton.gameObject);
            Click(Opened<BaseCategoriesScreen>(menu).RobotsPlate.gameObject);
            Click(Opened<RobotSlotsScreen>(menu).transform.Find("StoreButton").gameObject);
            StoreScreen store = Opened<StoreScreen>(menu);
            Frames.RunUntil(() => false, 10);
            Assert.Equal("robots", StoreScreen.displaySettings.categoryId);
            Assert.Equal(new[] { "store_robot_guardian" }, store.Grid.GetComponentsInChildren<BaseItemPlate>().Select(p => (string)p.Item.id));

            var page = (StoreScreenContentRobo)store.GetCurrentStoreScreenContent();
            Click(page.transform.Find("RedirectButton").gameObject);
            Frames.RunUntil(() => StoreScreen.displaySettings.categoryId == "deals" && menu.IsSwitchEnabled);
            Frames.RunUntil(() => store.GetCurrentStoreScreenContent() is StoreScreenContentMysteryBox, 10);
            Assert.Equal("deals", StoreScreen.displaySettings.categoryId);
            Assert.Equal("box_robots", ((StoreScreenContentMysteryBox)store.GetCurrentStoreScreenContent()).ItemRef.id);
        }

        // A player past the elite tutorial who wins a robot from the box for Mission_003's robotoken
        // is led by the robot tutorial from the landing screen, through taps on what it leaves
        // tappable (not the store tab, while it points at the base tab): the robots plate, the robot
        // slots screen's store button, the stats dialog, back, the open slot's equip and the robot's,
        // which put the robot in the slot; back, the store tab, the deals plate and the robot box's
        // spin for the robotoken that it gives, whose claim brings its last dialog. Its OK ends the
        // tutorial, and the menu takes taps again; the robotoken it gave is not given again.
        [Fact]
        public void TheRobotTutorialLeadsByTapsToTheRobotEquippedAndTheBoxSpun()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            Env.play.SetEliteModeTutorialState(EliteModeTutorialState.Completed);
            var inventory = Env.play.rules.gameState.Inventory;
            EndlessModeTests.Win("Mission_003");
            ScreensManager menu = MenuScene();
            foreach (var popup in Resources.FindObjectsOfTypeAll<ModalDialogContent>()) popup.Destroy();
            var box = RobotBox(OpenStore(menu, "DealsPlate"));
            Spin(box);
            Click(box.ClaimButton);

            Led<LandingScreen>(menu);
            var storeTab = menu.BottomBoard.StoreButton.GetComponent<Collider>();
            Frames.RunUntil(() => !storeTab.enabled, 10); // the tutorial's arrow is at the base tab
            Assert.False(storeTab.enabled);
            Click(menu.BottomBoard.BaseButton.gameObject);
            Click(Led<BaseCategoriesScreen>(menu).RobotsPlate.gameObject);
            Click(Led<RobotSlotsScreen>(menu).transform.Find("StoreButton").gameObject);
            Led<StoreScreen>(menu);
            HelpDialog stats = null;
            Frames.RunUntil(() => (stats = UnityEngine.Object.FindObjectOfType<HelpDialog>()) != null, 10);
            Click(stats.transform.Find("Button").gameObject);
            Next();
            Click(menu.TopBoard.BackButton);
            RobotSlotsScreen screen = Led<RobotSlotsScreen>(menu);
            Click(screen.GetPlateOfSlot((InternedString)"robot_slot_1").equipButton.gameObject);
            Click(screen.GetRobotSelectionPlate((InternedString)"robot_guardian").equipButton.gameObject);
            Assert.Equal("robot_guardian", inventory.GetRobotInSlot("robot_slot_1"));
            Assert.Equal(MDUTutorialState.RobotEquipped, Env.play.rules.gameState.MDUTutorialState);
            Next();

            Click(menu.TopBoard.BackButton);
            Led<BaseCategoriesScreen>(menu);
            Click(menu.BottomBoard.StoreButton.gameObject);
            Click(Led<StoreCategoriesScreen>(menu).transform.Find("DealsPlate").gameObject);
            box = (StoreScreenContentMysteryBox)Led<StoreScreen>(menu).GetCurrentStoreScreenContent();
            Assert.Equal(1, Amount("robotokens"));
            Spin(box);
            Click(box.ClaimButton);
            StandardDialog last = null;
            Frames.RunUntil(() => (last = UnityEngine.Object.FindObjectOfType<StandardDialog>()) != null, 10);
            Click(last.OkCancelGroup.transform.Find("ButtonCancel").gameObject);
            Frames.RunUntil(() => Env.play.IsMDUTutorialCompleted(), 10);
            Assert.True(Env.play.IsMDUTutorialCompleted());
            Assert.True(storeTab.enabled);
            Assert.Equal(0, Amount("robotokens"));
            Assert.Equal(1, Amount("nanocrystals"));
            Env.play.SetMDUTutorialState(MDUTutorialState.GaveRoboToken); // a state passed is not given again
            Assert.Equal(0, Amount("robotokens"));
        }
    }
}
