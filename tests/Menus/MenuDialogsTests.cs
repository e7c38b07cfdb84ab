using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using static Tests.Menus.MenuJobsTests;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Menus
{
    // The dialogs that the menu screens' jobs open on their way, each through clicks on the
    // buttons of its screen and of the dialogs.
    public class MenuDialogsTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        static StoreItemRef Store(string id) { return Env.play.reference.Get<StoreItemRef>(id); }

        // The screen has loaded what it shows: its wait dialog, up from its first frame, is gone.
        static void Loaded()
        {
            Frames.RunUntil(() => false, 1);
            Frames.RunUntil(() => Object.FindObjectOfType<DialogWait>() == null);
        }

        // A player who has made a clan opens its overview by the clans tab's info button: the plates
        // of its members other than himself.
        internal static ClanMemberPlate[] OtherMembersInTheClansOverview(out ClanOverviewDialog overview)
        {
            StartedPastTheTutorial();
            Zenmetor.ContractKiller3.Game.Server.Cmd_createClan.Status? created = null;
            Env.clan.CreateClan("OWLS", "", "", ClanState.JoinType.AnyoneCanJoin, 1, 0, status => created = status);
            Frames.RunUntil(() => created != null);
            ScreensManager menu = MenuScene();
            Click(menu.BottomBoard.ClansButton.gameObject);
            Opened<ClansScreen>(menu);
            GameObject info = null;
            Frames.RunUntil(() => (info = GameObject.Find("InfoButton")) != null);
            Click(info);
            var shown = Shown<ClanOverviewDialog>();
            Frames.RunUntil(() => shown.UIGrid.GetComponentsInChildren<ClanMemberPlate>().Length > 1);
            overview = shown;
            return shown.UIGrid.GetComponentsInChildren<ClanMemberPlate>()
                .Where(p => p.NameLabel.nonLocalizedText != Env.clan.API.PlayerInfo.nickName).ToArray();
        }

        // A level-1 player with a rifle and a sniper rifle that he has not equipped taps the PvP
        // screen's find button: the duel is hard for his health at both ranges, and the dialog
        // that says so is cancelled, which lets him find again. Its attack button then asks him to
        // equip his best weapons: each plate's equip button equips its weapon, the attack button
        // reads "attack" once both are, and it finds the duel: the matchup screen opens, the price
        // paid.
        [Fact]
        public void ADuelIsFoundPastTheHardDuelAndBestWeaponDialogs()
        {
            StartedPastTheTutorial();
            Env.play.rules.gameState.nicknameChanged = true;
            Env.play.BuyWeapon(Store("store_weapon_rifle"), "sc", 200, false);
            Env.play.BuyWeapon(Store("store_weapon_sniper"), "sc", 300, false);
            ScreensManager menu = MenuScene();
            Click(menu.BottomBoard.PVPButton.gameObject);
            var pvp = Opened<PVPLandingScreen>(menu);
            var inventory = Env.play.rules.gameState.Inventory;
            long sc = inventory.GetCurrencyAmount("sc"), price = Env.play.rules.GetPvpFindPrice();
            GameObject find = pvp.transform.Find("CommonPanel/FindTargetButton").gameObject;
            Loaded();

            Click(find);
            var hard = Shown<PVPIsHardDialog>();
            Assert.Equal(Strings.GetString("LID_HARD"), hard.ShortRangeStatusLabel.nonLocalizedText);
            Assert.Equal(Strings.GetString("LID_HARD"), hard.LongRangeStatusLabel.nonLocalizedText);
            Click(Button(hard, "CancelButton"));
            Frames.RunUntil(() => hard == null);
            Assert.True(hard == null);

            Click(find);
            Click(Button(Shown<PVPIsHardDialog>(), "AttackButton"));
            var best = Shown<EquipBestWeaponDialog>();
            Assert.Equal(Strings.GetString("LID_ATACK_ANYWAY"), best.attackLabel.nonLocalizedText);
            Assert.Equal(new[] { "weapon_rifle", "weapon_sniper", null, null },
                best.weaponPlates.Select(p => p.gameObject.activeSelf ? (string)p.Weapon.id : null));
            Click(Button(best, "WeaponAssault/EquipButton"));
            Assert.Equal("weapon_rifle", (string)Env.play.rules.GetEquippedWeaponByType(WeaponType.Assault).id);
            Assert.Equal(Strings.GetString("LID_ATACK_ANYWAY"), best.attackLabel.nonLocalizedText);
            Click(Button(best, "WeaponSniper/EquipButton"));
            Assert.Equal("weapon_sniper", (string)Env.play.rules.GetEquippedWeaponByType(WeaponType.Sniper).id);
            Assert.Equal(Strings.GetString("LID_ATTACK"), best.attackLabel.nonLocalizedText);

            Click(Button(best, "AttackButton"));
            Opened<PVPMatchupScreen>(menu);
            Assert.Equal(sc - price, inventory.GetCurrencyAmount("sc"));
        }

        // A player with a rifle opens its upgrades from its store page and buys its clip upgrade,
        // which runs on a timer, with too little soft currency: the dialog that offers to pay the
        // lack in hard currency is refused with the not-enough dialog while he has too little of
        // that too (its OK closes it); with enough, its buy button buys the upgrade, the lack paid
        // in hard currency. Back on the store, once the timer is over, the dialog that tells of the
        // finished upgrade shows, and its button goes to the rifle's upgrades.
        [Fact]
        public void AnUpgradeIsBoughtWithConversionAndItsCompletionLeadsBackToIt()
        {
            StartedPastTheTutorial();
            Env.play.BuyWeapon(Store("store_weapon_rifle"), "sc", 200, false);
            ScreensManager menu = MenuScene();
            Click(menu.BottomBoard.StoreButton.gameObject);
            Click(Opened<StoreCategoriesScreen>(menu).transform.Find("WeaponsPlate").gameObject);
            var store = Opened<StoreScreen>(menu);
            Frames.RunUntil(() => false, 1); // it selects the best weapon the player has: the rifle
            Click(Button(store.GetCurrentStoreScreenContent(), "UpgradeButton"));
            var upgrades = Opened<UpgradesScreen>(menu);
            Assert.Equal("weapon_rifle", upgrades.GetUpgradeableItemId());
            Frames.RunUntil(() => !upgrades.IsAnimating); // its plates take taps once they are in place
            Click(upgrades.GetPlateForUpgradeId("rifle_clip_1").gameObject);
            Frames.RunUntil(() => false, 1); // the buy button of the selected upgrade takes clicks from the next frame
            GameObject buy = upgrades.currentUpgradesView.UpgradeInfoPlate.GetComponentInChildren<StoreBuyButton>().gameObject;

            var currencies = Env.play.rules.GetCurrencyRules();
            long price = Store("store_rifle_clip_1").mainPrice;
            currencies.ConsumeCurrency("sc", currencies.GetCurrencyAmount("sc") - (price - 50));
            currencies.ConsumeCurrency("hc", currencies.GetCurrencyAmount("hc"));
            Click(buy);
            var conversion = Shown<CurrencyConversionDialog>();
            GameObject pay = conversion.BuyButtonOffset.GetComponentInChildren<StoreBuyButton>().gameObject;
            Click(pay);
            var refused = Shown<StandardDialog>();
            Assert.Equal(Strings.GetString("LID_NOT_ENOUGH_HC_BODY"), refused.Message.nonLocalizedText);
            Click(Button(refused, "OkGroup/ButtonOK"));
            Frames.RunUntil(() => refused == null);
            Assert.False(Env.play.rules.IsUpgradePurchaised("weapon_rifle", "rifle_clip_1"));
            Assert.Equal(price - 50, currencies.GetCurrencyAmount("sc"));

            currencies.AddCurrency("hc", 10);
            Click(pay);
            Frames.RunUntil(() => conversion == null && Env.play.rules.GetWatchdogItem("weapon_rifle;rifle_clip_1") != null);
            Assert.Equal(0, currencies.GetCurrencyAmount("sc"));
            Assert.Equal(10 - 1, currencies.GetCurrencyAmount("hc")); // 50 sc are 1 hc

            Click(menu.TopBoard.BackButton);
            Opened<StoreScreen>(menu);
            for (int i = 0; i < 100 && Object.FindObjectOfType<UpgradeCompletedDialog>() == null; i++)
            {
                System.Threading.Thread.Sleep(100); // the upgrade's timer runs on the clock
                Frames.RunUntil(() => false, 3);
            }
            Assert.True(Env.play.rules.IsUpgradePurchaised("weapon_rifle", "rifle_clip_1"));
            Click(Button(Shown<UpgradeCompletedDialog>(), "GoToButton"));
            Assert.Equal("weapon_rifle", Opened<UpgradesScreen>(menu).GetUpgradeableItemId());
        }

        // A player in a clan taps the clans tab: its overview page's info button opens the clan's
        // overview, and a tap on a member's plate that member's profile, which waits for his stats
        // (the offline server has none of other players); its close button closes it, and the next
        // member's plate opens his.
        [Fact]
        public void AClanMembersProfileOpensFromTheClansOverview()
        {
            ClanMemberPlate[] members = OtherMembersInTheClansOverview(out ClanOverviewDialog overview);
            Click(Button(members[0], "Plate"));
            var profile = Shown<PlayerProfileDialog>();
            Frames.RunUntil(() => false, 30);
            Assert.True(profile.WaitingUserGameStatsGO.activeSelf);
            Assert.False(profile.UserGameStatsGO.activeSelf);
            Click(Button(profile, "CloseButton"));
            Frames.RunUntil(() => profile == null);
            Assert.True(profile == null);
            Assert.True(overview.IsVisible());

            Click(Button(members[1], "Plate"));
            Assert.True(Shown<PlayerProfileDialog>().WaitingUserGameStatsGO.activeSelf);
        }

        // The settings screen's buttons open their dialogs: "about" its text, which OK closes; the
        // blocked players the players muted or hidden in the chat, where a plate's mute button
        // lets its player back and a tap on a plate shows his profile; "clear cache" asks first,
        // and its close button leaves the cache alone, its confirm button marks it to be cleared
        // and restarts the game.
        [Fact]
        public void TheSettingsScreensButtonsOpenTheirDialogs()
        {
            StartedPastTheTutorial();
            ChatPlayerFilter.Instance.SetViewType("uid_Pasha", "Pasha", ChatPlayerFilter.ViewType.MUTED);
            ChatPlayerFilter.Instance.SetViewType("uid_Kasha", "Kasha", ChatPlayerFilter.ViewType.HIDDEN);
            ScreensManager menu = MenuScene();
            Click(menu.TopBoard.SettingsButton.gameObject);
            var settings = Opened<SettingsScreen>(menu);
            System.Func<string, GameObject> button = name => settings.GetComponentsInChildren<UIButton>().Single(b => b.name == name).gameObject;

            Click(button("AboutButton"));
            var about = Shown<ScrollableDialog>();
            Assert.Equal(Strings.GetString("LID_ABOUT_TITLE"), about.Title.nonLocalizedText);
            Click(Button(about, "OKButton"));
            Frames.RunUntil(() => about == null);
            Assert.True(about == null);

            Click(button("BlockedPlayersButton"));
            var blocked = Shown<BlackListDialog>();
            BlackListPlate[] plates = blocked.UIGrid.GetComponentsInChildren<BlackListPlate>();
            Assert.Equal(new[] { "Kasha", "Pasha" }, plates.Select(p => p.PlayerName.nonLocalizedText));
            Click(Button(plates[0], "MuteButton"));
            Frames.RunUntil(() => blocked.UIGrid.GetComponentsInChildren<BlackListPlate>().Length == 1);
            Assert.Equal(ChatPlayerFilter.ViewType.OTHER, ChatPlayerFilter.Instance.GetViewType("uid_Kasha"));
            Click(plates[1].gameObject);
            var profile = Shown<PlayerProfileDialog>();
            Click(Button(profile, "CloseButton"));
            Frames.RunUntil(() => profile == null);
            Click(Button(plates[1], "MuteButton"));
            Frames.RunUntil(() => blocked.UIGrid.GetComponentsInChildren<BlackListPlate>().Length == 0);
            Assert.Equal(ChatPlayerFilter.ViewType.OTHER, ChatPlayerFilter.Instance.GetViewType("uid_Pasha"));
            Click(Button(blocked, "CloseButton"));
            Frames.RunUntil(() => blocked == null);
            Assert.True(blocked == null);

            Click(button("ClearCacheButton"));
            var ask = Shown<HelpDialog>();
            Assert.Equal(Strings.GetString("LID_CLEAR_CACHE_MESSAGE"), ask.ScrollView.GetComponentInChildren<LabelLocalization>().nonLocalizedText);
            Click(Button(ask, "CloseButton"));
            Frames.RunUntil(() => ask == null);
            Assert.NotEqual("clear_me", PlayerPrefs.GetString("actual_asset_bundles_version"));
            Click(button("ClearCacheButton"));
            ask = Shown<HelpDialog>();
            Assert.Equal(Strings.GetString("LID_CONFIRM"), ask.buttonLabel.nonLocalizedText);
            string log = Logged(() => Click(Button(ask, "Button")));
            Assert.Equal("clear_me", PlayerPrefs.GetString("actual_asset_bundles_version"));
            Assert.Contains("Env.Restart", log);
        }

        // A player on the landing screen gets a new skin: its dialog shows, and its close button opens
        // the store on the body skins with that skin selected.
        [Fact]
        public void ANewSkinsDialogClosesIntoTheSkinStore()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            Env.play.BuyBodySkin(Store("store_skin_agent"), "sc", 100, false);
            var dialog = Shown<NewPlayerSkinDialog>();
            Click(Button(dialog, "CloseButton"));
            var store = Opened<StoreScreen>(menu);
            Assert.Equal("body_skin", StoreScreen.displaySettings.categoryId);
            Frames.RunUntil(() => false, 1);
            Assert.True(store.GetCurrentStoreScreenContent().IsForStoreItem(Store("store_skin_agent")));
            Assert.True(dialog == null);
        }

        // The settings screen's links open their addresses in the browser, which the engine stand-in
        // logs: the forums, the privacy terms and the licenses.
        [Fact]
        public void TheSettingsScreensLinksOpenTheirAddresses()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            Click(menu.TopBoard.SettingsButton.gameObject);
            var settings = Opened<SettingsScreen>(menu);
            foreach (string link in new[] { "Forums", "Privacy", "Licenses" })
            {
                GameObject button = settings.GetComponentsInChildren<UIButton>().Single(b => b.name == link + "Button").gameObject;
                string log = Logged(() => Click(button));
                Assert.Contains("Application.OpenURL: http://localhost/" + link.ToLower() + "\n", log);
            }
        }

        // A player who has reached the endless mode's ticket floor in an earlier run taps the
        // landing screen's endless button, then play: the floor's ticket is for sale, and with
        // too little tournament currency its buy button is refused with the dialog that says so,
        // whose button takes him to the PvP screen, where that currency is won.
        [Fact]
        public void ATicketWithTooLittleTournamentCurrencyLeadsToThePvPScreen()
        {
            StartedPastTheTutorial();
            Tests.Modes.EndlessModeTests.Win("Mission_003");
            var rules = Env.play.rules;
            var ticket = Env.play.reference.GetAll<TicketRef>()[0];
            rules.gameState.endlessModeHiScorePerFloor[ticket.floor] = 120; // the earlier run's
            var currencies = rules.GetCurrencyRules();
            currencies.ConsumeCurrency("tc", currencies.GetCurrencyAmount("tc") - (ticket.price - 1));
            ScreensManager menu = MenuScene();
            Click(((LandingScreen)menu.GetCurrentScreen()).EndlessModeButton.gameObject);
            var campaign = Opened<PVECampaignScreen>(menu);
            Frames.RunUntil(() => campaign.CurrentSidePanel is CampaignScreenSidePanelEndlessMode && !campaign.IsReorganizing && !campaign.Blocker.activeSelf);
            foreach (var popup in Resources.FindObjectsOfTypeAll<ModalDialogContent>()) popup.Destroy(); // the offers that the won mission brings
            Click(menu.BottomBoard.PlayButton);
            var panel = (CampaignScreenSidePanelEndlessMode)campaign.CurrentSidePanel;
            BuyTicketPlate plate = panel.ticketsGrid.GetComponentInChildren<BuyTicketPlate>();
            Assert.True(plate.buyButton.activeSelf);
            Frames.RunUntil(() => false, 1); // the plate's button takes clicks from its first frame on

            Click(plate.buyButton);
            var refused = Shown<NotEnoughTCDialog>();
            Assert.Equal(ticket.price - 1, currencies.GetCurrencyAmount("tc"));
            Assert.NotEqual("LevelLoader", Application.loadedLevelName);
            Click(Button(refused, "GoToPVPButton"));
            Opened<PVPLandingScreen>(menu);
            Frames.RunUntil(() => refused == null);
            Assert.True(refused == null);
        }
    }
}
