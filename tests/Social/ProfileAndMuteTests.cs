using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using static Tests.Menus.InfoDialogsTests;
using static Tests.Menus.MenuJobsTests;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Social
{
    // A player's profile and his chat messages, as others see them: the profile's help, and muting,
    // unmuting and hiding him from his messages' plates, then letting him back from the settings.
    public class ProfileAndMuteTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        // A player in a clan opens a member's profile from the clan's overview (the clans tab's info
        // button, the member's plate); its help button shows the profile's help, its content the
        // row player_profile_help_dialog_content_path names, and its close button leaves the profile.
        [Fact]
        public void AClanMembersProfileShowsItsHelp()
        {
            Click(Button(Menus.MenuDialogsTests.OtherMembersInTheClansOverview(out _)[0], "Plate"));
            var profile = Shown<PlayerProfileDialog>();

            HelpDialog help = null;
            Tap(Button(profile, "HelpButton"), () => (help = Object.FindObjectOfType<HelpDialog>()) != null && help.IsVisible());
            Assert.Equal(Strings.GetString("LID_RULES"), help.titleLabel.nonLocalizedText);
            Assert.StartsWith("PlayerProfileHelpDialogContent", Assert.Single(help.ScrollView.transform.Cast<Transform>()).name);
            Tap(Button(help, "CloseButton"), () => help == null);
            Assert.True(help == null);
            Assert.True(profile.IsVisible());
        }

        // Two other players write in the global chat (the offline chat hands each message in the
        // room on to its listeners). One of them is muted from his message's plate, which then shows
        // as muted while the other's does not; unmuted, and muted again, he is hidden forever from
        // it, and his message goes. The settings' blocked players list shows him, and its plate's
        // mute button lets him back.
        [Fact]
        public void AnotherPlayerIsMutedAndHiddenInTheChatAndLetBackFromTheBlockedPlayers()
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            ChatPresenter chat = menu.GetComponentInChildren<ChatPresenter>();
            ChatChannelView global = chat.ChatView.Global;
            Click(chat.ChatView.Tongue.gameObject);
            Frames.RunUntil(() => !global.BusyIndicator.activeSelf);
            string room = Env.play.rules.gameState.globalChatChannelName;
            var others = new ChatChannel(room, Env.chat.API);
            foreach (string name in new[] { "Troll", "Friend" })
                others.SendMessage(ChatMessage.Create(room, name, System.DateTime.UtcNow, "hi from " + name, 3, "", "id_" + name));
            System.Func<ChatMessagePlate[]> plates = () => global.PlatesRoot.GetComponentsInChildren<ChatMessagePlate>();
            System.Func<ChatMessagePlate> troll = () => plates().SingleOrDefault(p => p.PlayerName == "Troll");
            Frames.RunUntil(() => plates().Length == 2, 60);
            others.Destroy();

            Tap(Button(troll(), "MuteButton"), () => troll() is ChatMessagePlateMuted);
            Assert.Equal(ChatPlayerFilter.ViewType.MUTED, ChatPlayerFilter.Instance.GetViewType("id_Troll"));
            Assert.IsType<ChatMessagePlateOther>(plates().Single(p => p.PlayerName == "Friend"));
            Tap(Button(troll(), "UnmuteButton"), () => troll() is ChatMessagePlateOther);
            Assert.Equal(ChatPlayerFilter.ViewType.OTHER, ChatPlayerFilter.Instance.GetViewType("id_Troll"));
            Tap(Button(troll(), "MuteButton"), () => troll() is ChatMessagePlateMuted);
            Tap(Button(troll(), "HideButton"), () => troll() == null);
            Assert.Equal(new[] { "Friend" }, plates().Select(p => p.PlayerName));
            Assert.True(ChatPlayerFilter.Instance.PlayerIsHidden("id_Troll"));

            Click(chat.ChatView.Tongue.gameObject);
            Click(menu.TopBoard.SettingsButton.gameObject);
            var settings = Opened<SettingsScreen>(menu);
            Click(settings.GetComponentsInChildren<UIButton>().Single(b => b.name == "BlockedPlayersButton").gameObject);
            var blocked = Shown<BlackListDialog>();
            BlackListPlate plate = Assert.Single(blocked.UIGrid.GetComponentsInChildren<BlackListPlate>());
            Assert.Equal("Troll", plate.PlayerName.nonLocalizedText);
            Tap(Button(plate, "MuteButton"), () => blocked.UIGrid.GetComponentsInChildren<BlackListPlate>().Length == 0);
            Assert.Empty(blocked.UIGrid.GetComponentsInChildren<BlackListPlate>());
            Assert.Equal(ChatPlayerFilter.ViewType.OTHER, ChatPlayerFilter.Instance.GetViewType("id_Troll"));
        }

        // A player muted under a name that holds a comma and an equals sign is muted under that
        // name still when the game starts again (its player prefs read from their file, the
        // filter loaded anew), and no other entry comes of it.
        [Fact]
        public void AMutedPlayersNameWithACommaAndAnEqualsSignIsKeptForTheNextStart()
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            var filter = typeof(ChatPlayerFilter).GetField("_instance", flags);
            StartedPastTheTutorial();
            filter.SetValue(null, null); // as this new game's start reads it: empty
            ChatPlayerFilter.Instance.SetViewType("id_Smith", "Smith, J=1", ChatPlayerFilter.ViewType.MUTED);
            typeof(PlayerPrefs).GetField("_store", flags).SetValue(null, null);
            filter.SetValue(null, null);
            Assert.Equal(new[] { "id_Smith" }, ChatPlayerFilter.Instance.GetSortedKeyList());
            Assert.Equal("Smith, J=1", ChatPlayerFilter.Instance.GetPlayerName("id_Smith"));
            Assert.Equal(ChatPlayerFilter.ViewType.MUTED, ChatPlayerFilter.Instance.GetViewType("id_Smith"));
            ChatPlayerFilter.Instance.SetViewType("id_Smith", "Smith, J=1", ChatPlayerFilter.ViewType.OTHER);
        }
    }
}
