using System;
using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Offers
{
    // Mission_003's offers for a player who plays the campaign from the map, as every such player
    // holds the rifle that Mission_002 asks for.
    public class CampaignOffersTests : IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        static PlayRules Rules { get { return Env.play.rules; } }

        // The campaign tab opens the map; a tap on the mission's node shows its briefing, whose play
        // starts it, and the mission ends from its gameplay.
        static ResultPVEDialog PlayFromTheMap(ScreensManager menu, string missionId, bool win)
        {
            Menus.MenuJobsTests.PlayedFromItsBriefing(menu, missionId);
            Play.PlayJobsTests.EndTheLoadedLevel(win);
            Assert.Equal(missionId, (string)PrototypeGame.Mission.Ref.id);
            return Gameplay.MissionEndTests.Ended<ResultPVEDialog>();
        }

        // The player buys the tutorial's rifle from its store page and plays Mission_001 and
        // Mission_002 from the map. Killed on Mission_003, he is offered on the map a weapon he lacks,
        // which he buys from the offer's plate; then he wins Mission_003, and the landing screen shows
        // the limited-time offer, whose arsenal pack, holding a weapon he lacks, he buys from its plate,
        // which ends the offer.
        [Fact]
        public void APlayerWithTheRiflePastMission003SeesAndBuysItsOffers()
        {
            StartedPastTheTutorial();
            var inventory = Rules.gameState.Inventory;
            ScreensManager menu = MenuScene();
            var store = Menus.StoreScreenTests.WeaponPage(menu, "store_weapon_rifle");
            Click(store.GetCurrentStoreScreenContent().GetComponentInChildren<StoreBuyButton>().gameObject);
            Frames.RunUntil(() => inventory.HasWeapon("weapon_rifle"));
            Click(Menus.MenuJobsTests.Button(Menus.MenuJobsTests.Shown<Zenmetor.ContractKiller3.Facebook.NewWeaponDialog>(), "buttons/ContinueButton"));

            PlayFromTheMap(menu, "Mission_001", true);
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            Play.PlayJobsTests.PastTheSupportDroneMissionsRewards(PlayFromTheMap(MenuScene(), "Mission_002", true));
            Play.PlayJobsTests.PastTheLevelUp();
            PlayFromTheMap(MenuScene(), "Mission_003", false);
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();

            menu = MenuScene();
            Click(menu.BottomBoard.CampaignButton.gameObject);
            var death = Menus.MenuJobsTests.Shown<OneTimeOfferDialogItem>();
            Assert.Equal(Strings.GetString("LID_WEAPON_CARBINE"), death.Name.nonLocalizedText);
            long sc = Rules.GetCurrencyRules().GetCurrencyAmount("sc");
            Frames.RunUntil(() => false, 1); // the plate's buy button takes clicks from its first frame on
            Click(death.Plate.GetComponentInChildren<StoreBuyButton>().gameObject);
            Frames.RunUntil(() => death == null, 100);
            Assert.True(inventory.HasWeapon("weapon_carbine"));
            Assert.Equal(sc - 400, Rules.GetCurrencyRules().GetCurrencyAmount("sc"));
            Click(Menus.MenuJobsTests.Button(Menus.MenuJobsTests.Shown<Zenmetor.ContractKiller3.Facebook.NewWeaponDialog>(), "buttons/ContinueButton"));

            PlayFromTheMap(menu, "Mission_003", true);
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            MenuScene();
            var offer = Menus.MenuJobsTests.Shown<LimitedTimeOfferDialog>();
            var arsenal = offer.GetComponentsInChildren<ItemPackContentPlate>().Single(p => p.Item.id == "pack_arsenal");
            long hc = Rules.GetCurrencyRules().GetCurrencyAmount("hc");
            Frames.RunUntil(() => false, 1);
            Click(arsenal.GetComponentInChildren<StoreBuyButton>().gameObject);
            Frames.RunUntil(() => offer == null, 100);
            Assert.True(offer == null);
            Assert.True(inventory.HasWeapon("weapon_sniper"));
            Assert.Equal(hc - 20, Rules.GetCurrencyRules().GetCurrencyAmount("hc"));
            Assert.Null(Env.offers.GetActiveLimitedTimeOffer());
        }
    }
}
