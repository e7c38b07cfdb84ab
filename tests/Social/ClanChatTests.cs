using System.Linq;
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Social
{
    public class ClanChatTests : System.IDisposable
    {
        public void Dispose()
        {
            Menus.MenuScreensTests.LeaveTheMenu();
        }

        static void CreateClan(string name, System.Action<Cmd_createClan.Status> onComplete)
        {
            Env.clan.CreateClan(name, string.Empty, string.Empty, ClanState.JoinType.AnyoneCanJoin, 2, 0, s => onComplete(s));
        }

        static ChatChannel Joined(string room)
        {
            var channel = new ChatChannel(room, Env.chat.API);
            channel.Join();
            Frames.RunUntil(() => channel.GetState() == ChatChannel.State.Joined);
            return channel;
        }

        // As ChatPresenter makes a message of what the player typed.
        static ChatMessage Message(ChatChannel channel, string text, string playerId)
        {
            return ChatMessage.Create(channel.Name, Telbeto.Instance.playerInfo.nickName, System.DateTime.UtcNow, text,
                Env.play.rules.GetPlayerLevel(), string.Empty, playerId);
        }

        // On the started program, a player in a new clan has the menu's chat join his clan's room
        // (ChatPresenter); a message typed in the chat's clan tab and sent with its send button reaches
        // the room once, with its sender.
        [Fact]
        public void ClanChatIsSentAndRead()
        {
            Play.PlayJobsTests.StartedPastTheTutorial();
            Cmd_createClan.Status? created = null;
            CreateClan("Owls", s => created = s);
            Frames.RunUntil(() => created != null);
            ChatChannel clanChat = Joined(Env.clan.rules.GetClanChannelName());

            ChatPresenter chat = Menus.MenuScreensTests.MenuScene().GetComponentInChildren<ChatPresenter>();
            Frames.RunUntil(() => chat.IsJoinedToClanChannel());
            Menus.MenuScreensTests.Click(chat.ChatView.Tongue.gameObject);
            Menus.MenuScreensTests.Click(chat.ChatView.Panel.transform.Find("ClanTab").gameObject);
            chat.ChatView.Clan.Input.value = "hoot \"all\"";
            Menus.MenuScreensTests.Click(Menus.MenuJobsTests.Button(chat.ChatView.Clan, "SendButton"));
            Frames.RunUntil(() => clanChat.GetMessages().Any(), 60);
            Frames.RunUntil(() => false, 30);

            IChatMessage read = Assert.Single(clanChat.GetMessages());
            Assert.Equal("hoot \"all\"", read.GetText());
            Assert.Equal(Telbeto.Instance.playerInfo.playerId, read.GetPlayerId());
            clanChat.Leave(null);
            Frames.RunUntil(() => clanChat.GetState() == ChatChannel.State.NotJoined);
        }

        // Refusals: a clan name that another clan has is refused; a name shorter than the least length
        // leaves the create dialog's buttons off; a message from a player the chat filter hides is not kept.
        [Fact]
        public void TakenOrShortClanNamesAndHiddenPlayersMessagesAreRefused()
        {
            Started.Program();
            System.Collections.Generic.IEnumerable<ClanState> offered = null;
            Env.clan.GetRandomClans(10, list => offered = list, () => { });
            Frames.RunUntil(() => offered != null);
            Cmd_createClan.Status? created = null;
            CreateClan(offered.First().name, s => created = s);
            Frames.RunUntil(() => created != null);
            Assert.Equal(Cmd_createClan.Status.ClanNameExist, created);
            Assert.False(Env.clan.rules.IsInClan());

            ClanCreateDialog.Create(); // as the clans screen's create button opens it
            var dialog = Menus.MenuJobsTests.Shown<ClanCreateDialog>();
            foreach (string name in new[] { "Elk", string.Empty, "Elks" }) // each a change of its field's value
            {
                dialog.ClanNameInput.value = name;
                Assert.Equal(name.Length >= Env.play.rules.consts.ClanNameLengthMin, dialog.BuyButton.collider.enabled);
            }
            Menus.MenuScreensTests.Click(Menus.MenuJobsTests.Button(dialog, "CloseButton"));
            Frames.RunUntil(() => dialog == null);
            Assert.True(dialog == null);

            ChatChannel global = Joined(Env.play.rules.gameState.globalChatChannelName);
            ChatPlayerFilter.Instance.SetViewType("id_troll", "Troll", ChatPlayerFilter.ViewType.HIDDEN);
            try
            {
                global.SendMessage(Message(global, "spam", "id_troll"));
                global.SendMessage(Message(global, "hello", "id_friend"));
                Frames.RunUntil(() => global.GetMessages().Any(), 60);
                Frames.RunUntil(() => false, 30);
                Assert.Equal(new[] { "hello" }, global.GetMessages().Select(m => m.GetText()));
            }
            finally
            {
                ChatPlayerFilter.Instance.SetViewType("id_troll", "Troll", ChatPlayerFilter.ViewType.OTHER);
            }
        }
    }
}
