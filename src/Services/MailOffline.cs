/*
 * Offline mail backend: every Telbeto mail call is answered from an in-memory message list after a
 * 0.5-second delay run by an ActionSequence, while the inherited Mail logic filters and broadcasts
 * the messages as usual. Static factory methods build messages of each type with JSON-encoded
 * bodies and ids from a shared counter. TestReceiveMessage adds a random defense and attack pair
 * to the service held in Env.mail and raises a notification for the attack one.
 */
using System;
using UnityEngine;
using zenmetor.Telbeto;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
    public class MailOffline : Mail
    {
        /// <summary>
        /// The subscription overrides only toggle this flag.
        /// </summary>
        private bool	_subscribed = false;

        /// <summary>
        /// Shared by every factory and never reset, so repeated nicknames still get distinct ids.
        /// With a fresh counter, the two Pasha entries below get email_id_Pasha_1 and
        /// email_id_Pasha_5.
        /// </summary>
        private static int _messageNumber = 0;


        //Messages for simulation
        List<MailMessage> Messages = new List<MailMessage>()
            {
                CreateDefenseTestMessage("Pasha", true, true, 2, 100, 10),
                CreateDefenseTestMessage("Masha", true, false, 1, 125, 15),
                CreateDefenseTestMessage("Sasha", false, true, -2, -200, -20),
                CreateDefenseTestMessage("Kasha", false, false, -1, -200, -20),
                CreateAttackTestMessage("Pasha", true, 100, 10, 100, 2),
                CreateAttackTestMessage("Kasha", false, 0, 1, -100, -2),
                CreateChallengeDefenseTestMessage("Papasha", true),
                CreateChallengeDefenseTestMessage("Mamasha", true),
                CreateChallengeDefenseTestMessage("Sasasha", false),
                CreateChallengeDefenseTestMessage("Kakasha", false),
                CreateChallengeAttackTestMessage("Papasha", true),
                CreateChallengeAttackTestMessage("Kakasha", false)
            };

        protected override void SubscribeToMailMessageNotification()
        {
            _subscribed = true;

        }

        protected override void UnsubscribeFromMailMesssageNotification()
        {
            _subscribed = false;
        }

        /// <summary>
        /// Counts come from the current list, so marking or deleting a message changes the next
        /// reported unread count.
        /// </summary>
        protected override void GetTelbeToInboxStatus(Action<GetInboxStatusResponse> onSucceed, Action onFail)
        {
            SimulateDelay(0.5f, delegate()
            {
                GetInboxStatusResponse inboxStatus = new GetInboxStatusResponse() { status = TelbetoResponseStatus.SUCCESS,
                                                                                    totalMailCount = Messages.Count,
                                                                                    unreadMailCount = UnreadMessages.Count                                                                                   
                                                                                };


                LangUtils.InvokeEvent(onSucceed, inboxStatus);
            });
        }

        protected override void GetTelbeToMail(Action<GetMailResponse> onSucceed, Action onFail, int page, int pageSize, bool unreadMessagesOnly, List<string> tags)
        {

            SimulateDelay(0.5f, delegate()
            {
                // Ignores page, pageSize, unreadMessagesOnly and tags, and always returns every
                // stored message with totalPages fixed at 3. The list is a copy because
                // Mail.OnMailReceived removes already-seen mails from the response list in place,
                // which would otherwise delete them here.
                GetMailResponse getMailResponse = new GetMailResponse()
                {
                    status = TelbetoResponseStatus.SUCCESS,
                    page = page,
                    size = Messages.Count,
                    totalSize = Messages.Count,
                    totalPages = 3,
                    messages = new List<MailMessage>(Messages)
                };

                LangUtils.InvokeEvent(onSucceed, getMailResponse);
            });
        }


        protected override void MarkTelbeToMailAsRead(string id, Action<MarkMailAsReadResponse> onSucceed, Action onFail)
        {
            SimulateDelay(0.5f, delegate()
            {
                // An unknown id reports failure through onFail. A found message is flipped to read
                // in place, which the next status call reflects.
                MailMessage message = Messages.Find(m => m.id == id);
                if (message == null)
                {
                    LangUtils.InvokeEvent(onFail);
                    return;
                }
                message.isRead = true;
                LangUtils.InvokeEvent(onSucceed, new MarkMailAsReadResponse() { status = TelbetoResponseStatus.SUCCESS });
            });
        }

        protected override void DeleteTelbeToMail(string id, Action<DeleteMailResponse> onSucceed, Action onFail)
        {
            SimulateDelay(0.5f, delegate()
            {
                // RemoveAll returns the number of matches, so zero means the id was unknown and
                // the failure callback runs.
                if (Messages.RemoveAll(m => m.id == id) == 0)
                {
                    LangUtils.InvokeEvent(onFail);
                    return;
                }
                LangUtils.InvokeEvent(onSucceed, new DeleteMailResponse() { status = TelbetoResponseStatus.SUCCESS });
            });
        }

        /// <summary>
        /// Debug hook that works only while Env.mail is a MailOffline. On a lost defense, the
        /// stolen amounts equal two random rolls in 100 to 200 and the revenge flag is random; on a
        /// won defense nothing is stolen. Victory points come from the vp_win or vp_lose reference
        /// key and are reused for the attack message.
        /// </summary>
        public static void TestReceiveMessage()
        {
            MailOffline mailService = Env.mail as MailOffline;
            bool isGetVP = GetRandomBool();
            bool isAttackBackRevenge = false;
            int vaultReward = UnityEngine.Random.Range(100, 201);
            int supplyReward = UnityEngine.Random.Range(100, 201);
            int vaultSteal = 0;
            int supplySteal = 0;
            if (!isGetVP)
            {
                isAttackBackRevenge = GetRandomBool();
                vaultSteal = vaultReward;
                supplySteal = supplyReward;
            }

            int victoryPoints = RefUtils.GetInt(Env.play.reference, isGetVP ? "vp_win" : "vp_lose");


            MailMessage newMessage = CreateDefenseTestMessage("trololosha", isGetVP, isAttackBackRevenge, victoryPoints, vaultSteal, supplySteal);


            mailService.Messages.Add(newMessage);

            isGetVP = !isGetVP;

            vaultReward = !isGetVP ? 0 : vaultReward;
            supplyReward = !isGetVP ? 0 : supplyReward;

            int exp = !isGetVP ? 1 : 10;
            newMessage = CreateAttackTestMessage("trololosha", !isGetVP, vaultReward, supplyReward, exp, victoryPoints);

            mailService.Messages.Add(newMessage);
            // Both messages go into the list, but only the attack one is passed to the
            // notification handler. The defense one comes back with any later fetch, since fetches
            // return the whole list.
            mailService.OnMailMessageNotification(new MailMessageNotification { message = newMessage });
        }


        private static bool GetRandomBool()
        {
            // Range with int bounds excludes the upper one, so this yields 0 or 1 and returns true
            // half the time.
            return UnityEngine.Random.Range(0, 2) > 0;
        }

        /// <summary>
        /// The four nickname factories below each bump the shared counter and build the id from
        /// nickname and counter. They set the sender uid to uid_ plus the nickname, leave the
        /// recipient null and stamp the current server time. They differ only in subject and body.
        /// </summary>
        private static MailMessage CreateAttackTestMessage(string nickname, bool win, int rewardFromVault, int rewardFromSupply, int exp, int vp)
        {
            _messageNumber++;
            MailMessage newMessage = new MailMessage()
            {
                id = "email_id_" + nickname + "_" + _messageNumber,
                fromPlayerInfo = new PlayerInfo("uid_" + nickname, nickname),
                toPlayerInfo = null,
                subject = "Attack",
                body = CreateTestAttackMessageBody(win, rewardFromVault, rewardFromSupply, exp, vp),
                isRead = GetRandomBool(),
                createDate = Env.serverTime.UtcNow
            };

            return newMessage;
        }

        private static MailMessage CreateDefenseTestMessage(string nickname, bool win, bool attackedByRevenge, int vp, int rewardFromVault, int rewardFromSupply)
        {
            _messageNumber++;
            MailMessage newMessage = new MailMessage()
            {
                id = "email_id_" + nickname + "_" + _messageNumber,
                fromPlayerInfo = new PlayerInfo("uid_" + nickname, nickname),
                toPlayerInfo = null,
                subject = "Defense",
                body = CreateTestDefenseMessageBody(win, attackedByRevenge, vp, rewardFromVault, rewardFromSupply),
                isRead = GetRandomBool(),
                createDate = Env.serverTime.UtcNow
            };

            return newMessage;
        }

        private static MailMessage CreateChallengeAttackTestMessage(string nickname, bool win)
        {
            _messageNumber++;
            MailMessage newMessage = new MailMessage()
            {
                id = "email_id_" + nickname + "_" + _messageNumber,
                fromPlayerInfo = new PlayerInfo("uid_" + nickname, nickname),
                toPlayerInfo = null,
                subject = "Challenge_Attacker",
                body = CreateTestChallengeAttackMessageBody(win),
                isRead = GetRandomBool(),
                createDate = Env.serverTime.UtcNow
            };

            return newMessage;
        }

        private static MailMessage CreateChallengeDefenseTestMessage(string nickname, bool win)
        {
            _messageNumber++;
            MailMessage newMessage = new MailMessage()
            {
                id = "email_id_" + nickname + "_" + _messageNumber,
                fromPlayerInfo = new PlayerInfo("uid_" + nickname, nickname),
                toPlayerInfo = null,
                subject = "Challenge_Defender",
                body = CreateTestChallengeDefenseMessageBody(win),
                isRead = GetRandomBool(),
                createDate = Env.serverTime.UtcNow
            };

            return newMessage;
        }

        /// <summary>
        /// Unlike the nickname factories, the id carries only the counter, the sender is fixed and
        /// the message is always unread.
        /// </summary>
        private static MailMessage CreatePVPEventFinishedTestMessage(long rank, string eventID, long clanRank)
        {
            _messageNumber++;
            MailMessage newMessage = new MailMessage()
            {
                id = "email_id_" + _messageNumber,
                fromPlayerInfo = new PlayerInfo("uid_PVPEvent", "PVPEvent"),
                toPlayerInfo = null,
                subject = "PVPEventFinished",
                body = CreateTestPVPEventFinishedMessageBody(rank, eventID, clanRank),
                isRead = false,
                createDate = Env.serverTime.UtcNow
            };

            return newMessage;
        }

        /// <summary>
        /// Bodies are JSON encodings of the server body types that Mail decodes, such as
        /// DefenseBody for Defense subjects.
        /// </summary>
        private static string CreateTestAttackMessageBody(bool win, int rewardFromVault, int rewardFromSupply, int exp, int vp)
        {
            AttackBody attackBody = new AttackBody()
            {
                data = new RewardData()
                {
                    Win = win,
                    ThirdCurrencyVault = rewardFromVault,
                    ThirdCurrencySupply = rewardFromSupply,
                    Experience = exp,
                    VictoryPoints = vp,
                },
                activatedTraps = new List<string>()
            };
            return JSONCodec.Encode(attackBody, true);
        }

        private static string CreateTestDefenseMessageBody(bool won, bool attackedByRevenge, int victoryPoints, int rewardFromVault, int rewardFromSupply)
        {
            // Stolen amounts go into tcVaultStolen and tcSupplyStolen, the fields Mail sums for
            // its analytics. The drone id is fixed and no traps are listed.
            DefenseBody defenseBody = new DefenseBody()
            {
                hadAttackedByRevenge = attackedByRevenge,
                hadWin = won,
                vp = victoryPoints,
                tcVaultStolen = rewardFromVault,
                tcSupplyStolen = rewardFromSupply,
                drone = "inventory_drone_1_3",
                activatedTraps = new List<string>()
            };

            return JSONCodec.Encode(defenseBody, true);
        }

        private static string CreateTestChallengeAttackMessageBody(bool win)
        {
            ChallengeAttackBody attackBody = new ChallengeAttackBody()
            {
                win = win
            };
            return JSONCodec.Encode(attackBody, true);
        }

        private static string CreateTestChallengeDefenseMessageBody(bool won)
        {
            ChallengeDefenseBody attackBody = new ChallengeDefenseBody()
            {
                hadWin = won
            };

            return JSONCodec.Encode(attackBody, true);
        }

        private static string CreateTestPVPEventFinishedMessageBody(long rank, string eventID, long clanRank)
        {
            PVPEventFinishedBody body = new PVPEventFinishedBody()
            {
                leaderboardRank = rank,
                leaderboard = eventID,
                clanLeaderboardRank = clanRank
            };

            return JSONCodec.Encode(body, true);
        }

        /// <summary>
        /// Uses the same body type as the finished message but sets no clan rank, so
        /// clanLeaderboardRank keeps its default value.
        /// </summary>
        private static string CreateTestPVPEventRewardMessageBody(long rank, string eventID)
        {
            PVPEventFinishedBody body = new PVPEventFinishedBody()
            {
                leaderboardRank = rank,
                leaderboard = eventID
            };

            return JSONCodec.Encode(body, true);
        }

        private void SimulateDelay(float delay, Action onDelayExpired)
        {
            // Each call starts its own sequence, so several simulated requests can be pending at
            // once.
            new ActionSequence
            (
                new ActionDelayRealtimeSec(delay),
                new ActionCall(onDelayExpired)
            ).Start();
        }

        private List<MailMessage> UnreadMessages
        {
            get
            {
                // FindAll builds a new list on every access, so callers get a snapshot rather than
                // a live view.
                return Messages.FindAll(m => m.isRead == false);
            }
        }
    }
}
