/*
 * Puts mail requests for the Telbeto service, plus one mark-as-read command sent through Env.cgs,
 * on a single GameActionQueue. Each public request builds an ActionSequence that pairs an
 * ActionTrigger built on IsServiceAvailable with an ActionCall into a protected virtual method,
 * which calls zenmetor.Telbeto.Telbeto.Instance and maps its failed flag onto the caller's
 * callbacks. Mail notifications, subscribed in StartUp and removed in ShutDown, reach
 * ProcessMailReceived through the same queue. Fetched mail with certain subjects is checked
 * against the player's own attributes. Ids that are not found there are dropped from the response
 * and marked as read.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game;
using Cmd_markMailMessagesAsRead = Zenmetor.ContractKiller3.Game.Server.Cmd_markMailMessagesAsRead;

namespace Services
{
    public class BaseMail : Service
    {
        /// <summary>
        /// Logger singleton whose name is set to "GlobalLogger.Mail" when it is constructed.
        /// </summary>
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("GlobalLogger.Mail");
            }
        } // Logger

        // Telbeto's mail background logic constants
        const int MAIL_MESSAGES_PAGE_SIZE = 20;
        /// <summary>
        /// GetMail uses pages of 20 messages, and inbox and mail fetches pass a timeout of 10,
        /// unless subclasses override the virtual getters below.
        /// </summary>
        const float TELBETO_MAIL_OPERATION_DEFAULT_TIMEOUT = 10f;

        /// <summary>
        /// The one queue that every request and notification in this class goes through; Reset and
        /// IsInIdleState both read it.
        /// </summary>
        GameActionQueue _actionQueue = new GameActionQueue();

        public BaseMail()
        {
        }

        public override void StartUp()
        {
            base.StartUp();
            // The notification callback is registered only after base.StartUp has run.
            SubscribeToMailMessageNotification();
        }

        public override void ShutDown()
        {
            // The queue is emptied first, then the notification callback is removed, and only then
            // does base.ShutDown run.
            Reset();
            UnsubscribeFromMailMesssageNotification();
            base.ShutDown();
        }

        public bool IsInIdleState()
        {
            // Idle means the service is Running and the queue has no current action; a Running
            // service with an action in progress is not idle.
            return (srvState == SrvState.Running) && (_actionQueue.currentAction == null);
        }

        public void Reset()
        {
            // The action in progress is ended before the queue is cleared, so neither it nor any
            // waiting sequence can call back into callers afterwards.
            _actionQueue.TerminateCurrentAction();
            _actionQueue.Clear();
        }

        public void GetInboxStatus(System.Action<zenmetor.Telbeto.GetInboxStatusResponse> onSucceed, System.Action onFail)
        {
            // tutorial requires to know mail status when app launched even if game isn't initialized yet
            // So, place no dependencies to IsSocialEnabled(), isSynced, etc
            ActionSequence actions = new ActionSequence(new ActionTrigger(IsServiceAvailable), new ActionCall(() => { GetTelbeToInboxStatus(onSucceed, onFail); }));
            // Unlike GetMail, this is queued even when srvState is not Running.
            AddActionQueue(actions);
        }

        public virtual void GetMail(System.Action<zenmetor.Telbeto.GetMailResponse> onMailReceived, System.Action onMailRecieveFailed, int page, bool unreadMessagesOnly)
        {
            // An empty tag list is passed, so no tags are sent with this request.
            GetMail(onMailReceived, onMailRecieveFailed, page, unreadMessagesOnly, new List<string>());
        }

        public void GetMail(System.Action<zenmetor.Telbeto.GetMailResponse> onMailReceived, System.Action onMailRecieveFailed, int page, bool unreadMessagesOnly, List<string> tags)
        {
            // The page size comes from the virtual GetMailMessagesPageSize, which is 20 by
            // default.
            GetMail(onMailReceived, onMailRecieveFailed, page, GetMailMessagesPageSize(), unreadMessagesOnly, tags);
        }

        public void GetMail(System.Action<zenmetor.Telbeto.GetMailResponse> onMailReceived, System.Action onMailRecieveFailed, int page, int pageSize, bool unreadMessagesOnly, List<string> tags)
        {
            // When the service is not Running, this returns without queuing anything and without
            // calling either callback.
            if (srvState != SrvState.Running)
                return;
            ReceiveMail(onMailReceived, onMailRecieveFailed, page, pageSize, unreadMessagesOnly, tags);
        }

        void ReceiveMail(System.Action<zenmetor.Telbeto.GetMailResponse> onMailReceived, System.Action onMailRecieveFailed, int page, int pageSize, bool unreadMessagesOnly, List<string> tags)
        {
            // Wraps the caller's callbacks; GetTelbeToMail later invokes these wrappers, and they
            // forward the response or the failure through LangUtils.InvokeEvent.
            System.Action<zenmetor.Telbeto.GetMailResponse> onSuccessAction = (zenmetor.Telbeto.GetMailResponse response) =>
            {
                foreach (zenmetor.Telbeto.MailMessage msg in response.messages)
                {
                }

                LangUtils.InvokeEvent(onMailReceived, response);
            };

            System.Action onFailAction = () =>
            {
                LangUtils.InvokeEvent(onMailRecieveFailed);
            };

            // The request is not sent here; it is queued as a sequence with the availability
            // trigger first and then the fetch call.
            ActionSequence actions = new ActionSequence(new ActionTrigger(IsServiceAvailable), new ActionCall(() => { GetTelbeToMail(onSuccessAction, onFailAction, page, pageSize, unreadMessagesOnly, tags); }));
            AddActionQueue(actions);
        }

        public virtual void MarkMailAsReadCGS(string id, System.Action OnComplete)
        {
            // A single id is wrapped in a list, so a null or empty id gets OnComplete at once from
            // the overload below.
            MarkMailAsReadCGS(new List<string> { id }, OnComplete);
        }

        public virtual void MarkMailAsReadCGS(List<string> ids, System.Action OnComplete)
        {
            // This changes the caller's list in place. For example, ["a", "", null] becomes ["a"],
            // and if nothing is left, OnComplete runs at once and nothing is queued.
            ids?.RemoveAll(i => string.IsNullOrEmpty(i));
            if ((ids == null) || (ids.Count == 0))
            {
                LangUtils.InvokeEvent(OnComplete);
                return;
            }

            Cmd_markMailMessagesAsRead.Request.Parameters parameters = new Cmd_markMailMessagesAsRead.Request.Parameters {
                idContainer = new Cmd_markMailMessagesAsRead.MailIdsContainer
                {
                    ids = ids
                }
            };

            // OnComplete runs for any response; the contents of the response are not checked.
            System.Action<Cmd_markMailMessagesAsRead.Response> onResponse = (Cmd_markMailMessagesAsRead.Response response) =>
            {
                LangUtils.InvokeEvent(OnComplete);
            };

            // The command goes through Env.cgs and not through Telbeto, but its trigger is still
            // the Telbeto connection check in IsServiceAvailable.
            ActionSequence actions = new ActionSequence(
                new ActionTrigger(IsServiceAvailable),
                new ActionCall(() => { Env.cgs.SendCmd_markMailMessagesAsRead(parameters, onResponse); })
            );
            AddActionQueue(actions);
        }

        public virtual void MarkAsReadTelbeTo(string id, System.Action onComplete)
        {
            // A null or empty id completes at once and never reaches the queue.
            if (string.IsNullOrEmpty(id))
            {
                LangUtils.InvokeEvent(onComplete);
                return;
            }

            // onComplete is called only from the success wrapper.
            System.Action<zenmetor.Telbeto.MarkMailAsReadResponse> onSuccessAction = (zenmetor.Telbeto.MarkMailAsReadResponse response) =>
            {
                LangUtils.InvokeEvent(onComplete);
            };

            System.Action onFailAction = () =>
            {
            };

            ActionSequence actions = new ActionSequence(new ActionTrigger(IsServiceAvailable), new ActionCall(() => { MarkTelbeToMailAsRead(id, onSuccessAction, onFailAction); }));
            AddActionQueue(actions);
        }

        public void DeleteMailTelbeTo(string id, System.Action onComplete)
        {
            // As in MarkAsReadTelbeTo, onComplete is reached only through the success wrapper; the
            // id is passed on without any check.
            System.Action<zenmetor.Telbeto.DeleteMailResponse> onSuccessAction = (zenmetor.Telbeto.DeleteMailResponse response) =>
            {
                LangUtils.InvokeEvent(onComplete);
            };

            System.Action onFailAction = () =>
            {
            };

            ActionSequence actions = new ActionSequence(new ActionTrigger(IsServiceAvailable), new ActionCall(() => { DeleteTelbeToMail(id, onSuccessAction, onFailAction); }));
            AddActionQueue(actions);
        }

        protected virtual void ProcessMailReceived(zenmetor.Telbeto.MailMessage mailMessage)
        {
        }

        /// <summary>
        /// The message is not handled here directly. It is queued behind any earlier requests, and
        /// ProcessMailReceived runs later as a queued step; that method is empty in this class and
        /// is meant for subclasses.
        /// </summary>
        protected void OnMailMessageNotification(zenmetor.Telbeto.MailMessageNotification mailMessageNotification)
        {
            var mailMessage = mailMessageNotification.message;

            if (mailMessage.fromPlayerInfo != null) {
                // just remains the stub for backward compatibility
            }

            // schedule callback execution
            ActionSequence actions = new ActionSequence(new ActionTrigger(IsServiceAvailable), new ActionCall(() => { ProcessMailReceived(mailMessage); }));
            AddActionQueue(actions);
        }

        protected virtual void SubscribeToMailMessageNotification()
        {
            // The same method group is used for adding and removing, so the later
            // RemoveMailMessageCallback call can match this registration.
            zenmetor.Telbeto.Telbeto.Instance.AddMailMessageCallback(OnMailMessageNotification);
        }

        protected virtual void UnsubscribeFromMailMesssageNotification()
        {
            zenmetor.Telbeto.Telbeto.Instance.RemoveMailMessageCallback(OnMailMessageNotification);
        }

        // Get current inbox status

        protected virtual void GetTelbeToInboxStatus(System.Action<zenmetor.Telbeto.GetInboxStatusResponse> onSucceed, System.Action onFail)
        {
            // A message with failed set to false gives onSucceed its response; any other message
            // calls onFail with no arguments.
            zenmetor.Telbeto.GetInboxStatusMessage.OnResponse _onResponse = (zenmetor.Telbeto.GetInboxStatusMessage msg) =>
            {
                if (!msg.failed)
                    LangUtils.InvokeEvent(onSucceed, msg.response);
                else
                    LangUtils.InvokeEvent(onFail);
            };

            zenmetor.Telbeto.Telbeto.Instance.GetInboxStatus(_onResponse, GetMailOperationTimeOut());
        }

        /// <summary>
        /// Fills the two lookup tables: mail subject to attribute name, and attribute name to an
        /// empty id list. Three subjects share "unReadedMail2". Dictionary.Add throws on a
        /// duplicate key, so the tables must be new each time this is called.
        /// </summary>
        void InitMailDictionaries(Dictionary<string, string> subjToAttrib, Dictionary<string, List<string>> attribToIds)
        {
            subjToAttrib.Add("CVAOffer", "cvaMails");

            subjToAttrib.Add("Currency", "unReadedMail");

            subjToAttrib.Add("PVPBracketEventFinished", "unReadedMail2");
            subjToAttrib.Add("PVPEventFinished", "unReadedMail2");
            subjToAttrib.Add("ClanWarsSeasonFinished", "unReadedMail2");

            attribToIds.Add("cvaMails", new List<string>());
            attribToIds.Add("unReadedMail", new List<string>());
            attribToIds.Add("unReadedMail2", new List<string>());
        }

        protected virtual void GetTelbeToMail(System.Action<zenmetor.Telbeto.GetMailResponse> onSucceed, System.Action onFail, int page, int pageSize, bool unreadMessagesOnly, List<string> tags)
        {
            zenmetor.Telbeto.GetMailMessage.OnResponse _onResponse = (zenmetor.Telbeto.GetMailMessage msg) =>
            {
                // A failed message, a null response or a null message list all go to onFail.
                if (!msg.failed && (msg.response != null) && (msg.response.messages != null))
                {
                    // New dictionaries are built for each response, which keeps
                    // InitMailDictionaries' Add calls from hitting existing keys.
                    Dictionary<string, string> subjToAttrib = new Dictionary<string, string>();
                    Dictionary<string, List<string>> attribToIds = new Dictionary<string, List<string>>();
                    InitMailDictionaries(subjToAttrib, attribToIds);
                    foreach (zenmetor.Telbeto.MailMessage message in msg.response.messages)
                    {
                        // A null subject is skipped before ContainsKey, which would throw
                        // ArgumentNullException for a null key.
                        if (message.subject == null)
                        {
                            continue;
                        }
                        else if (subjToAttrib.ContainsKey(message.subject))
                        {
                            // Only messages whose subject is in the table are collected for
                            // checking; all other messages pass through without being checked.
                            attribToIds[subjToAttrib[message.subject]].Add(message.id);
                        }
                    }

                    List<string> attribNamesForVerificationMails = new List<string>();

                    // Only attributes that have at least one collected id are requested.
                    foreach (string attrName in attribToIds.Keys)
                    {
                        if (attribToIds[attrName].Count > 0)
                        {
                            attribNamesForVerificationMails.Add(attrName);
                        }
                    }

                    if (attribNamesForVerificationMails.Count > 0)
                    {
                        // Asks for the current player's own attributes, using a timeout argument
                        // of 60 instead of GetMailOperationTimeOut. onSucceed is called only
                        // inside this callback.
                        zenmetor.Telbeto.Telbeto.Instance.GetAttributesForPlayers(new List<string>
                        {
                            zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId
                        }, attribNamesForVerificationMails, delegate (zenmetor.Telbeto.GetAttributesForPlayersMessage attributes)
                        {
                            zenmetor.Telbeto.GetAttributesForPlayersResponse response = attributes.response;
                            List<string> notVerifiedIds = new List<string>();
                            // With a null response or attribute list, notVerifiedIds stays empty
                            // and the response is passed on with no messages removed.
                            if (response != null && response.playerAndAttributesList != null)
                            {
                                foreach (zenmetor.Telbeto.PlayerAndAttributes playerAndAttributes in response.playerAndAttributesList)
                                {
                                    if (playerAndAttributes.attributes == null)
                                        continue;
                                    AttributesParser parser = new AttributesParser(playerAndAttributes.attributes);
                                    foreach (zenmetor.Telbeto.PlayerAttribute attribute in playerAndAttributes.attributes)
                                    {
                                        // Attributes outside the three names in the table are
                                        // ignored.
                                        if (!attribToIds.ContainsKey(attribute.name))
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            List<string> notReadMessageIds = new List<string>();
                                            // Each attribute is read as a dictionary keyed by
                                            // message id, with a value type that depends on the
                                            // name; only the keys are used.
                                            if (attribute.name == "unReadedMail")
                                            {
                                                var notReadMessages = parser.GetAttribute(attribute.name, new Dictionary<string, int>());
                                                notReadMessageIds.AddRange(notReadMessages.Keys);
                                            }
                                            else if (attribute.name == "unReadedMail2")
                                            {
                                                var notReadMessages = parser.GetAttribute(attribute.name, new Dictionary<string, EventMailData>());
                                                notReadMessageIds.AddRange(notReadMessages.Keys);
                                            }
                                            else if (attribute.name == "cvaMails")
                                            {
                                                var notReadMessages = parser.GetAttribute(attribute.name, new Dictionary<string, CVAMailData>());
                                                notReadMessageIds.AddRange(notReadMessages.Keys);
                                            }
                                            
                                            // Example: m1 has subject "Currency" and m2 has
                                            // subject "CVAOffer"; unReadedMail holds key m1 and
                                            // cvaMails has no keys, so m2 is added to
                                            // notVerifiedIds. If an attribute is not returned at
                                            // all, its ids are never checked and they stay in the
                                            // response.
                                            foreach(string id in attribToIds[attribute.name])
                                            {
                                                if (!notReadMessageIds.Contains(id))
                                                {
                                                    notVerifiedIds.Add(id);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (notVerifiedIds.Count > 0)
                            {
                                // Removes the messages from the response list in place, so
                                // onSucceed gets the filtered list.
                                msg.response.messages.RemoveAll(m => notVerifiedIds.Contains(m.id));
                                foreach (string id in notVerifiedIds)
                                {
                                    // Each removed id is marked as read with its own queued
                                    // request and no completion callback.
                                    MarkAsReadTelbeTo(id, null);
                                }
                            }
                            LangUtils.InvokeEvent(onSucceed, msg.response);
                        }, 60f);
                    }
                    else
                    {
                        // None of the messages had a checked subject, so the response is passed on
                        // with no attribute request.
                        LangUtils.InvokeEvent(onSucceed, msg.response);
                    }
                }
                else
                    LangUtils.InvokeEvent(onFail);
            };

            // Telbeto calls _onResponse with the result; the timeout comes from the virtual
            // GetMailOperationTimeOut.
            zenmetor.Telbeto.Telbeto.Instance.GetMail(page, pageSize, unreadMessagesOnly, tags, _onResponse, GetMailOperationTimeOut());
        }

        // Mark mail message with ID returned in zenmetor.Telbeto.MailMessage as read (message.id)
        protected virtual void MarkTelbeToMailAsRead(string id, System.Action<zenmetor.Telbeto.MarkMailAsReadResponse> onSucceed, System.Action onFail)
        {
            zenmetor.Telbeto.MarkMailAsReadMessage.OnResponse _onResponse = (zenmetor.Telbeto.MarkMailAsReadMessage msg) =>
            {
                if (!msg.failed)
                    LangUtils.InvokeEvent(onSucceed, msg.response);
                else
                    LangUtils.InvokeEvent(onFail);
            };

            // Unlike the inbox and mail fetches, no timeout is passed to this call.
            zenmetor.Telbeto.Telbeto.Instance.MarkMailAsRead(id, _onResponse);
        }

        // Delete Mail message, with ID returned in zenmetor.Telbeto.MailMessage as id (message.id)
        protected virtual void DeleteTelbeToMail(string id, System.Action<zenmetor.Telbeto.DeleteMailResponse> onSucceed, System.Action onFail)
        {
            zenmetor.Telbeto.DeleteMailMessage.OnResponse _onResponse = (zenmetor.Telbeto.DeleteMailMessage msg) =>
            {
                if (!msg.failed)
                    LangUtils.InvokeEvent(onSucceed, msg.response);
                else
                    LangUtils.InvokeEvent(onFail);
            };

            zenmetor.Telbeto.Telbeto.Instance.DeleteMail(id, _onResponse);
        }

        /// <summary>
        /// Availability means only that TelbetoClient reports a connection; subclasses can override
        /// this check.
        /// </summary>
        protected virtual bool IsServiceAvailable()
        {
            return zenmetor.Telbeto.TelbetoClient.Instance.IsConnected();
        }

        protected virtual float GetMailOperationTimeOut()
        {
            return TELBETO_MAIL_OPERATION_DEFAULT_TIMEOUT;
        }

        protected virtual int GetMailMessagesPageSize()
        {
            return MAIL_MESSAGES_PAGE_SIZE;
        }

        /// <summary>
        /// The only place in this class that adds anything to _actionQueue.
        /// </summary>
        void AddActionQueue(GameAction gameAction)
        {
            _actionQueue.Add(gameAction);
        }
    }
}
