using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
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
        internal static ClansScreen ClansTab(ScreensManager menu)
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

        static string Warning(ClanUIWarningsFlow.WARNING_TYPES warning)
        {
            return ClanUIWarningsFlow.GetWarningMessage(warning, string.Empty);
        }

        // The first of the clans on offer, joined as the clan screens call Env.clan: its name.
        internal static string JoinedTheFirstClanOnOffer()
        {
            System.Collections.Generic.IEnumerable<ClanState> offered = null;
            Env.clan.GetRandomClans(10, list => offered = list, () => { });
            Frames.RunUntil(() => offered != null);
            Cmd_joinClan.Response joined = null;
            Env.clan.JoinClan(offered.First().name, response => joined = response);
            Frames.RunUntil(() => joined != null);
            return offered.First().name;
        }

        // A clan made by the player, as the clan screens call Env.clan: he leads it.
        internal static void MadeAClan()
        {
            Cmd_createClan.Status? created = null;
            Env.clan.CreateClan("OWLS", "THE NIGHT", string.Empty, ClanState.JoinType.AnyoneCanJoin, 2, 0, s => created = s);
            Frames.RunUntil(() => created != null);
        }

        // The player goes home and leaves the game, then comes back (offline, the session restarts):
        // the menu's scene, loaded again.
        internal static ScreensManager Resumed(ScreensManager menu)
        {
            Click(menu.BottomBoard.HomeButton.gameObject);
            Opened<LandingScreen>(menu);
            Env.OnApplicationPause(true);
            Env.OnApplicationPause(false);
            Frames.RunUntil(() => !Env.flags.Has(EnvFlags.GameStarted), 5);
            Frames.RunUntil(() => Env.flags.Has(EnvFlags.GameStarted));
            return MenuScene();
        }

        // The player's taps and the frames that they take, with nothing failing on their way.
        internal static void Taps(System.Action taps)
        {
            string log = Logged(taps, () => false);
            Assert.False(log.Contains("Exception"), log);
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

            Taps(() =>
            {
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
            });
            Assert.Equal(offered[0], Env.clan.rules.GetClanName());
            Frames.RunUntil(() => clans.GetComponentInChildren<ClanOverviewInClanPageContent>() != null);
            Assert.Equal(Strings.GetStringFormat("LID_CLAN_WITH_NAME", offered[0]), clans.GetComponentInChildren<ClanOverviewInClanPageContent>().ClanName.nonLocalizedText);
        }

        // A member of a clan opens the clans screen with nothing failing (its overview's war log
        // too), and its info button opens his clan's overview, whose leave button asks first: he
        // answers yes, leaves the clan, the overview closes and the screen shows him in no clan.
        [Fact]
        public void AMemberOpensTheClansScreenAndLeavesHisClanFromItsOverview()
        {
            StartedPastTheTutorial();
            JoinedTheFirstClanOnOffer();
            ScreensManager menu = MenuScene();
            ClansScreen clans = null;
            Taps(() => clans = ClansTab(menu));
            var page = clans.GetComponentInChildren<ClanOverviewInClanPageContent>();
            Assert.True(page.warLog.inClanGO.activeSelf && page.warLog.emptyBattleLogInfo.activeSelf);

            Taps(() =>
            {
                Click(Button(page, "InfoButton"));
                var overview = Shown<ClanOverviewDialog>();
                Assert.True(overview.LeaveButton.gameObject.activeSelf);
                Click(overview.LeaveButton.gameObject);
                var ask = Shown<StandardDialog>();
                Click(Button(ask, "YesNoGroup/ButtonYes"));
                Frames.RunUntil(() => overview == null);
                Assert.True(overview == null);
            });
            Assert.False(Env.clan.rules.IsInClan());
            Frames.RunUntil(() => clans.GetComponentInChildren<ClanOverviewNotInClanPageContent>() != null);
            Assert.NotNull(clans.GetComponentInChildren<ClanOverviewNotInClanPageContent>());
        }

        // A player who has made a clan opens the clans screen as its leader: the members tab lists
        // its members, himself among them; on the manage tab he types a new description and taps
        // the invite-only toggle, and the submit button sends both; the message of the day button
        // asks for the message in its dialog, whose OK sends it. The clan holds all three, and the clan chat, opened from the
        // chat's tongue and clan tab, leads with the message.
        [Fact]
        public void TheLeaderSeesTheMembersAndSetsTheClansDescriptionJoinTypeAndMessageOfTheDay()
        {
            StartedPastTheTutorial();
            MadeAClan();
            ScreensManager menu = MenuScene();
            ChatPresenter chat = menu.GetComponentInChildren<ChatPresenter>();
            var clans = ClansTab(menu);
            Taps(() =>
            {
                Click(Button(clans, "Tabs/MembersTab"));
                ClanMembersPageContent members = null;
                Frames.RunUntil(() => (members = clans.GetComponentInChildren<ClanMembersPageContent>()) != null);
                ClanMemberPlate[] plates = members.UIGrid.GetComponentsInChildren<ClanMemberPlate>();
                Assert.Equal(Env.clan.rules.GetClanMembers().Count(), plates.Length);
                Assert.True(plates.Length > 1);
                Assert.Contains(plates, p => p.NameLabel.nonLocalizedText == Env.clan.API.PlayerInfo.nickName);

                Click(Button(clans, "Tabs/LeaderTabs/ManageTab"));
                ClanManagePageContent manage = null;
                Frames.RunUntil(() => (manage = clans.GetComponentInChildren<ClanManagePageContent>()) != null);
                Frames.RunUntil(() => false, 2);
                Assert.False(manage.SubmitButton.collider.enabled);
                manage.ClanDescriptionInput.value = "WE FLY AT NIGHT"; // as the leader types it
                Click(manage.InviteOnly.gameObject);
                Click(manage.SubmitButton.gameObject);
                Frames.RunUntil(() => Object.FindObjectOfType<DialogWait>() == null);

                Click(Button(manage, "MessageOfTheDayButton"));
                var input = Shown<CommonInputDialog>();
                input.Input.value = "MEET AT DUSK";
                Click(Button(input, "OkButton"));
                Frames.RunUntil(() => Env.clan.rules.GetClanState().ann == "MEET AT DUSK");
            });
            Assert.Equal("WE FLY AT NIGHT", Env.clan.rules.GetClanState().desc);
            Assert.Equal(ClanState.JoinType.InviteOnly, Env.clan.rules.GetClanState().join_type);
            Assert.Equal("MEET AT DUSK", Env.clan.rules.GetClanState().ann);

            Frames.RunUntil(() => chat.IsJoinedToClanChannel());
            Click(chat.ChatView.Tongue.gameObject);
            Click(chat.ChatView.Panel.transform.Find("ClanTab").gameObject);
            ChatMessagePlate first = null;
            Frames.RunUntil(() => (first = chat.ChatView.Clan.GetComponentsInChildren<ChatMessagePlate>().FirstOrDefault()) != null);
            Assert.Equal("MEET AT DUSK", first.Text.nonLocalizedText);
        }

        // A member contributes on the contribution screen, opened by the clans tab's contribution
        // button, as much as its slider goes: his contribution's level rises, and the level-up
        // dialog, which only its next button closes, closes by it.
        [Fact]
        public void AContributionsLevelUpIsClosedByItsNextButton()
        {
            StartedPastTheTutorial();
            MadeAClan();
            ScreensManager menu = MenuScene();
            var clans = ClansTab(menu);
            Click(Button(clans.GetComponentInChildren<ClanOverviewInClanPageContent>(), "ContributionButton"));
            var screen = Opened<ClanContributionScreen>(menu);
            ClanContributionLevelUp levelUp = null;
            Taps(() =>
            {
                screen.GetComponentInChildren<ClanContributionCurrencyPage>().currencySlider.value = 1f; // as the player drags it
                Click(screen.contributeButton);
                ClanJobsTests.Closed("LID_CONTRIBUTION_SUCCESSFUL");
                levelUp = Shown<ClanContributionLevelUp>();
                Click(Button(levelUp, "NextButton"));
            });
            Assert.True(levelUp == null);
            Assert.Empty(Resources.FindObjectsOfTypeAll<ClanContributionLevelUp>().Where(d => d.Parent != null));
        }

        // The clan war season's end, announced by mail, shows the reward of the clan's place in its
        // dialog; its claim button takes the reward off the list of those to show and closes it, and
        // the menu shows it no more.
        [Fact]
        public void ASeasonsRewardIsClaimedByItsButton()
        {
            StartedPastTheTutorial();
            MenuScene();
            GameMessenger.Get<MessageMailReceived>().Send(new[] { Events.EventJobsTests.SeasonFinished("season_mail_1", 1, 0) });
            var reward = Shown<ClanWarsSeasonRewardDialog>();
            Taps(() =>
            {
                Click(Button(reward, "ClaimButton"));
                System.Threading.Thread.Sleep(1100); // it closes once the server operations are flushed, after a real second
            });
            Assert.True(reward == null);
            Env.play.TryToShowClanWarsRewardDialog();
            Frames.RunUntil(() => false, 30);
            Assert.False(ClanWarsSeasonRewardDialog.IsPopupShown());
        }

        // A member sets the clan's base from the clans screen's base tab, then leaves the game and
        // comes back (offline, the session restarts): the clans screen shows him in his clan still,
        // and its base tab his place on the base.
        [Fact]
        public void AfterAResumeTheClansScreenShowsTheClanAndItsBase()
        {
            StartedPastTheTutorial();
            string joined = JoinedTheFirstClanOnOffer();
            string me = Env.clan.API.PlayerInfo.playerId;
            ScreensManager menu = MenuScene();
            var page = BasePage(menu);
            Click(Button(page, "EditModeButtons/EditButton"));
            Frames.RunUntil(() => Env.clan.defenderRules.IsBaseInEditMode());
            Defends(page, me);
            menu = Resumed(menu);
            CellGui cell = null;
            Taps(() => cell = BasePage(menu).GetComponentsInChildren<CellGui>().First());
            Assert.Equal(joined, Env.clan.rules.GetClanName());
            Assert.True(cell.defenderAssigned);
            Assert.Equal(me, Env.clan.defenderRules.GetDefender(cell.coord));
        }
    }
}
