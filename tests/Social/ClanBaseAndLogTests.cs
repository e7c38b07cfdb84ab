using System.Linq;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using static Tests.Menus.MenuJobsTests;
using static Tests.Menus.MenuScreensTests;
using static Tests.Social.ClanTapsTests;

namespace Tests.Social
{
    // The clan base setup's discard, the personal contribution's details and the clan war log's way
    // to the clans, by taps.
    public class ClanBaseAndLogTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        // A member of a clan opens its base page, takes the base's edit with the edit button, puts
        // himself and a clan mate on the field's two cells by taps and saves with the finish button.
        // He takes the edit again and swaps the two by taps on their cells; the discard button reads
        // the clan's base back from the server: the saved setup is on the cells, and the edit is freed.
        [Fact]
        public void TheClanBaseSetupsDiscardRestoresTheSavedSetup()
        {
            StartedPastTheTutorial();
            JoinedTheFirstClanOnOffer();
            string me = Env.clan.API.PlayerInfo.playerId;
            ScreensManager menu = MenuScene();
            var page = BasePage(menu);
            CellGui[] cells = page.GetComponentsInChildren<CellGui>();
            string[] Defenders() => cells.Select(c => Env.clan.defenderRules.GetDefender(c.coord)).ToArray();
            Taps(() =>
            {
                Click(Button(page, "EditModeButtons/EditButton"));
                Frames.RunUntil(() => Env.clan.defenderRules.IsBaseInEditMode());
                string mate = Defends(page, me);
                Click(Button(page, "EditModeButtons/EditButton"));
                Frames.RunUntil(() => Env.clan.defenderRules.IsBaseInEditMode());
                Click(cells[0].gameObject);
                Click(cells[1].gameObject);
                Assert.Equal(new[] { mate, me }, Defenders());

                Click(Button(page, "EditModeButtons/DiscardButton"));
                Frames.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogWait>() == null);
                Assert.Equal(new[] { me, mate }, Defenders());
                Assert.False(Env.clan.defenderRules.IsBaseInEditMode());
                Assert.Equal(string.Empty, Env.clan.rules.state.baseLockerPlayerId);
                Assert.False(page.discardButton.activeSelf);
            });
        }

        // A clan's member opens the contribution screen from the clans tab: its personal contribution
        // details button opens the personal contribution dialog on the first level, whose next button
        // steps up to the last level and is hidden there, and whose prev button steps back down to
        // the first, where it is hidden; the close button closes it.
        [Fact]
        public void TheContributionDetailsStepThroughThePersonalLevels()
        {
            StartedPastTheTutorial();
            MadeAClan();
            ScreensManager menu = MenuScene();
            Taps(() =>
            {
                Click(Button(ClansTab(menu).GetComponentInChildren<ClanOverviewInClanPageContent>(), "ContributionButton"));
                Click(Button(Opened<ClanContributionScreen>(menu), "PersonalContribution/DetailsButton"));
                var dialog = Shown<PersonalContributionInfoDialog>();
                string Level() => dialog.infoPlate.levelLabel.nonLocalizedText;
                Assert.Equal("1", Level());
                Assert.False(dialog.prevButton.activeSelf);
                foreach (string level in new[] { "2", "3" })
                {
                    Click(Button(dialog, "NextButton"));
                    Assert.Equal(level, Level());
                }
                Assert.False(dialog.nextButton.activeSelf);
                foreach (string level in new[] { "2", "1" })
                {
                    Click(Button(dialog, "PrevButton"));
                    Assert.Equal(level, Level());
                }
                Assert.False(dialog.prevButton.activeSelf);
                Click(Button(dialog, "CloseButton"));
                Frames.RunUntil(() => dialog == null);
                Assert.True(dialog == null);
            });
        }

        // A player in no clan opens the social screen's clan war log by its tab: it shows its part for
        // a player in no clan, whose button takes him to the clans screen.
        [Fact]
        public void TheClanWarLogTakesAPlayerInNoClanToTheClans()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            Taps(() =>
            {
                Click(((LandingScreen)menu.GetCurrentScreen()).SocialButton.gameObject);
                var social = Opened<SocialScreen>(menu);
                Click(Button(social, "Tabs/ClanWarLogTab"));
                Click(Button(social, "Pages/ClanWarLog/NotInClan/GoToClanButton"));
                Opened<ClansScreen>(menu);
            });
        }
    }
}
