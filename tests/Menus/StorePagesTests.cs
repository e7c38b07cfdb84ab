using System;
using System.IO;
using System.Linq;
using System.Text;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Menus
{
    // The store's pages as the player taps through them: the mystery box between its spin and its
    // claim, every plate's page, and the open store told of a price override and of a trap won.
    public class StorePagesTests : IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        static long Amount(string currency) { return Env.play.rules.GetCurrencyRules().GetCurrencyAmount(currency); }

        // The player taps the plate and its page comes up.
        static StoreScreenContentAbstract Page(StoreScreen store, BaseItemPlate plate)
        {
            Click(plate.gameObject);
            Frames.RunUntil(() => false, 1); // its page's buttons take clicks from the next frame
            return store.GetCurrentStoreScreenContent();
        }

        // The robot box spun once shows only its claim button: its buy button, with its currency
        // icon, is gone, so a tap on it spins nothing more while the player still holds a robotoken.
        // The claim gives the box's two robots and brings the buy button back.
        [Fact]
        public void AMysteryBoxSpunShowsOnlyItsClaimButtonUntilItsDropsAreClaimed()
        {
            StartedPastTheTutorial();
            Env.play.rules.GetCurrencyRules().AddCurrency("robotokens", 2);
            ScreensManager menu = MenuScene();
            StoreScreen deals = Modes.RobotTests.OpenStore(menu, "DealsPlate");
            var box = (StoreScreenContentMysteryBox)Page(deals, deals.GetComponentsInChildren<MysteryBoxItemPlate>().Single(p => p.Item.id == "box_robots"));
            GameObject buy = box.StoreBuyButtonNormal.gameObject;
            Assert.True(buy.activeInHierarchy);
            Assert.False(box.ClaimButton.activeSelf);

            string log = Logged(() => Click(buy), () => box.ClaimButton.activeSelf);
            Assert.DoesNotContain("Exception", log);
            Assert.True(box.ClaimButton.activeSelf);
            Assert.False(buy.activeInHierarchy);
            Assert.True(box.StoreBuyButtonNormal.icon.gameObject.activeSelf);
            Click(buy);
            Frames.RunUntil(() => false, 30);
            Assert.Equal(1, Amount("robotokens"));
            Assert.False(buy.activeInHierarchy);

            Click(box.ClaimButton);
            Assert.Equal(2, Env.play.rules.gameState.Inventory.GetRobotCount("robot_guardian"));
            Assert.False(box.ClaimButton.activeSelf);
            Assert.True(buy.activeInHierarchy);
        }

        // A player who holds the support drone and its guns, as Mission_002's reward gives them,
        // taps every plate of the store's weapons and deals: each opens its own page.
        [Fact]
        public void EveryStorePlateOpensItsPage()
        {
            StartedPastTheTutorial();
            var reference = Env.play.reference;
            Env.play.rules.GiveReward(Env.play.rules.GetRewardsForMission(reference.Get<MissionRef>("Mission_002"), true), DateTime.UtcNow, EventSource.Game);
            ScreensManager menu = MenuScene();
            foreach (string category in new[] { "WeaponsPlate", "DealsPlate" })
            {
                StoreScreen store = Modes.RobotTests.OpenStore(menu, category);
                var tapped = new System.Collections.Generic.HashSet<string>();
                foreach (float at in new[] { 0f, 0.5f, 1f }) // the player scrolls the list
                {
                    store.ScrollBar.value = at;
                    Frames.RunUntil(() => false, 2);
                    foreach (BaseItemPlate plate in store.Grid.GetComponentsInChildren<BaseItemPlate>().Where(p => tapped.Add(p.Item.id)))
                    {
                        StoreScreenContentAbstract page = null;
                        string log = Logged(() => page = Page(store, plate));
                        Assert.True(page != null, plate.Item.id + " opens no page");
                        Assert.False(log.Contains("Exception"), plate.Item.id + "'s page:\n" + log);
                    }
                }
                Assert.True(tapped.Count > 3);
                Click(menu.BottomBoard.HomeButton.gameObject);
                Opened<LandingScreen>(menu);
            }
        }

        // The gold sniper sells for real money: its page's buy button shows the store's price once
        // the store's products are validated. The billing stand-in answers unpaid, so a tap ends in
        // the failed purchase's dialog, which the player closes; the button takes a second tap, which
        // tries the purchase again, and nothing is bought.
        [Fact]
        public void AFailedRealMoneyBuyLeavesItsButtonForASecondTap()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            StoreScreen store = StoreScreenTests.WeaponPage(menu, "store_weapon_sniper_gold");
            StoreBuyButton buy = null;
            Frames.RunUntil(() => (buy = store.GetCurrentStoreScreenContent().GetComponentInChildren<StoreBuyButton>()) != null, 100);
            Assert.Equal("$2.99", buy.CurrencyAmountLabel.nonLocalizedText);
            Frames.RunUntil(() => false, 30); // the store's list has settled on the page
            string refusal = Strings.GetStringFormat("LID_FAILED_TRANSACTION_MESSAGE", Env.play.GetLocalizedName(Env.play.reference.Get<StoreItemRef>("store_weapon_sniper_gold")));
            for (int tap = 0; tap < 2; tap++)
            {
                var before = Resources.FindObjectsOfTypeAll<StandardDialog>();
                StandardDialog failed = null;
                string log = Logged(() => Click(buy.gameObject), () => (failed = Resources.FindObjectsOfTypeAll<StandardDialog>().Except(before).FirstOrDefault()) != null);
                Assert.DoesNotContain("Exception", log);
                Assert.True(failed != null, "tap " + tap + " tried no purchase");
                Assert.Equal(refusal, failed.Message.nonLocalizedText);
                Click(MenuJobsTests.Button(failed, "OkGroup/ButtonOK"));
                Frames.RunUntil(() => failed == null);
            }
            Assert.False(Env.play.rules.gameState.Inventory.HasWeapon("weapon_sniper_gold"));
        }

        // The store is open on the sniper's page when a price override (handed by the content
        // server) starts: the page's buy button shows the old and the new price without a reopen.
        [Fact]
        public void AnOpenStoreShowsTheNewPriceWhenAnOverrideStarts()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            StoreScreen store = StoreScreenTests.WeaponPage(menu, "store_weapon_sniper");
            StoreBuyButton buy = store.GetCurrentStoreScreenContent().GetComponentInChildren<StoreBuyButton>();
            Assert.Equal("300", buy.CurrencyAmountLabel.nonLocalizedText);

            DateTime start = DateTime.UtcNow.AddSeconds(2); // a second at least, in whole seconds
            string patch = "<?xml version=\"1.0\" encoding=\"utf-8\"?><reference_override><override><timings><timing start=\"" + start.ToString("yyyy-MM-ddTHH:mm:ss")
                + "\" end=\"2050-01-01T00:00:00\" /></timings><records refClass=\"StoreItemRef\">"
                + "<record id=\"store_weapon_sniper\" newMainPrice=\"250\" /></records></override></reference_override>";
            Env.overrides.Init(new MemoryStream(Encoding.UTF8.GetBytes(patch)), Env.OnOverrideChanged);
            System.Threading.Thread.Sleep(3500); // past its start and the service's second of slack
            Assert.DoesNotContain("Exception", Logged(() => { }));
            buy = store.GetCurrentStoreScreenContent().GetComponentInChildren<StoreBuyButton>();
            Assert.Equal("250", buy.CurrencyAmountLabel.nonLocalizedText);
            Assert.Equal("300", buy.OldCurrencyAmountLabel.nonLocalizedText);
            Assert.True(buy.Sale.activeSelf);
        }

        // The traps' store is open, from the base's traps plate, on the slowing trap, which the player
        // has none of. The trap is won, by the rules' call that the trap box's claim makes (no tap wins
        // a trap while the traps' store is open): its page and its plate show it held at level 1
        // without a reopen.
        [Fact]
        public void AnOpenStoreShowsTheTrapsPlateWhenATrapIsWon()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            Click(menu.BottomBoard.BaseButton.gameObject);
            Click(Opened<BaseCategoriesScreen>(menu).TrapsPlate.gameObject);
            StoreScreen store = Opened<StoreScreen>(menu);
            Frames.RunUntil(() => false, 2);
            TrapItemPlate plate = store.Grid.GetComponentsInChildren<TrapItemPlate>().Single(p => p.Item.id == "store_trap_slow");
            var page = (StoreScreenContentTrap)Page(store, plate);
            Assert.False(page.LevelBlock.activeSelf);
            Assert.False(plate.Level.activeSelf);

            Env.play.rules.GiveRewardForMysteryBox("store_trap_slow", "box_traps");
            Frames.RunUntil(() => false, 2);
            Assert.True(page.LevelBlock.activeSelf);
            Assert.Equal("1", page.LevelLabel.nonLocalizedText);
            Assert.True(plate.Level.activeSelf);
            Assert.Equal("1", plate.LevelLabelLocalization.nonLocalizedText);
        }

        // The traps' store, from the base's traps plate, on the mine's page.
        static StoreScreenContentTrap MinePage(ScreensManager menu)
        {
            Click(menu.BottomBoard.BaseButton.gameObject);
            Click(Opened<BaseCategoriesScreen>(menu).TrapsPlate.gameObject);
            StoreScreen store = Opened<StoreScreen>(menu);
            Frames.RunUntil(() => false, 2);
            var page = (StoreScreenContentTrap)Page(store, store.Grid.GetComponentsInChildren<TrapItemPlate>().Single(p => p.Item.id == "store_trap_mine"));
            Assert.Same(Env.play.reference.Get<StoreItemRef>("store_trap_mine"), page.ItemRef);
            return page;
        }

        // A trap is not sold, only won and evolved: the mine's page shows no buy button to a player
        // who holds none. The traps box on the deals draws the slowing trap or the mine for each of
        // its two traps; the player, who bought hard currency, spins it by its buy button and claims
        // its traps until he holds two mines. The mine's page then shows its evolve, whose buy button
        // takes its sc and raises the mine to level 2 with the two mines.
        [Fact]
        public void AMineWonFromTheTrapsBoxIsEvolvedOnItsPage()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            var mine = Env.play.reference.Get<TrapRef>("trap_mine");
            Assert.Null(MinePage(menu).BuyButtonsRoot.GetComponentInChildren<StoreBuyButton>());

            Env.play.rules.GetCurrencyRules().AddCurrency("hc", 150);
            Click(menu.BottomBoard.HomeButton.gameObject);
            Opened<LandingScreen>(menu);
            StoreScreen deals = Modes.RobotTests.OpenStore(menu, "DealsPlate");
            var box = (StoreScreenContentMysteryBox)Page(deals, deals.GetComponentsInChildren<MysteryBoxItemPlate>().Single(p => p.Item.id == "box_traps"));
            string log = Logged(() =>
            {
                for (int spin = 0; spin < 15 && Env.play.rules.GetTrapCount(mine) < 2; spin++)
                {
                    Modes.RobotTests.Spin(box);
                    Click(box.ClaimButton);
                    Frames.RunUntil(() => false, 1);
                }
            });
            Assert.DoesNotContain("Exception", log);
            int mines = Env.play.rules.GetTrapCount(mine);
            Assert.True(mines >= 2);
            Assert.Equal(1, Env.play.GetTrapLevel("trap_mine"));

            long sc = Amount("sc");
            StoreScreenContentTrap page = MinePage(menu);
            Click(page.BuyButtonsRoot.GetComponentInChildren<StoreBuyButton>().gameObject);
            Frames.RunUntil(() => Env.play.GetTrapLevel("trap_mine") == 2, 100);
            Assert.Equal(2, Env.play.GetTrapLevel("trap_mine"));
            Assert.Equal(mines - 2, Env.play.rules.GetTrapCount(mine));
            Assert.Equal(sc - 100, Amount("sc"));
        }
    }
}
