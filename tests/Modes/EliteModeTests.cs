using System;
using System.Linq;
using Tests.Play;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using static Tests.Menus.MenuScreensTests;
using static Tests.Modes.EndlessModeTests;

namespace Tests.Modes
{
    // The elite mode and weapon evolution on the started program, through the calls that their
    // screens and the gameplay make.
    public class EliteModeTests : IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        static StoreItemRef Store(string id) { return Env.play.reference.Get<StoreItemRef>(id); }

        static EliteModeTutorialState TutorialState { get { return Rules.gameState.EliteModeTutorialState; } }

        // On the menu the rifle's upgrades screen, opened from its store page, shows its evolution
        // locked until the upgrade of its tier is bought there, from its plate's buy button; its
        // evolve plate then evolves it, and the evolution's result shows.
        [Fact]
        public void AWeaponIsEvolvedOnItsUpgradesScreen()
        {
            EvolvedOnItsUpgradesScreen();
            Assert.Equal(1000 - 100 - 200 - 100 - 300, Rules.GetCurrencyRules().GetCurrencyAmount("sc"));
            Assert.Equal(EliteModeTutorialState.NotStarted, TutorialState);
        }

        // The rifle's upgrades screen, after its evolution there.
        internal static UpgradesScreen EvolvedOnItsUpgradesScreen()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            Env.play.BuyWeapon(Store("store_weapon_rifle"), "sc", 200, false);
            ScreensManager menu = Menus.MenuScreensTests.MenuScene();
            var screen = Menus.MenuJobsTests.WeaponUpgradesScreen(menu); // the rifle's
            Assert.Equal("weapon_rifle", screen.GetUpgradeableItemId());
            var evolve = (TierUpgradePlate)screen.currentUpgradesView.TierUpgradePlate;
            Assert.True(evolve.LockedGroup.activeSelf);
            Menus.MenuJobsTests.BuyOnTheUpgradesScreen(screen, "rifle_damage_1");
            Frames.RunUntil(() => evolve.AvailableGroup.activeSelf, 100);
            Frames.RunUntil(() => false, 1); // its buy button takes clicks from its first frame on
            Click(evolve.GetComponentInChildren<StoreBuyButton>().gameObject);
            EvolutionResultDialog result = null;
            Frames.RunUntil(() => (result = UnityEngine.Object.FindObjectOfType<EvolutionResultDialog>()) != null, 100);
            Assert.True(Rules.IsWeaponEvolved("weapon_rifle"));
            Click(Menus.MenuJobsTests.Button(result, "CloseButton"));
            Frames.RunUntil(() => result == null);
            Assert.True(result == null);
            Assert.Equal(2, InventoryUtils.GetWeaponEvolutionTier(Env.play.reference, Rules.gameState.Inventory.GetUpgrades("weapon_rifle")));
            return screen;
        }

        // The campaign screen's chapter once the map has laid it out, and the mode switcher's tap
        // (it shows).
        internal static ChapterRef Chapter(PVECampaignScreen campaign)
        {
            Frames.RunUntil(() => campaign.IsChapterAvailable && !campaign.IsReorganizing, 100);
            return campaign.SelectedChapter;
        }

        internal static void Switch(PVECampaignScreen campaign)
        {
            Assert.True(campaign.ChapterSelectionPanel.ModeSwitcher.gameObject.activeInHierarchy);
            Click(campaign.ChapterSelectionPanel.ModeSwitcher.toggleCollider.gameObject);
        }

        // With the tutorial's arrow at the switcher, its tap turns the map to the elite chapter, and
        // the fight button that the tutorial then points at shows the intro mission's briefing, whose
        // fight button plays it. Won, the tutorial shows the switcher again on the map, whose tap
        // turns it back to the campaign's chapter.
        internal static PVECampaignScreen IntroMissionPlayedFromTheSwitcherAndBack(ScreensManager menu, PVECampaignScreen campaign)
        {
            var play = menu.BottomBoard.PlayButton.GetComponent<Collider>();
            Switch(campaign);
            Frames.RunUntil(() => play.enabled, 100); // the tutorial's arrow is at the fight button
            Assert.Equal("Elite_Chapter_1", Chapter(campaign).id);
            Click(menu.BottomBoard.PlayButton);
            Frames.RunUntil(() => campaign.GetComponentInChildren<CampaignScreenSidePanelBriefing>() != null, 100);
            Click(menu.BottomBoard.PlayButton);
            PlayJobsTests.EndTheLoadedLevel(true);
            Assert.Equal("IntroEMT", PrototypeGame.Mission.Ref.id);
            Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
            PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            Assert.Equal(EliteModeTutorialState.IntroMissionCompleted, TutorialState);

            menu = MenuScene();
            campaign = Opened<PVECampaignScreen>(menu);
            play = menu.BottomBoard.PlayButton.GetComponent<Collider>();
            Frames.RunUntil(() => !play.enabled && campaign.IsChapterAvailable, 100);
            Switch(campaign);
            Assert.Equal("chapter_01", Chapter(campaign).id);
            Frames.RunUntil(() => TutorialState == EliteModeTutorialState.IntroductionShown, 10);
            Assert.Equal(EliteModeTutorialState.IntroductionShown, TutorialState);
            return campaign;
        }

        // The elite tutorial starts on the menu once the mission it waits for is won: not while the
        // popup that the win brings up (an offer) is open, but once it is closed. It opens the campaign
        // on the chapter that introduces the elite mode and leaves only the mode switcher to tap: the
        // bottom board's play does nothing, and the switcher turns the map to the elite chapter, whose
        // intro mission it selects. The briefing and the fight button start the mission; won, the
        // tutorial shows the switcher again, which turns the map back to the campaign's chapter. Turned
        // to elite once more, the first elite mission's node shows its briefing with the player's
        // weapons (its play is left to the tutorial's later step, after a weapon is evolved). The
        // intro mission's win and the tutorial's state are found again on the next start.
        [Fact]
        public void TheEliteTutorialRunsThroughTheModeSwitcherAndItsIntroMissionToTheFirstEliteBriefing()
        {
            StartedPastTheTutorial();
            Win("Mission_003");
            ScreensManager menu = MenuScene();
            var popups = Resources.FindObjectsOfTypeAll<ModalDialogContent>();
            Assert.NotEmpty(popups);
            Frames.RunUntil(() => false, 10);
            Assert.Equal(EliteModeTutorialState.NotStarted, TutorialState);
            Click(Menus.MenuJobsTests.Button(Menus.MenuJobsTests.Shown<EarlyUnlockDialog>(), "CloseButton"));
            Click(Menus.MenuJobsTests.Button(Menus.MenuJobsTests.Shown<LimitedTimeOfferDialog>(), "ButtonOK"));
            Frames.RunUntil(() => popups.All(popup => popup == null));
            var campaign = Opened<PVECampaignScreen>(menu);
            Assert.Equal(EliteModeTutorialState.RequiredMissionsCompleted, TutorialState);
            var play = menu.BottomBoard.PlayButton.GetComponent<Collider>();
            Frames.RunUntil(() => !play.enabled && campaign.IsChapterAvailable, 100); // the tutorial's arrow is at the switcher
            Assert.Equal("chapter_01", Chapter(campaign).id);

            Click(menu.BottomBoard.PlayButton);
            Frames.RunUntil(() => false, 10);
            Assert.Null(campaign.GetComponentInChildren<CampaignScreenSidePanelBriefing>());
            campaign = IntroMissionPlayedFromTheSwitcherAndBack(menu, campaign);
            Switch(campaign);
            Assert.Equal("Elite_Chapter_1", Chapter(campaign).id);
            MissionNodePlate first = null;
            Frames.RunUntil(() => (first = campaign.GetComponentsInChildren<MissionNodePlate>().FirstOrDefault(p => p.CurrentMission?.id == "1EMT")) != null);
            Frames.RunUntil(() => false, 1); // a node takes taps from its first frame on
            Click(first.gameObject);
            CampaignScreenSidePanelBriefing briefing = null;
            Frames.RunUntil(() => (briefing = campaign.GetComponentInChildren<CampaignScreenSidePanelBriefing>()) != null, 100);
            Assert.NotNull(briefing.LeftWeaponParent.GetComponentInChildren<WeaponPlate>());
            Assert.NotNull(briefing.RightWeaponParent.GetComponentInChildren<WeaponPlate>());

            LeaveTheMenu();
            Started.Program(newGame: false);
            Assert.True(Rules.IsMissionCompleted("IntroEMT"));
            Assert.Equal(EliteModeTutorialState.IntroductionShown, TutorialState);
        }
    }
}
