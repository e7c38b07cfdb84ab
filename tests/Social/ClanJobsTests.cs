using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Social
{
    public class ClanJobsTests : System.IDisposable
    {
        public void Dispose()
        {
            Menus.MenuScreensTests.LeaveTheMenu();
        }

        // On the started program, offline, as the clan screens call Env.clan: a clan is created with the
        // player as its leader and left; the clans on offer are listed and searched by name, one is
        // joined, its state and members come with the next status update, and it is left.
        [Fact]
        public void CreateLeaveListSearchJoinSeeMembersAndLeaveAClan()
        {
            Started.Program();
            string me = Env.clan.API.PlayerInfo.playerId;

            Cmd_createClan.Status? created = null;
            Env.clan.CreateClan("Wolves", "the pack", string.Empty, ClanState.JoinType.AnyoneCanJoin, 2, 0, s => created = s);
            Frames.RunUntil(() => created != null);
            Assert.Equal(Cmd_createClan.Status.Success, created);
            Assert.Equal("Wolves", Env.clan.rules.GetClanName());
            Assert.True(Env.clan.rules.IsClanLeader());
            Assert.Equal(me, Env.clan.rules.GetCurrentMember().player_info.playerId);
            Leave();

            IEnumerable<ClanState> offered = null;
            Env.clan.GetRandomClans(10, list => offered = list, () => { });
            Frames.RunUntil(() => offered != null);
            Assert.DoesNotContain(offered, c => c.name == "Wolves");
            Assert.Empty(Search("Wolves", 0).clans);

            // Searched by name, a page of two: the second page holds the third and fourth clan on offer.
            var page = Search(offered.First().name.Substring(0, 3), 1);
            Assert.Equal(offered.Count(), page.total);
            Assert.Equal(offered.Skip(2).Take(2).Select(c => c.name), page.clans.Select(c => c.name));
            ClanState other = page.clans.First();

            Cmd_joinClan.Response joined = null;
            Env.clan.JoinClan(other.name, r => joined = r);
            Frames.RunUntil(() => joined != null);
            Assert.Equal(Cmd_joinClan.Status.NO_ERROR, joined.status);

            bool updated = false;
            Env.clan.ForceUpdateStatus(() => updated = true, () => { });
            Frames.RunUntil(() => updated);
            Assert.Equal(other.name, Env.clan.rules.GetClanName());
            Assert.False(Env.clan.rules.IsClanLeader());

            int listed = other.members_count;
            bool seen = false;
            Env.clan.GetClanMembers(other, () => seen = true, fail => { });
            Frames.RunUntil(() => seen);
            Assert.Equal(listed + 1, other.members.Count);
            Assert.Contains(other.members, m => m.player_info.playerId == me);
            Leave();
        }

        class Told : MessageClanPlayerChanged.ISubscriber
        {
            public List<string> ids = new List<string>();

            public void OnClanPlayerChanged(string playerId)
            {
                ids.Add(playerId);
            }
        }

        // A member's state pushed to the clan, as the member-changed push hands it to the clan rules,
        // is taken only when newer than the one held: a trap level that fell is not, one that rose is.
        [Fact]
        public void AClanMembersPushedStateIsTakenWhenATrapLevelRose()
        {
            Started.Program();
            Cmd_createClan.Status? created = null;
            Env.clan.CreateClan("Foxes", "the den", string.Empty, ClanState.JoinType.AnyoneCanJoin, 2, 0, s => created = s);
            Frames.RunUntil(() => created != null);
            ClanMemberState held = Env.clan.rules.GetCurrentMember();
            held.trapLevels = new Dictionary<string, int> { { "trap_mine", 2 } };
            var told = new Told();
            GameMessenger.Get<MessageClanPlayerChanged>().Subscribe(told);
            System.Action<int> push = level =>
            {
                var pushed = ClanMemberState.FromJSON(held.ToJSON());
                pushed.trapLevels["trap_mine"] = level;
                Env.clan.rules.ClanMemberChanged(pushed);
            };
            push(1);
            int afterFall = told.ids.Count;
            push(3);
            GameMessenger.Get<MessageClanPlayerChanged>().Unsubscribe(told);
            Assert.Equal(0, afterFall);
            Assert.Equal(new[] { held.player_info.playerId }, told.ids);
        }

        // A player in a clan opens its overview from the clans tab's info button: it shows the
        // clan's name, its level from the clan level rows, his own leave button and, once loaded,
        // its members (the offline server gives a new clan four beside him); its close button closes
        // it. The contribution page prices clan xp in each currency and refuses more than the day's
        // limit.
        [Fact]
        public void AClanMemberSeesHisClansOverviewAndWhatAContributionTakes()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            Cmd_createClan.Status? created = null;
            Env.clan.CreateClan("Hawks", "the sky", string.Empty, ClanState.JoinType.AnyoneCanJoin, 2, 0, s => created = s);
            Frames.RunUntil(() => created != null);
            ScreensManager menu = Menus.MenuScreensTests.MenuScene();
            Menus.MenuScreensTests.Click(menu.BottomBoard.ClansButton.gameObject);
            Menus.MenuScreensTests.Opened<ClansScreen>(menu);
            UnityEngine.GameObject info = null;
            Frames.RunUntil(() => (info = UnityEngine.GameObject.Find("InfoButton")) != null);
            Menus.MenuScreensTests.Click(info);

            var overview = Menus.MenuJobsTests.Shown<ClanOverviewDialog>();
            Frames.RunUntil(() => overview.UIGrid.transform.childCount > 0);
            Assert.Equal("Hawks", overview.ClanName.nonLocalizedText);
            Assert.Equal("1", overview.ClanLevel.nonLocalizedText);
            Assert.True(overview.LeaveButton.gameObject.activeSelf);
            Assert.False(overview.JoinButton.gameObject.activeSelf);
            Assert.Equal(5, overview.UIGrid.transform.childCount);
            Assert.Equal("5", overview.MembersCount.nonLocalizedText);
            Assert.False(overview.Loading.activeSelf);
            Menus.MenuScreensTests.Click(Menus.MenuJobsTests.Button(overview, "CloseButton"));
            Frames.RunUntil(() => overview == null);
            Assert.True(overview == null);

            Assert.Equal(200, Env.clan.rules.GetCurrentContributionDailyLimit());
            Assert.Equal(100, Env.clan.rules.CalculateCurrencyFromClanXP("sc", 50));
            Assert.Equal(5, Env.clan.rules.CalculateCurrencyFromClanXP("hc", 50));
            Assert.Equal(ContributionResult.ResultType.Ok, Env.clan.rules.GetCurrencyContributionAvailability("sc", 200));
            Assert.Equal(ContributionResult.ResultType.ExceedsDailyLimit, Env.clan.rules.GetCurrencyContributionAvailability("sc", 250));
        }

        // A player in a clan opens the contribution screen from the clans tab's contribution button
        // and contributes soft currency from its currency page (not before its slider is moved),
        // twice, as far as its slider goes: the offline server accepts each, the price in currency
        // is taken and the clan xp counted to the clan and to his own contribution, whose level
        // rises in its dialog. At the day's limit the screen shows its daily limit page in place of
        // the contribute button, and a contribution the server is asked for anyway is refused in
        // the error dialog, taking nothing.
        [Fact]
        public void AClanMemberContributesCurrencyUpToTheDailyLimit()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            ScreensManager menu = Menus.MenuScreensTests.MenuScene();
            Cmd_createClan.Status? created = null;
            Env.clan.CreateClan("Owls", "the night", string.Empty, ClanState.JoinType.AnyoneCanJoin, 2, 0, s => created = s);
            Frames.RunUntil(() => created != null);
            Menus.MenuScreensTests.Click(menu.BottomBoard.ClansButton.gameObject);
            Menus.MenuScreensTests.Opened<ClansScreen>(menu);
            UnityEngine.GameObject button = null;
            Frames.RunUntil(() => (button = UnityEngine.GameObject.Find("ContributionButton")) != null);
            Menus.MenuScreensTests.Click(button);
            var screen = Menus.MenuScreensTests.Opened<ClanContributionScreen>(menu);
            var page = screen.GetComponentInChildren<ClanContributionCurrencyPage>();
            long sc = Amount("sc");
            Menus.MenuScreensTests.Click(screen.contributeButton); // the slider at nothing: the button takes no tap
            foreach (float slid in new[] { 0.25f, 1f })
            {
                page.currencySlider.value = slid; // as the player drags it
                Menus.MenuScreensTests.Click(screen.contributeButton);
                Frames.RunUntil(() => Amount("sc") < sc);
                sc = Amount("sc");
                Closed("LID_CONTRIBUTION_SUCCESSFUL");
            }
            Assert.Equal(1000 - 2 * 200, sc);
            Assert.Equal(200, Env.clan.rules.GetClanXP());
            Assert.Equal(200, Env.clan.rules.GetContributedToday());
            Assert.True(Env.clan.rules.IsDailyLimitReached());
            Assert.Single(UnityEngine.Object.FindObjectsOfType<ClanContributionLevelUp>());
            Assert.True(screen.DailyLimitPage.gameObject.activeSelf);
            Assert.False(screen.contributeButton.activeInHierarchy);

            Env.clan.ContributeCurrency("sc", 10, () => { });
            Closed("LID_EXCEEDS_DAILY_LIMIT");
            Assert.Equal(sc, Amount("sc"));
            Assert.Equal(200, Env.clan.rules.GetClanXP());
        }

        // The contribution's dialog shows its success or why it was refused, and a tap on its OK
        // closes it.
        internal static void Closed(string why)
        {
            StandardDialog dialog = null;
            Frames.RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<StandardDialog>()) != null && dialog.IsVisible());
            Assert.NotNull(dialog);
            Assert.Equal(Zenmetor.Localization.Strings.GetString(why), dialog.Message.nonLocalizedText);
            Menus.MenuScreensTests.Click(Menus.MenuJobsTests.Button(dialog, "OkGroup/ButtonOK"));
            Frames.RunUntil(() => dialog == null);
        }

        internal static long Amount(string currency) { return Env.play.rules.GetCurrencyRules().GetCurrencyAmount(currency); }

        static (IEnumerable<ClanState> clans, long total) Search(string name, int pageIndex)
        {
            (IEnumerable<ClanState> clans, long total)? found = null;
            Env.clan.SearchForClans(name, pageIndex, 2, (clans, total) => found = (clans, total), () => { });
            Frames.RunUntil(() => found != null);
            return found.Value;
        }

        static void Leave()
        {
            RemoveFromClanCmdResponse.Status? left = null;
            Env.clan.LeaveClan(s => left = s);
            Frames.RunUntil(() => left != null);
            Assert.Equal(RemoveFromClanCmdResponse.Status.Success, left);
            Assert.False(Env.clan.rules.IsInClan());
        }
    }
}
