using System;
using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using static Tests.Menus.MenuScreensTests;
using static Tests.Tutorials.DroneTutorialsTests;

namespace Tests.Tutorials
{
    // The elite tutorial for a player who plays the campaign from the map.
    public class EliteTutorialFromTheMapTests : IDisposable
    {
        public void Dispose()
        {
            Application.internetReachability = NetworkReachability.NotReachable;
            LeaveTheMenu();
        }

        static EliteModeTutorialState TutorialState { get { return Env.play.rules.gameState.EliteModeTutorialState; } }

        // The player taps the button at that path of the dialog that shows.
        static void TapOn<T>(string button) where T : ModalDialogContent
        {
            Click(Menus.MenuJobsTests.Button(Menus.MenuJobsTests.Shown<T>(), button));
        }

        // The player past the support drone tutorial wins Mission_003 from the map and follows the
        // elite tutorial that starts there: the switcher, the intro mission and back (the map, on
        // chapter_01, is the one its last switch shows).
        internal static PVECampaignScreen IntroMissionPlayedAfterMission003WonFromTheMap()
        {
            PastTheSupportDroneTutorial();
            OnANetwork();
            Menus.MenuJobsTests.PlayedFromItsBriefing(MenuScene(), "Mission_003");
            Play.PlayJobsTests.EndTheLoadedLevel(true);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            ScreensManager menu = MenuScene();
            var campaign = Opened<PVECampaignScreen>(menu);
            Assert.Equal("chapter_01", campaign.SelectedChapter.id);
            Assert.Equal(EliteModeTutorialState.NotStarted, TutorialState);
            TapOn<VIPEventStartedDialog>("CloseButton");
            TapOn<EarlyUnlockDialog>("CloseButton");
            var play = menu.BottomBoard.PlayButton.GetComponent<Collider>();
            Frames.RunUntil(() => TutorialState == EliteModeTutorialState.RequiredMissionsCompleted && !play.enabled && campaign.IsChapterAvailable, 100);
            Assert.False(play.enabled); // the tutorial's arrow is at the switcher
            return Modes.EliteModeTests.IntroMissionPlayedFromTheSwitcherAndBack(menu, campaign);
        }

        // Mission_003 won from the map brings the player back to the map on chapter_01; its popups
        // closed, the elite tutorial starts there: the mode switcher shows and leads to the intro
        // mission, played from the fight button that the tutorial points at, and back. Then the map
        // takes taps again: the next mission's node shows its briefing.
        [Fact]
        public void AfterMission003WonFromTheMapTheSwitcherLeadsToTheIntroMissionAndBack()
        {
            var campaign = IntroMissionPlayedAfterMission003WonFromTheMap();

            MissionNodePlate next = null;
            Frames.RunUntil(() => (next = campaign.GetComponentsInChildren<MissionNodePlate>().FirstOrDefault(p => p.CurrentMission?.id == "Mission_004")) != null);
            Frames.RunUntil(() => false, 1); // a node takes taps from its first frame on
            string log = Logged(() => Click(next.gameObject), () => campaign.GetComponentInChildren<CampaignScreenSidePanelBriefing>() != null);
            Assert.NotNull(campaign.GetComponentInChildren<CampaignScreenSidePanelBriefing>());
            Assert.DoesNotContain("Exception", log);
        }

        // A player past the elite tutorial's introduction, who holds the rifle, wins Mission_003 and
        // Mission_004, the chapter's last mission, and starts again.
        static ScreensManager PastChapter01sLastMission()
        {
            PastTheSupportDroneTutorial();
            Env.play.BuyWeapon(Env.play.reference.Get<StoreItemRef>("store_weapon_rifle"), "sc", 200, false);
            Env.play.SetEliteModeTutorialState(EliteModeTutorialState.IntroMissionCompleted);
            Env.play.SetEliteModeTutorialState(EliteModeTutorialState.IntroductionShown);
            Play.PlayJobsTests.Play("Mission_003", true);
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            Click(Play.PlayJobsTests.Play("Mission_004", true, hint: true).ClaimButton);
            Frames.RunUntil(() => UnityEngine.Object.FindObjectOfType<DropDialog>() != null, 100);
            Play.PlayJobsTests.TapOnToTheMenu<DropDialog>("ButtonClaim");
            ((Services.CGSOffline)Env.cgs).SaveOfflineGame();
            Started.Program(newGame: false);
            LoadingScreen.HideImmediately();
            OnANetwork();
            ScreensManager menu = MenuScene();
            TapOn<Zenmetor.ContractKiller3.Facebook.NewWeaponDialog>("buttons/ContinueButton");
            return menu;
        }

