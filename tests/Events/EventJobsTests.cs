using System.Collections.Generic;
using System.Linq;
using Tests.Menus;
using Tests.Social;
using UnityEngine;
using zenmetor.Telbeto;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using static Tests.Play.PlayJobsTests;

namespace Tests.Events
{
    // The events of the reference rows on the started program, each through the calls its screen or
    // service makes.
    public class EventJobsTests : System.IDisposable
    {
        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            Started.Stop();
        }

        static PlayRules Rules { get { return Env.play.rules; } }
        static StoreItemRef Store(string id) { return Env.play.reference.Get<StoreItemRef>(id); }
        static long Amount(string currency) { return Rules.GetCurrencyRules().GetCurrencyAmount(currency); }

        // The dialogs of a kind that are up (shown or waiting their turn), those of earlier tests left out.
        static List<T> Dialogs<T>(IEnumerable<T> before = null) where T : ModalDialogContent
        {
            return Resources.FindObjectsOfTypeAll<T>().Except(before ?? new T[0]).ToList();
        }

        // A player past the tutorial who has won the mission after which the VIP event of the rows runs.
        internal static void PastTheVIPEventsMission()
        {
            StartedPastTheTutorial();
            Tests.Play.PlayJobsTests.Play("Mission_001", true);
            TapPastTheResult<ResultPVEDialog>();
        }

        // The menu announces the VIP event, which counts the hard currency spent in the store: a
        // purchase for soft currency does not move it, those for hard currency move it on, and each
        // goal passed is verified back in the menu, paid with its currency and store items and shown
        // in its dialog, which its claim button closes.
        [Fact]
        public void SpendingHardCurrencyInTheStoreMovesTheVIPEventAndPaysItsRewards()
        {
            PastTheVIPEventsMission();
            var announced = Dialogs<VIPEventStartedDialog>();
            ScreensManager menu = MenuScreensTests.MenuScene();
            Assert.Equal("LID_VIP_EVENT_01", Dialogs(announced).Single().Name.nonLocalizedText);
            long sc = Amount("sc");
            var before = Dialogs<VIPEventRewardDialog>();
            Env.play.BuyCountable(Store("store_medkit"), "sc", 50, false);
            Assert.Equal(0, Env.play.GetCurrentVIPEventHCSpent());

            Env.play.BuyWeapon(Store("store_drone_rocket"), "hc", 30, false);
            Assert.Equal(30, Env.play.GetCurrentVIPEventHCSpent());
            Frames.RunUntil(() => Dialogs(before).Count == 1);
            Assert.Equal("25", Dialogs(before).Single().Hc.nonLocalizedText);
            Assert.Equal(sc - 50 + 100, Amount("sc"));
            Assert.Equal(1, Rules.gameState.Inventory.GetCountableItemCount("energy_small"));
            Claim(Dialogs(before).Single(), menu);

            Env.play.BuyItemPack(Env.play.reference.Get<ItemPackRef>("pack_starter"), "hc", 12, false);
            Assert.Equal(42, Env.play.GetCurrentVIPEventHCSpent());
            Frames.RunUntil(() => Rules.gameState.PlayerData.PendingVIPEventRewards.Count == 0);
            Assert.Equal(sc - 50 + 100 + 500 + 200, Amount("sc"));
            Assert.Equal(3 + 3, Rules.gameState.Inventory.GetCountableItemCount("medkit"));
            Assert.Equal("40", Dialogs(before).Single().Hc.nonLocalizedText);
            Claim(Dialogs(before).Single(), menu);
        }

        // The reward's dialog, on top, claimed by its claim button: it closes, and the last reward of
        // its claim takes the menu to the VIP event screen.
        static void Claim(VIPEventRewardDialog dialog, ScreensManager menu)
        {
            MenuScreensTests.Click(MenuJobsTests.Button(dialog, "ButtonClaim"));
            Frames.RunUntil(() => dialog == null);
            Assert.True(dialog == null);
            MenuScreensTests.Opened<VIPEventScreen>(menu);
        }

        // A goal passed away from the menu waits for it; the game started again before that, the check
        // of the old session ends with it, and the menu of the new one verifies and pays the goal once.
        [Fact]
        public void AVIPGoalPassedAwayFromTheMenuIsPaidOnceInTheNextSessionsMenu()
        {
            PastTheVIPEventsMission();
            Env.play.BuyWeapon(Store("store_drone_rocket"), "hc", 30, false);
            Frames.RunUntil(() => false, 5);
            Started.Program(newGame: false);
            long sc = Amount("sc");
            var before = Dialogs<VIPEventRewardDialog>();
            MenuScreensTests.MenuScene();
            Frames.RunUntil(() => Dialogs(before).Count > 0);
            Frames.RunUntil(() => false, 30);
            Assert.Equal(new[] { "25" }, Dialogs(before).Select(d => d.Hc.nonLocalizedText));
            Assert.Equal(sc + 100, Amount("sc"));
        }

