using System.Linq;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using static Tests.Menus.MenuJobsTests;
using static Tests.Menus.MenuScreensTests;
using static Tests.Social.ClanTapsTests;
using static Tests.Social.ClanJobsTests;

namespace Tests.Social
{
    // The contribution screen's pages, opened from the clans tab, by taps, answered by the offline server.
    public class ClanContributionPagesTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        // The contribution screen of the player's clan, opened by the clans tab's contribution button.
        static ClanContributionScreen ContributionScreen(ScreensManager menu)
        {
            Click(Button(ClansTab(menu).GetComponentInChildren<ClanOverviewInClanPageContent>(), "ContributionButton"));
            return Opened<ClanContributionScreen>(menu);
        }

        // Soft currency contributed from the currency page, its slider dragged that far; the success
        // told, and the level-up of his own contribution, where it rises, closed by its next button.
        static void ContributedCurrency(ClanContributionScreen screen, float slid, bool levelUp)
        {
            screen.GetComponentInChildren<ClanContributionCurrencyPage>().currencySlider.value = slid; // as the player drags it
            Click(screen.contributeButton);
            ClanJobsTests.Closed("LID_CONTRIBUTION_SUCCESSFUL");
            if (levelUp)
                Click(Button(Shown<ClanContributionLevelUp>(), "NextButton"));
        }

        // A member contributes 100 clan xp, which takes his clan to its second level, and leaves the
        // game and comes back (offline, the session restarts and the clan is read anew): the clans
        // screen shows his clan with the xp and level that the contribution gave it.
        [Fact]
        public void AClansContributionIsKeptOverAResume()
        {
            StartedPastTheTutorial();
            MadeAClan();
            ScreensManager menu = MenuScene();
            Taps(() => ContributedCurrency(ContributionScreen(menu), 0.5f, true));
            Assert.Equal(2, Env.clan.rules.GetClanLevel());
            menu = Resumed(menu);
            Taps(() => ClansTab(menu));
            Assert.Equal(100, Env.clan.rules.GetClanXP());
            Assert.Equal(2, Env.clan.rules.GetClanLevel());
        }

        // A member with three drone guns, 10 clan xp short of the day's limit, opens the drone weapons
        // page by its tab: his guns' plate takes two taps, each worth 5 clan xp, and refuses a third,
        // past the limit. The contribute button sends the two: the server accepts them, the guns are
        // taken and their xp counted to the clan, and the day's limit is reached.
        [Fact]
        public void DroneWeaponsAreContributedFromTheirPage()
        {
            StartedPastTheTutorial();
            MadeAClan();
            Env.play.rules.GiveStoreItems(new System.Collections.Generic.List<string> { "store_drone_gun_3" }, EventSource.Game); // as Mission_002's win pays them
            var inventory = Env.play.rules.gameState.Inventory;
            ScreensManager menu = MenuScene();
            var screen = ContributionScreen(menu);
            Taps(() =>
            {
                ContributedCurrency(screen, 0.95f, true);
                Click(Button(screen, "Tabs/DroneWeaponsTab"));
                var page = screen.GetComponentInChildren<ClanContributionDroneWeaponsPage>();
                var plate = page.Grid.GetComponentsInChildren<ClanContributionDroneWeaponItem>().Single();
                for (int i = 0; i < 3; i++)
                    Click(plate.gameObject);
                Assert.Equal(2, plate.DroneWeaponItem.count);
                Assert.False(plate.ButtonPlus.activeSelf);
                Click(screen.contributeButton);
                ClanJobsTests.Closed("LID_CONTRIBUTION_SUCCESSFUL");
            });
            Assert.Equal(200, Env.clan.rules.GetClanXP());
            Assert.Equal(1, inventory.GetSupportDroneWeapons().Single().Count);
            Assert.True(Env.clan.rules.IsDailyLimitReached());
            Assert.True(screen.DailyLimitPage.gameObject.activeSelf);
        }

        // A member at the day's limit taps the daily limit page's reset button: the server accepts it,
        // its price in hard currency is taken, and the currency page is back to contribute on. At the
        // limit again, the second reset of the day, which costs more hard currency than he holds, is
        // refused in its dialog, and the limit stays.
        [Fact]
        public void TheDailyLimitIsResetFromItsButton()
        {
            StartedPastTheTutorial();
            MadeAClan();
            ScreensManager menu = MenuScene();
            var screen = ContributionScreen(menu);
            long hc = Amount("hc");
            Taps(() =>
            {
                ContributedCurrency(screen, 1f, true);
                Click(Button(screen.DailyLimitPage, "ResetButton"));
                ClanJobsTests.Closed("LID_DAILY_LIMIT_RESET_SUCCESSFUL");
                Assert.False(screen.DailyLimitPage.gameObject.activeSelf);
                Assert.Equal(0, Env.clan.rules.GetContributedToday());
                Assert.Equal(hc - 20, Amount("hc"));

                ContributedCurrency(screen, 1f, false);
                Click(Button(screen.DailyLimitPage, "ResetButton"));
                ClanJobsTests.Closed("LID_NOT_ENOUGH_HC_BODY");
            });
            Assert.Equal(hc - 20, Amount("hc"));
            Assert.Equal(400, Env.clan.rules.GetClanXP());
            Assert.True(Env.clan.rules.IsDailyLimitReached());
            Assert.True(screen.DailyLimitPage.gameObject.activeSelf);
        }

        // What a level bar shows: the clan's level on the plate of its level, on the next level's plate
        // the clan's xp past its level's and how much more the next level takes, and how far the bar
        // reaches.
        static (string level, string xp, string toNextLevel, int width) LevelBar(ClanXPBar bar)
        {
            Frames.RunUntil(() => bar.levelPlatesParent.childCount > 0); // the plates, laid out as the bar starts
            var shown = bar.levelPlatesParent.GetComponentsInChildren<ClanLevelPlateState>();
            var current = shown.Single(plate => plate.state == ClanLevelPlate.State.Current);
            var next = shown.Single(plate => plate.state == ClanLevelPlate.State.Next);
            return (current.levelValue.nonLocalizedText, next.currentXp.nonLocalizedText, next.xpToNextLevel.nonLocalizedText, bar.xpBar.width);
        }

        // A leader's new clan, on the clans tab's overview and on the contribution screen that it
        // opens: the level bar shows level 1 and 0 of the 100 clan xp that level 2 takes, the bar at
        // its first plate. He contributes 50: the screen shows 50 of 100, the bar halfway to the next
        // plate. He contributes 150 more, to the day's limit, which takes the clan to level 2: back on
        // the clans tab, the overview shows level 2 and 100 of the 900 more that level 3 takes.
        [Fact]
        public void TheLevelBarShowsTheClansLevelAndXp()
        {
            StartedPastTheTutorial();
            MadeAClan();
            ScreensManager menu = MenuScene();
            Taps(() =>
            {
                Assert.Equal(("1", "0", "/ 100", 100), LevelBar(ClansTab(menu).GetComponentInChildren<ClanOverviewInClanPageContent>().clanXPBar));
                var screen = ContributionScreen(menu);
                Assert.Equal(("1", "0", "/ 100", 100), LevelBar(screen.levelingBar));
                ContributedCurrency(screen, 0.25f, false);
                Assert.Equal(("1", "50", "/ 100", 300), LevelBar(screen.levelingBar));
                ContributedCurrency(screen, 1f, true);
                Assert.Equal(("2", "100", "/ 900", 144), LevelBar(ClansTab(menu).GetComponentInChildren<ClanOverviewInClanPageContent>().clanXPBar));
            });
        }
    }
}