        // Past Mission_004 the chapter's boss shows on the map, where it is played from its node and
        // won, which completes chapter_01. Back on the map the elite tutorial goes on to the rifle's
        // evolution: its dialogs, the upgrades screen, the tier plate, the help dialog (the back
        // button takes no tap before its button) and the back button; on the map, its dialog closed,
        // the fight button that it points at starts 1EMT, which is won.
        [Fact]
        public void TheChaptersBossIsPlayedFromItsNodeAndThe1EMTStartsFromTheFightButton()
        {
            TheTutorialPlayedTo2EMTsWeaponLock();
        }

        // The upgrades screen that 2EMT's weapon lock opens at the tutorial's end.
        static UpgradesScreen TheTutorialPlayedTo2EMTsWeaponLock()
        {
            ScreensManager menu = PastChapter01sLastMission();
            Menus.MenuJobsTests.PlayedFromItsBriefing(menu, "Mission_boss_01");
            Play.PlayJobsTests.EndTheLoadedLevel(true, hint: true);
            Assert.Equal("Mission_boss_01", PrototypeGame.Mission.Ref.id);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            Assert.True(Env.play.IsChapterCompleted(Env.play.reference.Get<ChapterRef>("chapter_01")));

            menu = MenuScene();
            TapOn<VIPEventStartedDialog>("CloseButton");
            TapOn<EarlyUnlockDialog>("CloseButton");
            TapOn<LimitedTimeOfferDialog>("ButtonOK");
            string log = Logged(() =>
            {
                TapOn<StoryDialog>("Button");
                Frames.RunUntil(() => menu.GetCurrentScreen() is UpgradesScreen && menu.IsSwitchEnabled);
                TapOn<StoryDialog>("Button");
                var screen = (UpgradesScreen)menu.GetCurrentScreen();
                Frames.RunUntil(() => false, 1);
                Click(screen.currentUpgradesView.TierUpgradePlate.GetComponentInChildren<StoreBuyButton>().gameObject);
                Menus.MenuJobsTests.Shown<HelpDialog>();
                Click(menu.TopBoard.BackButton);
                Frames.RunUntil(() => false, 10);
                Assert.Same(screen, menu.GetCurrentScreen());
                TapOn<HelpDialog>("Button");
                Click(menu.TopBoard.BackButton);
                Frames.RunUntil(() => menu.GetCurrentScreen() is PVECampaignScreen && UnityEngine.Object.FindObjectOfType<StoryDialog>() != null);
                TapOn<StoryDialog>("Button");
            }, () => menu.BottomBoard.PlayButton.GetComponent<Collider>().enabled);
            Assert.Equal(EliteModeTutorialState.WeaponEvolutionComplete, TutorialState);
            Assert.True(Env.play.rules.IsWeaponEvolved("weapon_rifle"));
            Assert.DoesNotMatch("(?m)^Exception:", log); // the analytics log a boss id that has no number as handled
            Click(menu.BottomBoard.PlayButton);
            Play.PlayJobsTests.EndTheLoadedLevel(true);
            Assert.Equal("1EMT", PrototypeGame.Mission.Ref.id);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            Assert.True(Env.play.rules.IsMissionCompleted("1EMT"));
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            menu = MenuScene();
            CampaignScreenSidePanelWeaponLock locked = null;
            log = Logged(() =>
            {
                Frames.RunUntil(() => (locked = Opened<PVECampaignScreen>(menu).CurrentSidePanel as CampaignScreenSidePanelWeaponLock) != null
                    && locked.Button.GetComponent<Collider>().enabled);
                Click(locked.Button.gameObject);
            }, () => menu.GetCurrentScreen() is UpgradesScreen && menu.IsSwitchEnabled);
            Assert.IsType<UpgradesScreen>(menu.GetCurrentScreen());
            Assert.Equal(EliteModeTutorialState.Completed, TutorialState);
            Assert.DoesNotMatch("(?m)^Exception:", log);
            return (UpgradesScreen)menu.GetCurrentScreen();
        }