        // A duel found and won as the PvP screens and its gameplay play it, and its result tapped past:
        // the duel ends, or its event rewards are shown.
        static void WinADuel()
        {
            Frames.RunUntil(() => Application.loadedLevelName == "Menu");
            LoadingScreen.HideImmediately(); // as the menu's scene takes it down
            Attack(FindOpponent(MenuScreensTests.MenuScene(), true));
            EndTheLoadedLevel(true);
            Gameplay.MissionEndTests.Ended<ResultPVPDialog>();
            MenuScreensTests.Click(Object.FindObjectOfType<ResultPVPDialog>().ClaimButton);
            CancelTheShare();
            Frames.RunUntil(() => LoadingScreen.Present, 60);
        }

        // The two score rewards passed are shown, one at a time, each claimed by its button, and the
        // fight ends in the menu.
        static void ClaimTheEventRewards(List<PVPEventRewardDialog> before)
        {
            var shown = Dialogs(before);
            Assert.Equal(2, shown.Count);
            foreach (var _ in shown.ToArray())
            {
                PVPEventRewardDialog dialog = null;
                Frames.RunUntil(() => (dialog = shown.FirstOrDefault(d => d != null && d.IsVisible())) != null, 30);
                MenuScreensTests.Click(MenuJobsTests.Button(dialog, "ClaimButton"));
                System.Threading.Thread.Sleep(1100); // it closes once the server operations are flushed, after a real second
                Frames.RunUntil(() => dialog == null, 100);
                Assert.True(dialog == null);
            }
            Frames.RunUntil(() => Application.loadedLevelName == "Menu" && LoadingScreen.Present);
            Assert.Equal("Menu", Application.loadedLevelName);
            LoadingScreen.HideImmediately();
        }

        // Each won duel earns the PvP event the points of its place in the winning streak; the points
        // that pass score goals pay their rewards, shown in their dialogs, and the duel ends when
        // those are claimed.
        [Fact]
        public void WonDuelsEarnPvPEventPointsAndTheirScoreRewards()
        {
            MenuScreensTests.NoDialogsLeft();
            StartedPastTheTutorial();
            // The player is on a network: offline, the menu's no-connection dialog would come up
            // every 30 s, three fights in.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            long hc = Amount("hc"), sc = Amount("sc");
            var before = Dialogs<PVPEventRewardDialog>();
            WinADuel();
            WinADuel();
            Assert.Equal(10 + 20, Rules.gameState.AP);
            Assert.Equal(hc, Amount("hc"));
            Assert.True(LoadingScreen.Present);

            WinADuel();
            Assert.Equal(10 + 20 + 20, Rules.gameState.AP);
            Assert.Equal(hc + 5, Amount("hc"));
            Assert.Equal(sc - 3 * 50 + 300, Amount("sc"));
            Assert.Equal(3, Rules.gameState.Inventory.GetCountableItemCount("medkit"));
            Assert.Equal(1, Rules.gameState.Inventory.GetCountableItemCount("energy_small"));
            ClaimTheEventRewards(before);

            // The event's free invasion, found and started on the global free start, keeps the
            // wins that count toward the next free one.
            InvasionStarted();
            Assert.Equal(3, Rules.gameState.pvpDuringInvasionCount);
            Fight(false);
            Frames.RunUntil(() => Application.loadedLevelName == "Menu" && LoadingScreen.Present);
        }

        // The invasion's gameplay ends the fight, and its result is tapped past.
        static void Fight(bool win)
        {
            EndTheLoadedLevel(win);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            MenuScreensTests.Click(Object.FindObjectOfType<ResultPVEDialog>().ClaimButton);
        }

        // A free invasion found and started, as the PvP screen and the invasion screen call it.
        internal static void InvasionStarted()
        {
            bool found = false;
            var earlier = PrototypeGame.Mission; // an earlier test's
            Env.play.invasion.FindFreeInvasion(() => found = true);
            Frames.RunUntil(() => found);
            Env.play.invasion.StartInvasionMission(false);
            Frames.RunUntil(() => PrototypeGame.Mission != earlier && PrototypeGame.Mission.IsInvasionMission);
        }

