using System.Collections.Generic;
using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.ClanWars.Visual;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Menus
{
    // The menu's jobs, each through clicks on the buttons of its screen and dialogs.
    public class MenuJobsTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        // The button of the dialog that is shown, found by its path.
        internal static GameObject Button(Component dialog, string path)
        {
            Transform button = dialog.transform.Find(path);
            Assert.True(button != null && button.gameObject.activeInHierarchy, path);
            return button.gameObject;
        }

        // The upgrades screen of the weapon that the store's weapons page selects (the best one the
        // player has), opened by that page's upgrade button.
        internal static UpgradesScreen WeaponUpgradesScreen(ScreensManager menu)
        {
            Click(menu.BottomBoard.StoreButton.gameObject);
            Click(Opened<StoreCategoriesScreen>(menu).transform.Find("WeaponsPlate").gameObject);
            var store = Opened<StoreScreen>(menu);
            Frames.RunUntil(() => false, 1); // it selects the best weapon the player has
            Click(Button(store.GetCurrentStoreScreenContent(), "UpgradeButton"));
            return Opened<UpgradesScreen>(menu);
        }

        // An upgrade bought on the upgrades screen: a tap on its plate, then on the buy button of the
        // selected upgrade.
        internal static void BuyOnTheUpgradesScreen(UpgradesScreen screen, string upgradeId)
        {
            Frames.RunUntil(() => !screen.IsAnimating); // its plates take taps once they are in place
            Click(screen.GetPlateForUpgradeId(upgradeId).gameObject);
            Frames.RunUntil(() => false, 1); // the buy button of the selected upgrade takes clicks from the next frame
            Click(screen.currentUpgradesView.UpgradeInfoPlate.GetComponentInChildren<StoreBuyButton>().gameObject);
        }

        // A player past the tutorial in the menu taps one of the bottom board's tabs: its screen opens.
        static T OpenedByTab<T>(System.Func<BottomBoard, Component> tab) where T : BaseScreen
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            Click(tab(menu.BottomBoard).gameObject);
            return Opened<T>(menu);
        }

        // The dialog of that type once it is open and started; popups that came up over it (the
        // rewards the menu announces) are closed first, as the player closes them.
        internal static T Shown<T>() where T : ModalDialogContent
        {
            T dialog = null;
            Frames.RunUntil(() => (dialog = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(d => d.Parent != null)) != null);
            Assert.NotNull(dialog);
            for (int round = 0; round < 3; round++)
            {
                for (int i = 0; i < 30 && !dialog.IsVisible(); i++)
                {
                    Object.FindObjectOfType<ModalDialog>().GetComponentInChildren<ModalDialogContent>().Destroy();
                    Frames.RunUntil(() => false, 1);
                }
                System.Threading.Thread.Sleep(300); // the server operations that announce them wait real time
                Frames.RunUntil(() => false, 3);
            }
            Frames.RunUntil(() => dialog.IsVisible(), 30); // a store's relist puts its wait up for a frame or two
            Assert.True(dialog.IsVisible());
            return dialog;
        }

        // A new player opening the PvP screen is asked for a nickname: an empty one is refused with
        // an error whose OK gives the field back, a new one is taken. The screen's nickname button
        // then opens the dialog that changes it for its price.
        [Fact]
        public void ANicknameIsChangedInItsDialog()
        {
            var pvp = OpenedByTab<PVPLandingScreen>(board => board.PVPButton);
            string before = Env.play.rules.gameState.nickname;
            var first = Shown<NicknameDialog>();

            first.InputControl.value = "";
            Click(Button(first, "OkButton"));
            var error = Shown<StandardDialog>();
            Assert.Equal(before, Env.play.rules.gameState.nickname);
            Click(Button(error, "OkGroup/ButtonOK"));
            Assert.True(first.InputControl.isSelected);
            first.InputControl.value = "Wolf42";
            Click(Button(first, "OkButton"));
            Frames.RunUntil(() => first == null);
            Assert.Equal("Wolf42", Env.play.rules.gameState.nickname);

            Click(pvp.transform.Find("CommonPanel/ChangeNicknameButton").gameObject);
            var change = Shown<ChangeNicknameDialog>();
            Assert.Equal("Wolf42", change.InputControl.value);
            change.InputControl.value = "Fox77";
            Frames.RunUntil(() => false, 1);
            Click(Button(change, change.OkButtonFree.activeSelf ? "OkButtonFree" : "OkButtonBuy"));
            Frames.RunUntil(() => change == null);
            Assert.Equal("Fox77", Env.play.rules.gameState.nickname);
        }

        // The top board's settings button opens the settings; a tap on the sound's "off" turns the
        // sound off, and leaving the screen keeps the setting in the game state that is saved.
        [Fact]
        public void ASettingIsChangedOnTheSettingsScreen()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            var settings = Env.play.rules.gameState.gameSettingsData;
            Assert.True(settings.SoundsEnabled);
            Click(menu.TopBoard.SettingsButton.gameObject);
            var screen = Opened<SettingsScreen>(menu);
            Click(screen.transform.Find("Selectors/Sound/Option0").gameObject);
            Assert.False(Env.play.rules.gameState.gameSettingsData.SoundsEnabled);
            Assert.True(Env.play.rules.gameState.gameSettingsData.MusicEnabled);

            Click(menu.TopBoard.BackButton);
            Opened<LandingScreen>(menu);
            Started.Program(newGame: false);
            Assert.False(Env.play.rules.gameState.gameSettingsData.SoundsEnabled);
        }

        // The clans tab opens the clans screen on its overview for a player in no clan; its create
        // button opens the dialog. A name too short leaves its create button off, so a tap on it
        // makes nothing; with a name typed the button is on and the clan is made, the player in it.
        [Fact]
        public void AClanIsCreatedInItsDialog()
        {
            OpenedByTab<ClansScreen>(board => board.ClansButton);
            GameObject create = null;
            Frames.RunUntil(() => (create = GameObject.Find("CreateClanButton")) != null);
            Click(create);
            var dialog = Shown<ClanCreateDialog>();
            string ok = dialog.CreateButton.gameObject.activeSelf ? "CreateButton" : "BuyButton";

            dialog.ClanNameInput.value = "W";
            Click(Button(dialog, ok));
            Frames.RunUntil(() => false, 30);
            Assert.False(Env.clan.rules.IsInClan());
            Assert.True(dialog.IsVisible());

            dialog.ClanNameInput.value = "Wolves";
            dialog.ClanDescriptionInput.value = "We hunt in packs";
            Click(Button(dialog, ok));
            Frames.RunUntil(() => Env.clan.rules.IsInClan());
            Assert.True(Env.clan.rules.IsInClan());
            Assert.Equal("WOLVES", Env.clan.rules.GetClanState().name); // clan names are typed in capitals
            Frames.RunUntil(() => dialog == null);
            Assert.True(dialog == null);
        }

        // A clan member opens the clans screen's base tab: its edit button takes the base's lock, and
        // its finish button applies the setup. An empty base is refused in a warning dialog, whose OK
        // closes it; taps on his own plate and on the field's first cell put him there (and a clan
        // mate on the second), and the finish button sends the setup to the offline server, whose
        // answer takes the wait dialog down. The clan's status, read anew, holds him on that cell
        // and its description still, and a mission
        // started from its briefing then loads.
        [Fact]
        public void AClanMemberSetsTheClanBaseAndThenAMissionLoads()
        {
            StartedPastTheTutorial();
            IEnumerable<ClanState> offered = null;
            Env.clan.GetRandomClans(10, list => offered = list, () => { });
            Frames.RunUntil(() => offered != null);
            Zenmetor.ContractKiller3.Game.Server.Cmd_joinClan.Response joined = null;
            Env.clan.JoinClan(offered.First().name, response => joined = response);
            Frames.RunUntil(() => joined != null);
            string me = Env.clan.API.PlayerInfo.playerId;
            ScreensManager menu = MenuScene();
            var page = BasePage(menu);
            CellGui cell = page.GetComponentsInChildren<CellGui>().First();
            Assert.False(cell.defenderAssigned);

            Click(Button(page, "EditModeButtons/EditButton"));
            Frames.RunUntil(() => Env.clan.defenderRules.IsBaseInEditMode());
            Click(Button(page, "EditModeButtons/EditButton"));
            var warning = Shown<StandardDialog>();
            Assert.Equal(Strings.GetString("LID_SHOULD_ASSIGN_MORE_MEMBERS"), warning.Message.nonLocalizedText);
            Click(Button(warning, "OkGroup/ButtonOK"));
            Frames.RunUntil(() => warning == null);
            Assert.True(Env.clan.defenderRules.IsBaseInEditMode());

            Defends(page, me);

            Click(menu.BottomBoard.HomeButton.gameObject);
            Opened<LandingScreen>(menu);
            bool updated = false;
            Env.clan.ForceUpdateStatus(() => updated = true, () => { });
            Frames.RunUntil(() => updated);
            cell = BasePage(menu).GetComponentsInChildren<CellGui>().First();
            Assert.True(cell.defenderAssigned);
            Assert.Equal(me, Env.clan.defenderRules.GetDefender(cell.coord));
            Assert.Equal(offered.First().desc, Env.clan.rules.state.desc);

            PlayedFromItsBriefing(menu);
            Gameplay.MissionEndTests.Loaded();
        }

        // On the base page in its edit mode, a tap on the member's own plate and one on the field's
        // first cell put him there, and taps on a clan mate's plate and on the second cell put the
        // mate there; the finish button sends the setup to the offline server, whose answer takes
        // the wait dialog down. The mate's id.
        internal static string Defends(ClanBaseManagementPageContent page, string me)
        {
            string mate = Env.clan.rules.state.members.First(m => m.player_info.playerId != me).player_info.playerId;
            CellGui[] cells = page.GetComponentsInChildren<CellGui>();
            foreach (var (member, cell) in new[] { me, mate }.Zip(cells))
            {
                Click(page.membersList.GetComponentsInChildren<ClanWarsMemberInfo>().Single(p => p.state.player_info.playerId == member).gameObject);
                Click(cell.gameObject);
                Assert.Equal(member, Env.clan.defenderRules.GetDefender(cell.coord));
            }
            Click(Button(page, "EditModeButtons/EditButton"));
            Assert.NotNull(Object.FindObjectOfType<DialogWait>());
            Frames.RunUntil(() => Object.FindObjectOfType<DialogWait>() == null);
            Assert.Null(Object.FindObjectOfType<DialogWait>());
            Assert.False(Env.clan.defenderRules.IsBaseInEditMode());
            return mate;
        }

        // The clans tab, then the clans screen's base tab once the clan's status is in: its page,
        // with a plate for each member.
        internal static ClanBaseManagementPageContent BasePage(ScreensManager menu)
        {
            Click(menu.BottomBoard.ClansButton.gameObject);
            var clans = Opened<ClansScreen>(menu);
            Frames.RunUntil(() => !clans.UpdateStatusCircle.activeSelf);
            Click(Button(clans, "Tabs/ClanBaseTab"));
            ClanBaseManagementPageContent page = null;
            Frames.RunUntil(() => (page = clans.GetComponentInChildren<ClanBaseManagementPageContent>()) != null);
            Frames.RunUntil(() => page.membersList.transform.childCount == Env.clan.rules.state.members.Count);
            Frames.RunUntil(() => page.editModeButtons.activeSelf); // hidden for the frame in which they go on the overlay layer
            return page;
        }

        // The chat's tongue opens the chat on its global channel; a message typed in its field is sent
        // with the send button and comes back from the channel as the player's own plate; blanks
        // alone are not sent.
        [Fact]
        public void AChatMessageIsSentFromTheChatView()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            ChatView chat = menu.ChatView;
            Click(chat.Tongue.gameObject);
            Assert.True(chat.Panel.activeSelf);
            ChatChannelView global = chat.Global;
            GameObject send = global.transform.Find("SendButton").gameObject;

            global.Input.value = "   ";
            Click(send);
            Frames.RunUntil(() => false, 30);
            Assert.Empty(global.GetComponentsInChildren<ChatMessagePlate>());
            Assert.Equal("   ", global.Input.value);

            global.Input.value = "hello agents";
            Frames.RunUntil(() => !global.BusyIndicator.activeSelf);
            Click(send);
            Assert.Equal("", global.Input.value);
            ChatMessagePlate own = null;
            Frames.RunUntil(() => (own = global.GetComponentsInChildren<ChatMessagePlate>().FirstOrDefault()) != null);
            Assert.NotNull(own);
            Assert.Equal("hello agents", own.Text.currentText);
            Assert.EndsWith("ChatMessagePlateOwn", own.prefabPath);
        }

        // The top board's energy button opens the energy dialog, which its OK button closes; opened
        // again, it offers a player with energy left a duel instead, and its PvP button takes him to
        // the PvP screen.
        [Fact]
        public void TheEnergyDialogLeadsToThePvPScreen()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            GameObject energy = menu.TopBoard.transform.Find("EnergyButton").gameObject;
            Click(energy);
            var dialog = Shown<EnergyDialog>();
            Click(Button(dialog, "OKButton"));
            Frames.RunUntil(() => dialog == null);
            Assert.True(dialog == null);

            Click(energy);
            dialog = Shown<EnergyDialog>();
            Click(Button(dialog, "GoToPVPButton"));
            Opened<PVPLandingScreen>(menu);
            Frames.RunUntil(() => dialog == null);
            Assert.True(dialog == null);
        }

        // The offline server's mail of an attack on the player's base while he was away, not read yet.
        internal static void BaseAttacked()
        {
            var inbox = (System.Collections.Generic.List<zenmetor.Telbeto.MailMessage>)typeof(Services.MailOffline)
                .GetField("Messages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Env.mail);
            inbox.First(m => m.subject == "Defense").isRead = false;
        }

        // A player past the tutorial whose base was attacked while he was away, and whose base has
        // made an hour's supply, comes to the landing screen: the new battle log shows, and its close
        // button closes it. The landing screen's social button opens the social screen, its skin store
        // button the store on the body skins with the player's skin selected, its base upgrade button
        // the base's upgrades, each back to it; its collect button takes the supply into the vault.
        [Fact]
        public void TheLandingScreensButtonsOpenTheirScreensPastTheNewBattleLog()
        {
            StartedPastTheTutorial();
            BaseAttacked();
            Env.play.rules.gameState.PlayerData.LastTimeOfCollectSupply = System.DateTime.UtcNow.AddHours(-1);
            ScreensManager menu = MenuScene();
            var landing = (LandingScreen)menu.GetCurrentScreen();
            var log = Shown<NewBattleLogDialog>();
            Click(Button(log, "Button"));
            Frames.RunUntil(() => log == null);
            Assert.True(log == null);

            T OpenedBy<T>(Component button) where T : BaseScreen
            {
                Click(button.gameObject);
                return Opened<T>(menu);
            }
            void Back()
            {
                Click(menu.TopBoard.BackButton.activeSelf ? menu.TopBoard.BackButton : menu.BottomBoard.HomeButton.gameObject);
                Opened<LandingScreen>(menu);
            }
            OpenedBy<SocialScreen>(landing.SocialButton);
            Back();
            var store = OpenedBy<StoreScreen>(landing.SkinStoreButton);
            Assert.Equal("body_skin", StoreScreen.displaySettings.categoryId);
            Frames.RunUntil(() => false, 1);
            Assert.True(store.GetCurrentStoreScreenContent().IsForStoreItem(Env.play.reference.Get<StoreItemRef>("store_skin_agent")));
            Back();
            Assert.Equal("base_set_01", OpenedBy<UpgradesScreen>(landing.BaseUpgradeButton).GetUpgradeableItemId());
            Back();

            var currencies = Env.play.rules.GetCurrencyRules();
            long tc = currencies.GetCurrencyAmount("tc");
            Frames.RunUntil(() => Env.supplyCollector.canCollect);
            Click(Button(landing, "SupplyCollectButton"));
            Frames.RunUntil(() => currencies.GetCurrencyAmount("tc") > tc);
            Assert.True(currencies.GetCurrencyAmount("tc") > tc);
            Assert.Equal(0, Env.supplyCollector.collectedCount);
        }

        // The campaign tab opens the map; a tap on a mission's node shows its briefing, whose play
        // button starts the mission: its level loads with the mission set for the gameplay.
        [Fact]
        public void TheMissionBriefingsPlayButtonStartsAMission()
        {
            StartedPastTheTutorial();
            MissionRef mission = PlayedFromItsBriefing(MenuScene());
            Frames.RunUntil(() => Application.loadedLevelName == "LevelLoader");
            Assert.Equal("LevelLoader", Application.loadedLevelName);
            Assert.Same(mission, PrototypeGame.Mission.Ref);
        }

        // The campaign tab opens the map, a tap on a mission's node (the one named, else the first)
        // its briefing, and its play button starts the mission.
        internal static MissionRef PlayedFromItsBriefing(ScreensManager menu, string missionId = null)
        {
            Click(menu.BottomBoard.CampaignButton.gameObject);
            var campaign = Opened<PVECampaignScreen>(menu);
            MissionNodePlate node = null;
            Frames.RunUntil(() => !campaign.Blocker.activeSelf && (node = campaign.GetComponentsInChildren<MissionNodePlate>().FirstOrDefault(p => p.CurrentMission != null && (missionId == null || p.CurrentMission.id == missionId))) != null);
            MissionRef mission = node.CurrentMission;
            Frames.RunUntil(() => false, 1); // a node takes taps from its first frame on
            Click(node.gameObject);
            CampaignScreenSidePanelBriefing briefing = null;
            Frames.RunUntil(() => (briefing = campaign.GetComponentInChildren<CampaignScreenSidePanelBriefing>()) != null);
            Click(briefing.transform.Find("PlayButton").gameObject);
            return mission;
        }
    }
}