        // Past the tutorial, the player buys the rifle's upgrade that 2EMT's lock asks for on the
        // upgrades screen that the lock opened, goes back to the elite map and wins 2EMT from its
        // node. The elite chapter's boss then takes its place there: played from its node, its
        // room's spawn of the class boss brings the mission's boss mind (guard_boss_1), whom the
        // equipped weapon's shots kill after some seconds of the fight; the bullet camera follows
        // the closing shot and the win's sequence plays, which completes the elite chapter and pays
        // the win's reward, and the chapter's plate on the map shows it completed.
        [Fact]
        public void TheEliteBossPlayedFromItsNodeAfter2EMTCompletesTheEliteChapter()
        {
            var upgrades = TheTutorialPlayedTo2EMTsWeaponLock();
            Menus.MenuJobsTests.BuyOnTheUpgradesScreen(upgrades, "rifle_damage_2");
            Frames.RunUntil(() => Env.play.rules.gameState.Inventory.HasUpgrade("weapon_rifle", "rifle_damage_2"), 100);
            ScreensManager menu = MenuScene();
            Click(menu.TopBoard.BackButton);
            Menus.MenuJobsTests.PlayedFromItsBriefing(menu, "2EMT");
            Play.PlayJobsTests.EndTheLoadedLevel(true);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            var elite = Env.play.reference.Get<ChapterRef>("Elite_Chapter_1");
            Assert.False(Env.play.IsChapterCompleted(elite));

            long sc = Env.play.rules.GetCurrencyRules().GetCurrencyAmount("sc");
            BaseAIUnit boss = null;
            System.Collections.Generic.List<FinalSequence.CompleteStatus> win = null;
            string log = Logged(() =>
            {
                Menus.MenuJobsTests.PlayedFromItsBriefing(MenuScene(), "Mission_boss_elite_01");
                Gameplay.MissionEndTests.Loaded(room => Gameplay.EnemyRocketTests.SpawnsOnActivation(room, "boss", out _));
                GameMessenger.Get<MessageCheckPointTriggered>().Send();
                Frames.RunUntil(() => false, 5 * 30); // the player takes aim for five seconds
                Assert.True(GameplayController.isGameplayActive);
                Assert.Equal("Mission_boss_elite_01", PrototypeGame.Mission.Ref.id);
                boss = UnityEngine.Object.FindObjectOfType<BaseAIUnit>();
                Gameplay.MissionEndTests.ShotDead(boss);
                win = Gameplay.MissionEndTests.Plays(typeof(BulletCamera), typeof(EndSequence));
                Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            });
            Assert.DoesNotMatch("(?m)^Exception:", log);
            Assert.Equal("guard_boss_1", (string)boss.GetConfigRef().id);
            Assert.True(boss.destructible.hp <= 0f);
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            Assert.Equal(new[] { FinalSequence.CompleteStatus.Complete, FinalSequence.CompleteStatus.Complete }, win);
            Assert.Equal(sc + 100, Env.play.rules.GetCurrencyRules().GetCurrencyAmount("sc"));
            Assert.True(Env.play.IsChapterCompleted(elite));
            menu = MenuScene();
            Click(menu.BottomBoard.CampaignButton.gameObject);
            var campaign = Opened<PVECampaignScreen>(menu);
            ChapterSelectionPlate plate = null;
            Frames.RunUntil(() => (plate = campaign.GetComponentsInChildren<ChapterSelectionPlate>().FirstOrDefault(p => p.EliteChapter == elite)) != null);
            Assert.Equal("LID_CHAPTER_ELITE_COMPLETED", plate.StatusLabel.nonLocalizedText);
        }
    }
}
