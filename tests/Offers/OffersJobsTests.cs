using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Services;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Offers
{
    // Offers, drops, achievements, subscriptions, timed deals and items and item packs on the
    // started program, each from the call its screen or service makes, on the offline reference rows.
    public class OffersJobsTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        static PlayRules Rules { get { return Env.play.rules; } }
        static T Ref<T>(string id) where T : EntityRef { return Env.play.reference.Get<T>(id); }

        static long Amount(string currency) { return Rules.GetCurrencyRules().GetCurrencyAmount(currency); }

        // A mission is started from its fight button and won, as its gameplay ends it, and the
        // player taps on past its result to the menu.
        static void WinMission(string id)
        {
            Play.PlayJobsTests.Play(id, true);
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
        }

        // The buy button that a plate under this object made.
        static StoreBuyButton BuyButton(Component plate)
        {
            return plate.GetComponentInChildren<StoreBuyButton>();
        }

        // Winning the mission that a limited-time offer names starts the offer for its hours: the
        // menu's landing screen pops its dialog up, once, with its two packs and the time left. One
        // pack is on a timed deal (a price patch of reference_override.xml): its plate shows the old
        // and new price and the time the deal has left. The player buys that pack from its plate at
        // its deal price, which closes the dialog and ends the offer, since the pack holds no weapon
        // the player lacks any more.
        [Fact]
        public void AWonMissionStartsALimitedTimeOfferWhosePackIsBoughtAtItsTimedDealPrice()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Assert.Null(Env.offers.GetActiveLimitedTimeOffer());
            WinMission("Mission_003");
            Menus.MenuScreensTests.MenuScene(); // its landing screen shows the offer
            var early = Assert.Single(Resources.FindObjectsOfTypeAll<EarlyUnlockDialog>(), d => d.IsVisible()); // the chapter's early unlock, put up over it
            Menus.MenuScreensTests.Click(Menus.MenuJobsTests.Button(early, "CloseButton"));
            Frames.RunUntil(() => early == null);
            Assert.True(early == null);

            var dialog = Assert.Single(Resources.FindObjectsOfTypeAll<LimitedTimeOfferDialog>());
            Frames.RunUntil(() => dialog.TimeLeft.nonLocalizedText != null, 30);
            Assert.Equal("1d 23h left", dialog.TimeLeft.nonLocalizedText); // 48 hours from the win
            var plates = dialog.GetComponentsInChildren<ItemPackContentPlate>();
            Assert.Equal(new[] { "pack_starter", "pack_arsenal" }, plates.Select(p => (string)p.Item.id));
            Assert.Single(plates[1].GetComponentsInChildren<ItemPackContentWeaponPlate>());
            Assert.Single(plates[1].GetComponentsInChildren<ItemPackContentCountablePlate>());
            Assert.Equal("20", BuyButton(plates[1]).CurrencyAmountLabel.nonLocalizedText);
            Assert.Equal("30", BuyButton(plates[1]).OldCurrencyAmountLabel.nonLocalizedText);
            Assert.False(BuyButton(plates[0]).Sale.activeSelf);
            Frames.RunUntil(() => false, 1);
            // The deal's time left, to the end of the price patch's timing, on the plate's badge.
            var dealLeft = new DateTime(2050, 1, 1, 0, 0, 0, DateTimeKind.Utc) - DateTime.UtcNow;
            Assert.StartsWith(dealLeft.Days + " ", plates[1].Badge.Timer.Label.nonLocalizedText);

            long hc = Amount("hc");
            Menus.MenuScreensTests.Click(BuyButton(plates[1]).gameObject);
            Frames.RunUntil(() => dialog == null, 100);
            Assert.True(dialog == null);
            Click(Assert.Single(Resources.FindObjectsOfTypeAll<StoryDialog>()).transform.Find("Button").gameObject);
            Assert.True(Rules.gameState.Inventory.HasWeapon("weapon_sniper"));
            Assert.Equal(hc - 20, Amount("hc"));
            Assert.Null(Env.offers.GetActiveLimitedTimeOffer());
        }

        // After a won contract the campaign tab opens the map, which offers the one-time offer that a
        // row names for a win on that mission, not the one for a death. Its close button asks first,
        // and the player answers no: the offer stays. He buys its item from the offer's plate, which
        // closes the offer, and the map opened again does not offer it again.
        [Fact]
        public void AWonContractOffersItsOneTimeOfferOnce()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            WinMission("Mission_003");
            ScreensManager menu = Menus.MenuScreensTests.MenuScene();
            Click(menu.BottomBoard.CampaignButton.gameObject);
            var offer = Menus.MenuJobsTests.Shown<OneTimeOfferDialogItem>();
            Assert.Equal(Strings.GetString("LID_MEDKIT"), offer.Name.nonLocalizedText);
            Assert.Equal("0", offer.Amount.nonLocalizedText);

            long sc = Amount("sc");
            Click(Menus.MenuJobsTests.Button(offer, "ButtonExit"));
            var confirm = Assert.Single(Resources.FindObjectsOfTypeAll<StandardDialog>(), d => d.IsVisible());
            Assert.Equal(Strings.GetString("LID_ONE_TIME_OFFER_CLOSING_CONFIRMATION_MESSAGE"), confirm.Message.nonLocalizedText);
            Click(Menus.MenuJobsTests.Button(confirm, "YesNoGroup/ButtonNo"));
            Assert.True(offer != null);
            Frames.RunUntil(() => false, 1);
            Click(BuyButton(offer.Plate).gameObject);
            Frames.RunUntil(() => offer == null, 100);
            Assert.True(offer == null);
            Assert.Equal(3, Rules.gameState.Inventory.GetCountableItemCount("medkit"));
            Assert.Equal(sc - 50, Amount("sc"));
            Click(menu.BottomBoard.HomeButton.gameObject);
            Menus.MenuScreensTests.Opened<LandingScreen>(menu);
            Click(menu.BottomBoard.CampaignButton.gameObject);
            Menus.MenuScreensTests.Opened<PVECampaignScreen>(menu);
            Frames.RunUntil(() => false, 30); // the map's offers come up as it opens
            Assert.Empty(Resources.FindObjectsOfTypeAll<OneTimeOfferDialogItem>());
        }

        // A death on a contract: back in the menu, the campaign tab opens the map, which offers the
        // one-time offer for a death on that mission, a weapon with its name, power and buy button.
        // Tapped with too little money, the buy is refused with the conversion dialog, which the player
        // closes; with enough, the weapon is bought and equipped, and the offer closes.
        [Fact]
        public void ADeathOnAContractOffersAWeaponThatCanBeBought()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            Play.PlayJobsTests.Play("Mission_003", false);
            Play.PlayJobsTests.TapPastTheResult<ResultPVEDialog>();
            ScreensManager menu = Menus.MenuScreensTests.MenuScene();
            Click(menu.BottomBoard.CampaignButton.gameObject);
            var offer = Menus.MenuJobsTests.Shown<OneTimeOfferDialogItem>();
            Assert.Equal(Strings.GetString("LID_WEAPON_CARBINE"), offer.Name.nonLocalizedText);
            Assert.True(offer.Weapon.activeSelf);
            Assert.Equal("40", offer.Power.nonLocalizedText);

            var currencies = Rules.GetCurrencyRules();
            long sc = Amount("sc");
            currencies.ConsumeCurrency("sc", sc - 399); // the carbine costs 400
            Frames.RunUntil(() => false, 1); // the plate's buy button takes clicks from its first frame on
            Click(BuyButton(offer.Plate).gameObject);
            var refused = Menus.MenuJobsTests.Shown<CurrencyConversionDialog>();
            Click(refused.transform.Find("CloseButton").gameObject);
            Frames.RunUntil(() => refused == null);
            Assert.False(Rules.gameState.Inventory.HasWeapon("weapon_carbine"));
            Assert.Equal(399, Amount("sc"));

            currencies.AddCurrency("sc", 1);
            Click(BuyButton(offer.Plate).gameObject);
            Frames.RunUntil(() => offer == null, 100);
            Assert.True(offer == null);
            Assert.True(Rules.gameState.Inventory.HasWeapon("weapon_carbine"));
            Assert.Equal(0, Amount("sc"));
            Assert.Contains("weapon_carbine", Rules.gameState.Inventory.GetEquippedWeaponIds());
        }

        // The store shows an item pack while it holds a weapon the player lacks, and sends the
        // weapon's page to it; bought from the store (not with too little money), the pack gives
        // each of its items, and then the store hides it, and the other pack, which holds the same
        // weapon.
        [Fact]
        public void AnItemPackIsShownWhileItHoldsAWeaponThePlayerLacks()
        {
            Started.Program();
            var pack = Ref<ItemPackRef>("pack_starter");
            var sniper = Ref<StoreItemRef>("store_weapon_sniper");
            Func<StoreItemRef, bool> deals = item => item.Get_category_id() == "deals";
            string text;
            Action redirect;
            Assert.Contains(pack, Env.play.GetStoreItemsInStore(deals));
            Assert.Contains(Ref<ItemPackRef>("pack_arsenal"), Env.play.GetStoreItemsInStore(deals));
            Assert.True(StoreScreenContent.GetRedirectInfo(sniper, out text, out redirect));
            Assert.Equal(Strings.GetString("LID_GO_TO_SPECIAL"), text);
            Assert.Equal(pack, Env.play.GetItemPackWithContent(sniper));

            long sc = Amount("sc"), hc = Amount("hc");
            var currencies = Rules.GetCurrencyRules();
            currencies.ConsumeCurrency("hc", hc - 11); // the pack costs 12
            Env.play.TryToBuy(pack, "hc", 12);
            Assert.False(Rules.gameState.Inventory.HasWeapon("weapon_sniper"));
            currencies.AddCurrency("hc", hc - 11);
            Env.play.TryToBuy(pack, "hc", 12);
            Assert.True(Rules.gameState.Inventory.HasWeapon("weapon_sniper"));
            Assert.Equal(1, Rules.gameState.Inventory.GetCountableItemCount("energy_small"));
            Assert.Equal(sc + 500, Amount("sc"));
            Assert.Equal(hc - 12, Amount("hc"));
            Assert.DoesNotContain(pack, Env.play.GetStoreItemsInStore(deals));
            Assert.DoesNotContain(Ref<ItemPackRef>("pack_arsenal"), Env.play.GetStoreItemsInStore(deals));
            Assert.False(StoreScreenContent.GetRedirectInfo(sniper, out text, out redirect));
        }

        // The names on the drop plates of a drop dialog or table.
        static IEnumerable<string> Shown(Component dialog)
        {
            return dialog.GetComponentsInChildren<DropItemPlate>().Select(plate => plate.NameLabel.nonLocalizedText);
        }

        // A won mission drops one item of each sub-group of the drop group its row names into the
        // inventory, and past its result the drop dialog shows them.
        [Fact]
        public void AWonMissionDropsAnItemOfEachSubGroupOfItsDropGroup()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Menus.MenuScreensTests.Click(Play.PlayJobsTests.Play("Mission_004", true, hint: true).ClaimButton);
            Assert.Equal(3, Rules.gameState.Inventory.GetCountableItemCount("medkit"));
            Assert.Equal(1, Rules.gameState.Inventory.GetCountableItemCount("energy_small"));
            DropDialog drops = null;
            Frames.RunUntil(() => (drops = UnityEngine.Object.FindObjectOfType<DropDialog>()) != null, 100);
            Assert.Equal(new[] { Strings.GetString("LID_MEDKIT"), Strings.GetString("LID_ENERGY_SMALL") }, Shown(drops));
            Play.PlayJobsTests.TapOnToTheMenu<DropDialog>("ButtonClaim");
        }

        // A duel drops the group of the PvP drop row of the player's base tier: none at tier 1, so
        // the PvP panel offers no drop table; once the base is upgraded to tier 2 the PvP screen's
        // drop button opens the table of that tier's drops until its close button closes it, and a
        // won duel drops one of each of its sub-groups.
        [Fact]
        public void AWonDuelDropsTheGroupOfThePlayersBaseTier()
        {
            NoDialogsLeft();
            Play.PlayJobsTests.StartedPastTheTutorial();
            Assert.Empty(Env.play.GetPossibleDropForDuel());
            foreach (string upgrade in new[] { "base_vault_cap_1", "base_tier_up_1" })
            {
                Env.play.BuyBaseUpgrade(Ref<StoreItemRef>("store_" + upgrade), "sc", Ref<StoreItemRef>("store_" + upgrade).GetMainPrice(), false, null);
                Frames.RunUntil(() => Rules.IsUpgradePurchaised("base_set_01", upgrade), 100);
            }
            Assert.Equal(2, Env.play.GetPossibleDropForDuel().Count());
            Env.play.rules.gameState.nicknameChanged = true;
            ScreensManager menu = Menus.MenuScreensTests.MenuScene();
            Menus.MenuScreensTests.Click(menu.BottomBoard.PVPButton.gameObject);
            var pvp = Menus.MenuScreensTests.Opened<PVPLandingScreen>(menu);
            Menus.MenuScreensTests.Click(Menus.MenuJobsTests.Button(pvp, "CommonPanel/ViewDropButton"));
            var table = Menus.MenuJobsTests.Shown<PVPDropTableDialog>();
            Assert.True(Assert.Single(table.GetComponentsInChildren<LootItemBaseTierPlate>()).MyBaseTier.activeSelf);
            Assert.Equal(new[] { Strings.GetString("LID_WEAPON_SNIPER"), Strings.GetString("LID_MEDKIT") }, Shown(table));
            Menus.MenuScreensTests.Click(Menus.MenuJobsTests.Button(table, "CloseButton"));
            Frames.RunUntil(() => table == null);
            Assert.True(table == null);

            Play.PlayJobsTests.Attack(Play.PlayJobsTests.FindOpponent(menu, true));
            Play.PlayJobsTests.EndTheLoadedLevel(true);
            Gameplay.MissionEndTests.Ended<ResultPVPDialog>();
            Assert.True(Rules.gameState.Inventory.HasWeapon("weapon_sniper"));
            Assert.Equal(3, Rules.gameState.Inventory.GetCountableItemCount("medkit"));
            Menus.MenuScreensTests.Click(UnityEngine.Object.FindObjectOfType<ResultPVPDialog>().ClaimButton);
            DropDialog drops = null;
            Frames.RunUntil(() => (drops = UnityEngine.Object.FindObjectOfType<DropDialog>()) != null, 100);
            Assert.Equal(new[] { Strings.GetString("LID_WEAPON_SNIPER"), Strings.GetString("LID_MEDKIT") }, Shown(drops));
            Play.PlayJobsTests.TapOnToTheMenu<DropDialog>("ButtonClaim");
        }

        // The achievement progress that the sign-in services are handed while the action runs, as
        // their wrapper logs it (nobody is signed in, so it goes no further).
        static List<string> Reported(Action action)
        {
            const string prefix = "DDD: ASocial_Wrapper.UpdateAchievementProgress -> ";
            var log = new StringWriter();
            TextWriter output = Console.Out;
            Console.SetOut(log);
            try { action(); } finally { Console.SetOut(output); }
            return log.ToString().Split('\n').Where(line => line.StartsWith(prefix) && !line.Contains("No data"))
                .Select(line => line.Substring(prefix.Length).Trim()).ToList();
        }

        // The gameplay's finish hands a won duel, completed contracts and the killed last boss to
        // the achievements service: it keeps the progress in the player's prefs and reports each
        // achievement of those kinds at its share of the row's goal; a boss that no row names is
        // not kept. The progress stays over a restart of the program.
        [Fact]
        public void AchievementsReportTheProgressKeptForThemOverARestart()
        {
            Started.Program();
            List<string> reports = Reported(() =>
            {
                Env.achievements.Process(AchievementType.WinPVP);
                Env.achievements.Process(AchievementType.CompleteContract);
                Env.achievements.Process(AchievementType.KillBoss, "Mission_001");
                Env.achievements.Process(AchievementType.CompleteContract);
                Env.achievements.Process(AchievementType.KillBoss, "Mission_003");
                Env.achievements.Flush();
            });
            Assert.Equal(new[] { "ACHIEVEMENT_DUELIST = 25%", "ACHIEVEMENT_CONTRACTOR = 100%", "ACHIEVEMENT_BOSS_HUNTER = 100%" }, reports);

            Started.Program(newGame: false);
            reports = Reported(() =>
            {
                Env.achievements.Process(AchievementType.WinPVP);
                Env.achievements.Flush();
            });
            Assert.Equal(new[] { "ACHIEVEMENT_DUELIST = 50%" }, reports);
        }

        // The texts of the active plates of a subscription page's list.
        static IEnumerable<string> Texts<T>(IEnumerable<T> plates, Func<T, LabelLocalization> label) where T : Component
        {
            return plates.Where(plate => plate.gameObject.activeSelf).Select(plate => label(plate).nonLocalizedText);
        }

        // The bank's subscription page shows the subscription rows in two tiers, platinum (the
        // higher group) and gold, each with its benefits and its periods at their store prices.
        // The top board's bank button checks the connection first: the offline game has none, and it
        // says so. The bank opens as that check opens it when online; the offline store validates no
        // product, so the page is set up as the bank does for the subscriptions that a store offers.
        // The player taps the subscription tab and each tier's button; buying one is refused, since
        // billing answers unpaid, and the player has no subscription.
        [Fact]
        public void TheBanksSubscriptionPageShowsItsTiersAndABuyIsRefused()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            ScreensManager menu = Menus.MenuScreensTests.MenuScene();
            var before = Resources.FindObjectsOfTypeAll<StandardDialog>();
            Click(menu.TopBoard.BankButton.gameObject);
            var offline = Assert.Single(Resources.FindObjectsOfTypeAll<StandardDialog>().Except(before));
            Assert.Equal(Strings.GetString("LID_CHECK_YOUR_CONNECTION"), offline.Message.nonLocalizedText);
            Click(Menus.MenuJobsTests.Button(offline, "OkGroup/ButtonOK"));
            BankDialog bank = BankDialog.Create();
            Frames.RunUntil(() => !bank.LoadPart.activeSelf, 100);
            BankSubscriptionTab page = bank.subscriptionPage;
            page.Init();
            Click(bank.tabControl.Items[1].gameObject);
            Frames.RunUntil(() => false, 1);
            Click(page.tabControl.Items[0].gameObject);
            Func<string, string> text = Strings.GetString;
            Assert.Equal(new[] { "LID_BENEFIT_ENERGY", "LID_BENEFIT_VIDEO", "LID_BENEFIT_INSTANT_UPGRADES" }.Select(text),
                Texts(page.benefitsPlates, plate => plate.message));
            Assert.Equal(new[] { "$3.99 a week", "$9.99 a month" }, Texts(page.periodPlates, plate => plate.mainLabels[0]));

            Click(page.tabControl.Items[1].gameObject);
            Assert.Equal(new[] { "LID_BENEFIT_ENERGY", "LID_BENEFIT_VIDEO" }.Select(text), Texts(page.benefitsPlates, plate => plate.message));
            Assert.Equal(new[] { "$1.99 a week", "$4.99 a month" }, Texts(page.periodPlates, plate => plate.mainLabels[0]));
            Assert.True(page.purchaseButton.activeSelf);

            int dialogs = Resources.FindObjectsOfTypeAll<StandardDialog>().Length;
            Click(page.purchaseButton);
            Frames.RunUntil(() => Resources.FindObjectsOfTypeAll<StandardDialog>().Length > dialogs, 600);
            Assert.Equal(dialogs + 1, Resources.FindObjectsOfTypeAll<StandardDialog>().Length);
            Assert.Empty(Rules.gameState.subscriptions);
            Assert.True(page.purchaseButton.activeSelf);
        }

        // A weapon upgrade with a timer on its store row is bought from the upgrade screen: it is
        // watched for that time and in force once it is over, also when the program was started
        // again on the saved game and soft-restarted meanwhile.
        [Fact]
        public void ATimedUpgradeIsInForceWhenItsTimeIsUpAfterARestart()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Env.play.BuyWeapon(Ref<StoreItemRef>("store_weapon_rifle"), "sc", 200, false);
            Env.play.BuyWeaponUpgrade(Ref<PlayerWeaponRef>("weapon_rifle"), Ref<WeaponUpgradeRef>("rifle_clip_1"),
                Ref<StoreItemRef>("store_rifle_clip_1"), "sc", 100, false, null);
            Frames.RunUntil(() => Rules.GetWatchdogItem("weapon_rifle;rifle_clip_1") != null, 50);
            Assert.False(Rules.IsUpgradePurchaised("weapon_rifle", "rifle_clip_1"));
            Assert.InRange(Env.watchdog.GetSecondsToEndWatchdog("weapon_rifle;rifle_clip_1"), 4f, 5f);

            Started.Program(newGame: false);
            Assert.InRange(Env.watchdog.GetSecondsToEndWatchdog("weapon_rifle;rifle_clip_1"), 1f, 5f);
            Env.shouldSoftRestart = true;
            Frames.RunUntil(() => Env.flags.Has(EnvFlags.GameAfterSoftRestart) && Env.flags.Has(EnvFlags.GameStarted));
            Assert.False(Rules.IsUpgradePurchaised("weapon_rifle", "rifle_clip_1"));
            Frames.RunUntil(() => Rules.IsUpgradePurchaised("weapon_rifle", "rifle_clip_1"), 300);

            Assert.True(Rules.IsUpgradePurchaised("weapon_rifle", "rifle_clip_1"));
            Assert.Null(Rules.GetWatchdogItem("weapon_rifle;rifle_clip_1"));
            Assert.Equal(1000 - 200 - 100, Rules.GetCurrencyRules().GetCurrencyAmount("sc"));
        }
    }
}
