using System.Linq;
using Tests.Gameplay;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using static Tests.Menus.MenuJobsTests;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Play
{
    // What a duel pays and leaves behind on the started program: an all-in duel's pay, the battle
    // log that the landing screen opens on new mail, and a won duel's brag and share; and the duel
    // won against the boss that its room's script brings.
    public class DuelResultTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        static PlayRules Rules { get { return Env.play.rules; } }
        static long Xp() { return Rules.GetPlayerExpNew(Rules.GetPlayerLevel(), Rules.GetPlayerLevelPercent()); }
        static long Tc() { return Rules.GetCurrencyRules().GetCurrencyAmount("tc"); }

        static void NothingThrown(string log)
        {
            Assert.False(System.Text.RegularExpressions.Regex.IsMatch(log, "(?m)^Exception:"), log);
        }

        // The duel that the matchup screen's button starts is fought and won; the xp and tc it pays.
        static (long, long) Won(PVPMatchupScreen matchup, string button)
        {
            long xp = Xp(), tc = Tc();
            Click(Button(matchup, button));
            PlayJobsTests.EndTheLoadedLevel(true);
            MissionEndTests.Ended<ResultPVPDialog>();
            return (Xp() - xp, Tc() - tc);
        }

        // A duel won with one energy bar pays 10 xp and 20 tc. With the four bars left the matchup
        // screen's all-in button is refused by the energy dialog, closed by its OK button; once an
        // energy item fills the fifth bar, the all-in duel takes all five and its win pays twice as
        // much, by the all_in_pvp_reward_multiplier row.
        [Fact]
        public void AnAllInDuelWonPaysItsXpAndTcTimesTheMultiplier()
        {
            StartedPastTheTutorial();
            MissionEndTests.HUDHoldsItsTutorialLayer = true; // the HUD that the medkit tutorial shows on
            string log = Logged(() =>
            {
                Assert.Equal((10L, 20L), Won(PlayJobsTests.FindOpponent(MenuScene(), true), "AttackButton"));
                PlayJobsTests.TapPastTheResult<ResultPVPDialog>();

                ScreensManager menu = MenuScene();
                PVPMatchupScreen matchup = PlayJobsTests.FindOpponent(menu, true);
                Click(Button(matchup, "AllInButton"));
                var energy = Shown<EnergyDialog>();
                Click(Button(energy, "OKButton"));
                Frames.RunUntil(() => energy == null);
                Assert.Same(matchup, menu.GetCurrentScreen());
                Assert.Equal(4, Rules.GetEnergy());

                Env.play.BuyCountable(Env.play.reference.Get<StoreItemRef>("store_one_energy_recharger"), "hc", 5, false);
                Env.play.ConsumeEnergyItem(CountableItemType.one_energy_recharger);
                Assert.Equal((20L, 40L), Won(matchup, "AllInButton"));
                Assert.Equal(0, Rules.GetEnergy());
                PlayJobsTests.TapPastTheResult<ResultPVPDialog>();
            });
            NothingThrown(log);
        }

        // The names on the battle log's plates of that kind, as its grid lists them.
        static string[] Listed<T>(NewBattleLogDialog log) where T : BaseLogPlate
        {
            Frames.RunUntil(() => false, 1); // the plates of the page left are gone at the frame's end
            return log.UIGrid.GetComponentsInChildren<BaseLogPlate>().Select(p => (p is T ? "" : "!") + p.Name.nonLocalizedText).OrderBy(n => n).ToArray();
        }

        // The offline inbox brings four defences and four challenge defences, none read yet: the
        // landing screen opens the new battle log on them, which lists the defences, under its tabs;
        // its challenge tab lists the challenge defences, its battle tab the defences again, and its
        // button closes it.
        [Fact]
        public void TheNewBattleLogListsTheInboxsBattlesAndItsTabsSwitchToTheChallenges()
        {
            StartedPastTheTutorial();
            var inbox = (System.Collections.Generic.List<zenmetor.Telbeto.MailMessage>)typeof(Services.MailOffline)
                .GetField("Messages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Env.mail);
            inbox.FindAll(m => m.subject == "Defense" || m.subject == "Challenge_Defender").ForEach(m => m.isRead = false);
            string log = Logged(() =>
            {
                MenuScene();
                var battles = Shown<NewBattleLogDialog>();
                Assert.True(battles.Tabs.activeSelf);
                string[] defences = { "Kasha", "Masha", "Pasha", "Sasha" };
                Assert.Equal(defences, Listed<DefenseLogPlate>(battles));
                Click(Button(battles, "Tabs/ChallengeLogTab"));
                Assert.Equal(new[] { "Kakasha", "Mamasha", "Papasha", "Sasasha" }, Listed<ChallengeDefenseLogPlate>(battles));
                Click(Button(battles, "Tabs/BattleLogTab"));
                Assert.Equal(defences, Listed<DefenseLogPlate>(battles));
                Click(Button(battles, "Button"));
                Frames.RunUntil(() => battles == null);
                Assert.True(battles == null);
            });
            NothingThrown(log);
        }

        // A duel found from the PvP screen and started by the matchup screen's attack button, won.
        static ResultPVPDialog WonADuel()
        {
            PlayJobsTests.Attack(PlayJobsTests.FindOpponent(MenuScene(), true));
            PlayJobsTests.EndTheLoadedLevel(true);
            var result = MissionEndTests.Ended<ResultPVPDialog>();
            Frames.RunUntil(() => false, 1); // its first frame, which starts it, before the player's taps
            return result;
        }

        // A won duel's result holds the brag field and the share toggle. The player taps the field,
        // which offers a word, types his brag over it, and turns the share off and on again: the claim
        // sends the brag as a defense brag mail to the offline server (the brag's duel is spent, the
        // text kept for the next), and the win's share is offered. After the next duel won, the field
        // shows that brag; emptied, it is not sent, and with the share turned off none is offered.
        [Fact]
        public void AWonDuelsBragIsSentUnlessEmptyAndItsShareIsTurnedOffAndOn()
        {
            StartedPastTheTutorial();
            MissionEndTests.HUDHoldsItsTutorialLayer = true;
            string log = Logged(() =>
            {
                ResultPVPDialog result = WonADuel();
                UIInput field = Button(result, "BragInput/Input").GetComponent<UIInput>();
                Click(field.gameObject);
                Assert.Equal(Strings.GetString("LID_NOTHING"), field.value);
                field.value = "Too slow";
                GameObject share = Button(result, "ShareToFacebook");
                Click(share);
                Assert.False(Env.fb.userSharePreference);
                Click(share);
                Assert.True(Env.fb.userSharePreference);
                Assert.False(Rules.gameState.BragData.IsEmpty());
                Assert.True(PlayJobsTests.TapPastTheResult<ResultPVPDialog>());
                Assert.True(Rules.gameState.BragData.IsEmpty());
                Assert.Equal("Too slow", PlayerPrefs.GetString("BragMessage"));

                result = WonADuel();
                field = Button(result, "BragInput/Input").GetComponent<UIInput>();
                Assert.Equal("Too slow", field.value);
                Click(field.gameObject);
                field.value = "";
                Click(Button(result, "ShareToFacebook"));
                Assert.False(Env.fb.userSharePreference);
                Assert.False(PlayJobsTests.TapPastTheResult<ResultPVPDialog>());
                Assert.False(Rules.gameState.BragData.IsEmpty());
                Assert.Equal("Too slow", PlayerPrefs.GetString("BragMessage"));
            });
            NothingThrown(log);
        }

        // A duel found and attacked from the PvP tab: as the player comes into the room, its script
        // spawns the duel's boss, of the opponent's two minds (sniper_boss_pvp, assault_boss_pvp), each
        // with its gun (a shot every 0.5 s by its template's fire_rate 120, clip 10, damage 10), and
        // with the opponent's support drone (Support_drone_1 at level 2, 150 hp) and its drone gun
        // (SD_MG_Common_1) beside it. Seconds pass; out of cover (the HUD's zoom button) each round
        // of the drone gun hits the player once. The equipped weapon's shots kill the boss (its
        // health the offline opponent's player_health, 0), the bullet camera and the duel's win
        // sequence play to their end, and the win pays its victory points.
        [Fact]
        public void TheDuelIsWonAgainstTheBossItsRoomSpawns()
        {
            StartedPastTheTutorial();
            MissionEndTests.HUDHoldsItsTutorialLayer = true;
            BaseAIUnit boss = null;
            System.Collections.Generic.List<FinalSequence.CompleteStatus> win = null;
            string log = Logged(() =>
            {
                PlayJobsTests.Attack(PlayJobsTests.FindOpponent(MenuScene(), true));
                MissionEndTests.Loaded();
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                Frames.RunUntil(() => false, 60);
                boss = Object.FindObjectOfType<BaseAIUnit>();
                Assert.Equal("sniper_boss_pvp", (string)boss.GetConfigRef().id);
                Assert.True(boss.isSchizophreniaAvailable);
                var guns = Resources.FindObjectsOfTypeAll<AIWeapon>().Where(gun => gun.owner == boss);
                Assert.Equal(new[] { "0.5 10 10", "0.5 10 10" }, guns.Select(gun => gun.shotInterval + " " + gun.CurrentDamage + " " + gun.ammoCapacity));
                var drone = Object.FindObjectOfType<Zenmetor.ContractKiller3.SupportDrone.SupportDrone>();
                Assert.Same(boss, drone.owner);
                Assert.Equal(150f, drone.destructible.hp);
                var minigun = drone.GetComponentInChildren<Zenmetor.ContractKiller3.SupportDrone.SupportDroneWeapon_Minigun_Enemy>();
                PlayerUnit player = GameplayController.PlayerController.Protagonist;
                int hits = 0;
                player.destructible.receiveDamageEvent += (d, w, dmg, h) => hits += ReferenceEquals(w, minigun) ? 1 : 0;
                GameMessenger.Get<MessageInput>().Send(MessageInput.Type.ZoomingSwitch); // the HUD's zoom button
                Frames.RunUntil(() => !player.IsCovering, 30);
                long rounds = minigun.ammo;
                hits = 0;
                Frames.RunUntil(() => false, 30);
                Assert.InRange(hits, 1, 10);
                Assert.Equal(rounds - minigun.ammo, hits);
                MissionEndTests.ShotDead(boss);
                win = MissionEndTests.Plays(typeof(BulletCamera), typeof(PVPWinInRoomSequence));
                MissionEndTests.Ended<ResultPVPDialog>();
            });
            NothingThrown(log);
            Assert.Equal(new[] { FinalSequence.CompleteStatus.Complete, FinalSequence.CompleteStatus.Complete }, win);
            Assert.True(boss.destructible.isDestructed);
            Assert.Equal(10, Rules.gameState.pvpWinPoints);
        }
    }
}
