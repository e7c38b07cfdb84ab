using System.Collections.Generic;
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

        // A member of a clan opens its base page and takes the base's edit with the edit button, and
        // puts himself on the field's cell; meanwhile the offline server keeps a clan mate's setup
        // with the mate on that cell, as his save would (the field's one cell lets no tap change a
        // saved setup). The discard button reads the clan's base back from the server: the cell holds
        // the mate, and the edit is freed.
        [Fact]
        public void TheClanBaseSetupsDiscardRestoresTheSavedSetup()
        {
            StartedPastTheTutorial();
            string clan = JoinedTheFirstClanOnOffer();
            string me = Env.clan.API.PlayerInfo.playerId;
            ScreensManager menu = MenuScene();
            var page = BasePage(menu);
            CellGui cell = page.GetComponentsInChildren<CellGui>().Single();
            Taps(() =>
            {
                Click(Button(page, "EditModeButtons/EditButton"));
                Frames.RunUntil(() => Env.clan.defenderRules.IsBaseInEditMode());
                Click(page.membersList.GetComponentsInChildren<ClanWarsMemberInfo>().Single(p => p.state.player_info.playerId == me).gameObject);
                Click(cell.gameObject);
                Assert.Equal(me, Env.clan.defenderRules.GetDefender(cell.coord));

                var inventory = Env.clan.rules.state.clanInventory;
                string mate = Env.clan.rules.state.members.First(m => m.player_info.playerId != me).player_info.playerId;
                var saved = inventory.GetMapDefendersSetup().ToDictionary(d => d.Key, d => mate);
                Env.clan.API.SetGroupAttributes(clan, "clan", new List<zenmetor.Telbeto.GroupAttribute> { new zenmetor.Telbeto.GroupAttribute("equippedClanBaseMap", inventory.GetEquippedBaseMap()),
                    new zenmetor.Telbeto.GroupAttribute(inventory.GetMapDefendersSetupAttribute(), saved) }, _ => { }, 1f);

                Click(Button(page, "EditModeButtons/DiscardButton"));
                Frames.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogWait>() == null);
                Assert.Equal(mate, Env.clan.defenderRules.GetDefender(cell.coord));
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
