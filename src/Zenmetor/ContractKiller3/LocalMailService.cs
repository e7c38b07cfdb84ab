/*
 * Delivers locally stored mail to handlers registered per subject. Each message whose subject has
 * a handler is passed along with a callback that deletes it from the mailbox, and messages stay
 * until that callback runs. Storage is the LocalMail instance, flushed to player prefs on add and
 * every ten seconds.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.LocalMail;
using Services;
using UnityEngine;

namespace Zenmetor.ContractKiller3 
{
    public class LocalMailService: Service 
    {
        public delegate void MsgHandler(Zenmetor.LocalMail.Message msg, Action onRead);

        public class Logger : LoggerSingleton<Logger> 
		{
			public Logger()
			{
				SetLoggerName("GlobalLogger.LocalMailService");
			}
		}

        private const float SAVE_TIMEOUT = 10;
        private Zenmetor.LocalMail.LocalMail mail = new Zenmetor.LocalMail.LocalMail("CK3LocalMail");
        private DoRarely _rarely = new DoRarely();
		private Dictionary<string, MsgHandler> _msgHandlers = new Dictionary<string, MsgHandler>();

		public void AddMsg(string subject, string body)
		{
			this.mail.Add(subject, body);
			this.mail.Save();
            this.ShowLocalMail();
		}

		public void RegisterMsgHandler(string msgSubject, MsgHandler handler) 
        {
			// The first handler registered for a subject wins, and later registrations are
			// ignored.
			if (_msgHandlers.ContainsKey(msgSubject)) return;
			_msgHandlers.Add(msgSubject, handler);
		}

		public void RemoveMsgHandler(string msgSubject) 
        {
			_msgHandlers.Remove(msgSubject);
		}

		public void ShowLocalMail() {
            // Without a ScreensManager nothing is dispatched, and messages wait for a later call.
            if (!canShowMsg) return;
			// GetMsgs returns a new array, so a handler that calls onRead right away does not
			// disturb this loop.
			foreach (var msg in mail.GetMsgs())
            {
                if (msg == null) continue;
                MsgHandler handler;
                if (_msgHandlers.TryGetValue(msg.subject, out handler))
                {
                    if (handler != null)
                    {
                        // A per-iteration copy keeps each onRead closure bound to its own message.
                        var currMsg = msg;
                        try
                        {
                            // Exceptions from a handler are swallowed, so the remaining messages
                            // are still dispatched.
                            handler(msg, () => Read(currMsg));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

		public override void Update()
        {
			base.Update();
			if (_rarely.DoEvery(SAVE_TIMEOUT)) {
				this.mail.Save();
			}
		}

		private void Read(Zenmetor.LocalMail.Message msg)
        {
			// Removal only marks the mailbox dirty; it reaches storage on the next Save from
			// Update or AddMsg.
			this.mail.Remove(msg);
		}

        private bool canShowMsg
        {
            get
            {
                return ScreensManager.Exists();
            }
        }
    }
}
