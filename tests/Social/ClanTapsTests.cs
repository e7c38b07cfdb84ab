using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using static Tests.Menus.MenuJobsTests;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Social
{
    // The clans tab's jobs through taps on the clans screen, its plates and the clan overview.
    public class ClanTapsTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        // The clans tab, once the clan's status is in: the clans screen.
        static ClansScreen ClansTab(ScreensManager menu)
        {
            Click(menu.BottomBoard.ClansButton.gameObject);
            var clans = Opened<ClansScreen>(menu);
            Frames.RunUntil(() => !clans.UpdateStatusCircle.activeSelf);
            return clans;
        }

        // A clan searched by its name on the clans screen of a player in no clan, its plate tapped:
        // its overview.
        static ClanOverviewDialog Found(ClansScreen clans, string name)
        {
            ClanOverviewNotInClanPageContent page = null;
            Frames.RunUntil(() => (page = clans.GetComponentInChildren<ClanOverviewNotInClanPageContent>()) != null && page.FindGroupObject.activeSelf);
            page.SearchFieldInput.value = name; // as the player types it
            Click(page.SearchButton.gameObject);
            JoinClanPlate[] found = null;
            Frames.RunUntil(() => (found = page.UIGrid.GetComponentsInChildren<JoinClanPlate>()).Length > 0 && found.All(p => p.NameLabel.nonLocalizedText.StartsWith(name)));
            Click(found.Single(p => p.NameLabel.nonLocalizedText == name).gameObject);
            return Shown<ClanOverviewDialog>();
        }

        // The warning or success dialog of a clan's action: its message, once its button has closed it.
        static string Told(bool success)
        {
            ModalDialogContent dialog = success ? Shown<GirlStandardDialog>() : Shown<StandardDialog>();
            string told = success ? ((GirlStandardDialog)dialog).Text.nonLocalizedText : ((StandardDialog)dialog).Message.nonLocalizedText;
            Click(Button(dialog, success ? "Buttons/Button1" : "OkGroup/ButtonOK"));
            Frames.RunUntil(() => dialog == null);
            return told;
        }

        static string Warning(ClanUIWarningsFlow.WARNING_TYPES warning, string clan = "")
        {
            return ClanUIWarningsFlow.GetWarningMessage(warning, clan);
        }

        // A player in no clan searches the clans on offer by name and opens one from its plate: with
        // fewer VP than the clans ask for, its join button is refused in a warning; with them, the
        // join button of another takes him in, and the clans screen then shows him in it, on its
        // overview.
        [Fact]
        public void AClanFoundByNameIsJoinedFromItsOverview()
        {
            StartedPastTheTutorial();
            Env.play.rules.AddExperience(100, System.DateTime.UtcNow); // a level up: the clans' least level
            ScreensManager menu = MenuScene();
            var clans = ClansTab(menu);
            var page = clans.GetComponentInChildren<ClanOverviewNotInClanPageContent>();
            Frames.RunUntil(() => page.UIGrid.GetComponentsInChildren<JoinClanPlate>().Length > 1);
            string[] offered = page.UIGrid.GetComponentsInChildren<JoinClanPlate>().Select(p => p.NameLabel.nonLocalizedText).ToArray();

            var overview = Found(clans, offered[1]);
            Click(overview.JoinButton.gameObject);
            Assert.Equal(Warning(ClanUIWarningsFlow.WARNING_TYPES.CANT_JOIN_BY_RESTRICTION), Told(false));
            Assert.False(Env.clan.rules.IsInClan());
            Click(Button(overview, "CloseButton"));
            Frames.RunUntil(() => overview == null);

            Env.play.rules.AddPVPWinPoints(6); // as won duels pay them: the clans' least VP

            overview = Found(clans, offered[0]);
            Click(overview.JoinButton.gameObject);
            Assert.Equal(Warning(ClanUIWarningsFlow.WARNING_TYPES.YOU_SUCCESSFULLY_JOIN_TO_CLAN), Told(true));
            Assert.True(overview == null);
            Assert.Equal(offered[0], Env.clan.rules.GetClanName());
            Frames.RunUntil(() => clans.GetComponentInChildren<ClanOverviewInClanPageContent>() != null);
            Assert.Equal(Strings.GetStringFormat("LID_CLAN_WITH_NAME", offered[0]), clans.GetComponentInChildren<ClanOverviewInClanPageContent>().ClanName.nonLocalizedText);
        }
    }
}
