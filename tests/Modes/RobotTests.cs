using System;
using System.Collections.Generic;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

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

        static void Tap(Component button) { button.gameObject.SendMessage("OnClick"); }

        // The base screen's robots plate opens the robot slots screen.
        static RobotSlotsScreen OpenRobotSlots(ScreensManager menu)
        {
            menu.SwitchTo<RobotSlotsScreen>(s => s.Init());
            Frames.RunUntil(() => menu.GetCurrentScreen() is RobotSlotsScreen && menu.IsSwitchEnabled);
            return (RobotSlotsScreen)menu.GetCurrentScreen();
        }

        // The robot box, paid with a robotoken (the robot tutorial's gift), drops two copies of the
        // robot. On the robot slots screen the robot is first put in the slot that the second
        // mission opens, which is refused, then in the open slot. Its store page (the provider that
        // the robot page makes) evolves it with its second copy, and the screen opened again shows
        // the evolved robot's power.
        [Fact]
        public void ARobotIsBoughtPutInASlotEvolvedAndCounted()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            var inventory = Env.play.rules.gameState.Inventory;
            Env.play.rules.GetCurrencyRules().AddCurrency("robotokens", 1);
            List<KeyValuePair<string, Action>> won = null;
            Env.play.BuyAndOpenMysteryBox(Env.play.reference.Get<StoreItemRef>("box_robots"), "robotokens", 1, false, rewards => won = rewards);
            Frames.RunUntil(() => won != null, 100);
            won.ForEach(reward => reward.Value());
            Assert.Equal(0, Amount("robotokens"));
            Assert.Equal(2, inventory.GetRobotCount("robot_guardian"));

            ScreensManager menu = Menus.MenuScreensTests.MenuScene();
            RobotSlotsScreen screen = OpenRobotSlots(menu);
            Assert.False(screen.powerBlock.activeSelf);
            RobotSlotPlate open = screen.GetPlateOfSlot((InternedString)"robot_slot_1");
            RobotSlotPlate locked = screen.GetPlateOfSlot((InternedString)"robot_slot_2");
            RobotSelectionPlate robot = screen.GetRobotSelectionPlate((InternedString)"robot_guardian");
            Assert.Equal(RobotSlotPlate.Status.Locked, locked.status);

            Tap(locked.changeButton);
            Tap(robot.equipButton);
            Assert.Null(inventory.GetRobotInSlot("robot_slot_2"));
            Assert.Equal(RobotSlotPlate.Status.Locked, locked.status);
            Tap(open.changeButton);
            Tap(robot.equipButton);
            Assert.Equal("robot_guardian", inventory.GetRobotInSlot("robot_slot_1"));
            Assert.Equal(RobotSlotPlate.Status.Equipped, open.status);
            Assert.Equal("100", screen.currentPower.nonLocalizedText);

            long sc = Amount("sc");
            var page = new RobotStoreInfoProvider();
            page.Init(Env.play.reference.Get<StoreItemRef>("store_robot_guardian"));
            Assert.Equal(1, page.GetPartsCount());
            page.Upgrade("sc");
            Assert.Equal(1, inventory.GetRobotLevel("robot_guardian"));
            Assert.Equal(1, inventory.GetRobotCount("robot_guardian"));
            Assert.Equal(sc - 200, Amount("sc"));
            Assert.Equal(2, page.GetItemTier());

            Assert.Same(screen, OpenRobotSlots(menu));
            Assert.True(screen.powerBlock.activeSelf);
            Assert.Equal("150", screen.currentPower.nonLocalizedText);
        }

        // The robot tutorial gives a robotoken, which its spin of the robotoken box spends on
        // nanocrystals; a step it has passed is not given again, and it ends completed.
        [Fact]
        public void TheRobotTutorialGivesARobotokenThatItsSpinSpends()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Env.play.SetMDUTutorialState(MDUTutorialState.GaveRoboToken);
            Assert.Equal(1, Amount("robotokens"));

            Env.play.rules.ConsumeRobotokenForMDUTMysteryBox();
            Env.play.rules.GiveMDUTMysteryBoxReward();
            Env.play.SetMDUTutorialState(MDUTutorialState.MysteryBoxSpun, string.Empty, string.Empty, false);
            Assert.Equal(0, Amount("robotokens"));
            Assert.Equal(1, Amount("nanocrystals"));

            Env.play.SetMDUTutorialState(MDUTutorialState.GaveRoboToken);
            Assert.Equal(0, Amount("robotokens"));
            Env.play.SetMDUTutorialState(MDUTutorialState.Completed);
            Assert.True(Env.play.IsMDUTutorialCompleted());
        }
    }
}
