/*
 * Mail service over the base mail client that keeps two bounded id lists, one for mails already
 * delivered and one for mails already marked read, and uses them to drop repeats. A notified new
 * mail, or an unread count above zero, triggers Poll, which allows one fetch at a time. Fetched
 * mails not seen before are broadcast as MessageMailReceived, and lost defenses are reported to
 * analytics once per mail id. Mark-as-read calls are filtered so each remembered id is sent to the
 * server at most once.
 */
using System;
using zenmetor.Telbeto;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Services
{
    public class Mail : BaseMail
    {
        private bool		_poolInProcess = false;
        /// <summary>
        /// Cap for each id list. StartUp replaces it with the reference value, or 2000 when the key
        /// is absent.
        /// </summary>
        private int		    _maxMailsToRemember = 100;
        private List<string>	_receivedMails = new List<string>();
        private List<string>    _markedAsReadMails = new List<string>();

        public Mail() : base() {}

        public void Poll()
        {
            // Guards against overlapping fetches. Both callbacks clear the flag, so a call made
            // while a fetch is pending is ignored, not queued.
            if (_poolInProcess) { return; }

			Action<GetMailResponse> onSucceed = (GetMailResponse resp) =>
            {
                OnMailReceived(resp);
                _poolInProcess = false;
			};
			Action onFail = () =>
			{
				_poolInProcess = false;
                OnMainReceivedFail();
			};

            _poolInProcess = true;
            GetMail(onSucceed, onFail, 0, true);
        }

        public void GetUnreadedMails()
        {
            Action<GetInboxStatusResponse> onSucceed = (response) => 
            {
                if(response.unreadMailCount > 0L)
                {
                    this.Poll();
                }
            };
            GetInboxStatus(onSucceed, null);
        }

        public void MarkAllAsReadTelbeto(List<MailMessage> messages)
        {
            foreach(MailMessage m in messages)
            {
                if (!m.isRead)
                {
                    MarkAsReadTelbeTo(m.id, null);
                }
            }
        }

        public void ValidateRemovedMail(string mailId)
        {
            // A mail deleted without being marked read is forgotten, so it counts as new if a
            // later fetch returns it again.
            if (!_markedAsReadMails.Contains(mailId))
            {
                _receivedMails.Remove(mailId);
            }
        }

        public void ValidateRemovedMails(List<string> mailIds)
        {
            foreach (string mailId in mailIds)
            {
                ValidateRemovedMail(mailId);
            }
        }

        public override void StartUp()
        {
            base.StartUp();
            _maxMailsToRemember = RefUtils.GetIntOrDefault(Env.play.reference, "max_count_of_mails_to_remember", 2000);
        }

        override protected void ProcessMailReceived(MailMessage mailMessage)
        {
            // A single notified mail only triggers a full Poll. Ids already delivered or marked
            // read are ignored.
            if (_receivedMails.Contains(mailMessage.id) || _markedAsReadMails.Contains(mailMessage.id))
            {
                return;
            }

            Poll();
        }

        private void OnMailReceived(GetMailResponse response)
        {
            List<MailMessage> messages = response.messages;
            // IsValidReceivedMail also records each new id, so this filter both drops repeats and
            // remembers the kept mails. It edits the response's own list.
            messages.RemoveAll(m => !IsValidReceivedMail(m.id));

            if (messages.Count <= 0)
            {
                return;
            }

            GameMessenger.Get<MessageMailReceived>().Send(messages.AsReadOnly());

            //Analytics
            string currency = Env.play.rules.GetCurrencyRules().GetVaultCurrency();
            for(int i = 0; i <  messages.Count; i++)
            {
                if(Analytics.Calculator.IsKontagentAlreadyRegisterMail(messages[i].id))
                {
                    continue;
                }

                if(messages[i].subject == "Defense")
                {
                    Analytics.Calculator.RegisterMail(messages[i].id);
                    DefenseBody body = JSONCodec.Decode<DefenseBody>(messages[i].body, "Zenmetor.ContractKiller3.Game.Server.");

                    if (!body.hadWin)
                    {
                        // A lost defense is booked as a sink of the negative stolen total. For
                        // example, 100 vault plus 10 supply stolen gives -110.
                        Env.gameAnalytics.ECO__CURRENCY_SINK(-(body.tcVaultStolen + body.tcSupplyStolen), currency, Analytics.SINK_REASON.DEFENSE_FAILURE);
                    }
                }
            }
        }

        private void OnMainReceivedFail()
        {
            GameMessenger.Get<MessageMailReceiveFailed>().Send();
        }

        public override void MarkMailAsReadCGS(List<string> ids, Action OnComplete)
        {
            if(ids != null)
            {
                ids.RemoveAll(m => !IsValidMarkedMail(m));
                // Called only for its side effect: each id being marked is recorded as delivered,
                // so a later poll will not hand it out again.
                ids.ForEach(mId => IsValidReceivedMail(mId));
            }
            base.MarkMailAsReadCGS(ids, OnComplete);
        }

        public override void MarkAsReadTelbeTo(string id, System.Action onComplete)
        {
            // An id already sent for marking skips the server call but still completes the
            // caller's callback.
            if(!IsValidMarkedMail(id))
            {
                LangUtils.InvokeEvent(onComplete); 
                return;
            }

            IsValidReceivedMail(id);
            base.MarkAsReadTelbeTo(id, onComplete);
        }

        protected override float GetMailOperationTimeOut()
		{
			return Env.netflow.GetOperationTimeout(OperationCode.TelbeToMail);
		}

        protected override bool IsServiceAvailable()
        {
            return ScreensManager.Instance != null && Env.telbeto.IsConnectionEstablished() && Env.flags.Has(EnvFlags.SessionStarted) && !Env.flags.Has(EnvFlags.GameplayRunning);
        }

        private bool IsValidReceivedMail(string mailId)
        {
            if (_receivedMails.Contains(mailId))
            {
                return false;
            }

            // Eviction is oldest-first. With a cap of 2000 and 2000 ids stored, adding a new id
            // drops the earliest one, which could then pass as new again.
            if (_receivedMails.Count >= _maxMailsToRemember)
            {
                _receivedMails.RemoveAt(0);
            }
            _receivedMails.Add(mailId);
            return true;
        }

        private bool IsValidMarkedMail(string mailId)
        {
            if (_markedAsReadMails.Contains(mailId))
            {
                return false;
            }

            if (_markedAsReadMails.Count >= _maxMailsToRemember)
            {
                _markedAsReadMails.RemoveAt(0);
            }
            _markedAsReadMails.Add(mailId);
            return true;
        }
    }
}