        // The PvP event's invasion bot is fought as the PvP screen and the invasion screen call it: a
        // free invasion is refused until one is found, the found one takes energy, and the won fight
        // pays the bot's reward and the event points of a win, which pass both score goals; a paid one
        // costs the first of the bot's prices and raises the next, and lost, pays nothing.
        [Fact]
        public void AnInvasionIsFoundFoughtAndPaidForByTheEventsBot()
        {
            StartedPastTheTutorial();
            long hc = Amount("hc"), sc = Amount("sc");
            var invasion = Env.play.invasion;
            var before = Dialogs<PVPEventRewardDialog>();
            Assert.Equal(CanStartInvasionStatus.NoFreeInvasions, invasion.CanStartInvasionMission(false));
            InvasionStarted();
            Assert.Equal("Invasion_001", Rules.gameState.ActiveInvasionMissionID);
            Assert.Equal(5 - 1, Rules.gameState.PlayerData.EnergyBars);

            System.Threading.Thread.Sleep(2100); // a won fight lasts the rows' least time, and 2 s a kill
            Fight(true);
            Assert.Equal(50, Rules.gameState.AP);
            Assert.Equal(hc + 5, Amount("hc"));
            Assert.Equal(sc + 150 + 300, Amount("sc"));
            Frames.RunUntil(() => Dialogs(before).Count == 2);
            ClaimTheEventRewards(before);

            invasion.StartInvasionMission(true);
            Frames.RunUntil(() => Rules.gameState.purchasedInvasionCount == 1);
            Assert.Equal(hc + 5 - 10, Amount("hc"));
            Assert.Equal(20, invasion.GetInvasionMissionStartPrice(invasion.GetActiveInvasionBotRef()));
            Fight(false);
            Assert.Equal(50, Rules.gameState.AP);
            Assert.Equal(sc + 150 + 300, Amount("sc"));
            Frames.RunUntil(() => Application.loadedLevelName == "Menu" && LoadingScreen.Present);
            Assert.Equal("Menu", Application.loadedLevelName);
        }

        // The clan war season's end comes by mail (the offline server sends none; here the mail service
        // announces it as it does a received mail): the clan's place pays the season's reward for that
        // place, shown in its dialog in the menu; a later mail of the same season is only marked read.
        [Fact]
        public void TheClanWarSeasonsEndPaysTheRewardOfTheClansPlace()
        {
            StartedPastTheTutorial();
            MenuScreensTests.MenuScene();
            long hc = Amount("hc");
            var before = Dialogs<ClanWarsSeasonRewardDialog>();
            GameMessenger.Get<MessageMailReceived>().Send(new[] { SeasonFinished("season_mail_2", 1, 1), SeasonFinished("season_mail_1", 2, 0) });
            Frames.RunUntil(() => Dialogs(before).Count > 0);
            Frames.RunUntil(() => false, 30);
            Assert.Equal(hc + 10, Amount("hc"));
            Assert.Equal(1, Rules.gameState.Inventory.GetCountableItemCount("energy_small"));
            Assert.Equal(0, Rules.gameState.Inventory.GetCountableItemCount("medkit"));
            Assert.Single(Dialogs(before));
        }

        internal static MailMessage SeasonFinished(string id, long rank, int daysLater)
        {
            var body = new ClanWarsSeasonFinishedBody { season = "clan_season_01", rank = rank };
            return new MailMessage(id, new PlayerInfo("uid_season", "ClanWars"), null, "ClanWarsSeasonFinished",
                JSONCodec.Encode(body, true), false, System.DateTime.UtcNow.AddDays(daysLater), new List<string>());
        }

        // The clan's perks reach the mission the fight button starts: none while the player is in no
        // clan; in the clan he has made, at its level from the clan level rows, the perk's effect with
        // that level's value. His contribution level is still 0 (he has contributed nothing), so its
        // perks stay out.
        [Fact]
        public void TheClansPerksReachTheMission()
        {
            StartedPastTheTutorial();
            Assert.Empty(PerksOfAMission());

            Cmd_createClan.Status? created = null;
            Env.clan.CreateClan("Owls", "the night", string.Empty, ClanState.JoinType.AnyoneCanJoin, 2, 0, status => created = status);
            Frames.RunUntil(() => created != null);
            Assert.Equal(new[] { (GameplayEffectType.BonusTotalHP, 1, 0.05f) }, PerksOfAMission().Select(e => (e.conf.type, e.lvl, e.value)));
        }

        // The player's effects of a campaign mission that the fight button starts and the gameplay
        // has loaded, as the level holds them before it ends.
        static List<GameplayEffect> PerksOfAMission()
        {
            var mission = PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_003"));
            PrototypeGame.Start();
            EndTheLoadedLevel(true);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            TapPastTheResult<ResultPVEDialog>();
            return mission.playerEffects;
        }
    }
}
