using System.Collections.Generic;
using Services;
using UnityEngine;
using Xunit;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3;

namespace Tests.Social
{
    public class MailLeaderboardsTests : System.IDisposable
    {
        GameObject _menu;
        readonly Announced _announced = new Announced();

        class Announced : MessageMailReceived.ISubscriber
        {
            public List<MailMessage> last = new List<MailMessage>();

            public void OnMailReceived(IEnumerable<MailMessage> messages)
            {
                last = new List<MailMessage>(messages);
            }
        }

        public void Dispose()
        {
            GameMessenger.Get<MessageMailReceived>().Unsubscribe(_announced);
            if (_menu != null) Object.DestroyImmediate(_menu);
            Started.Stop();
        }

        // Mail waits for the menu and for the end of gameplay: on the started program, its tutorial mission
        // taken as over (its level is not written) and the menu up, as the battle log calls Env.mail, the
        // inbox is received, all of it marked read, and a mail deleted is gone from the next page; mail
        // that comes in later is announced, and only that.
        [Fact]
        public void MailIsReceivedReadAndDeleted()
        {
            Started.Program();
            Frames.RunUntil(() => Env.flags.Has(EnvFlags.GameplayRunning));
            Env.flags.Reset(EnvFlags.GameplayRunning);
            _menu = new GameObject("Menu");
            Object.DontDestroyOnLoad(_menu);
            _menu.AddComponent<ScreensManager>();

            GetMailResponse inbox = null;
            Env.mail.GetMail(r => inbox = r, () => { }, 0, false);
            Frames.RunUntil(() => inbox != null);
            Assert.NotEmpty(inbox.messages);

            Env.mail.MarkAllAsReadTelbeto(inbox.messages);
            GetInboxStatusResponse status = null;
            Env.mail.GetInboxStatus(s => status = s, () => { });
            Frames.RunUntil(() => status != null);
            Assert.Equal(inbox.messages.Count, status.totalMailCount);
            Assert.Equal(0, status.unreadMailCount);

            string deleted = inbox.messages[0].id;
            bool done = false;
            Env.mail.DeleteMailTelbeTo(deleted, () => done = true);
            Frames.RunUntil(() => done);
            GetMailResponse after = null;
            Env.mail.GetMail(r => after = r, () => { }, 0, false);
            Frames.RunUntil(() => after != null);
            Assert.Equal(inbox.messages.Count - 1, after.messages.Count);
            Assert.DoesNotContain(after.messages, m => m.id == deleted);

            GameMessenger.Get<MessageMailReceived>().Subscribe(_announced);
            MailOffline.TestReceiveMessage();
            Frames.RunUntil(() => _announced.last.Count > 0);
            Assert.Equal(2, _announced.last.Count);
            Assert.All(_announced.last, m => Assert.Equal("trololosha", m.fromPlayerInfo.nickName));
        }

        // On the started program Env.leaderboards syncs when asked: the offline server's leaderboard is
        // then the one the leaderboard pages read, and offline no event is current.
        [Fact]
        public void ALeaderboardIsSyncedAndRead()
        {
            Started.Program();
            var playerData = Env.play.rules.gameState.PlayerData;
            playerData.ActiveLeaderboards.Clear();
            playerData.LastLeaderboardSync = System.DateTime.MinValue;

            bool synced = false;
            Env.leaderboards.SyncIfNeeded(() => synced = true, true);
            Frames.RunUntil(() => synced);
            Assert.Equal(new[] { "TopScoreVP" }, playerData.ActiveLeaderboards);
            Assert.Equal("TopScoreVP", Env.play.GetLeaderboardName());
            Assert.Null(Env.leaderboards.GetCurrentEventId(Zenmetor.ContractKiller3.Model.EventType.PVPEvent));
        }
    }
}
