/*
 * Implements a typed publish-subscribe hub. GameMessenger keeps one lazily created instance per
 * Message subclass, and each instance holds its own set of subscribers. A subclass's Send passes a
 * callback to SendAll, which runs it for each subscriber in a snapshot of that set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class Message
	{
		public interface ISubscriber
		{}

		public Message()
		{}
		
		/// <summary>
		/// The backing set is a HashSet, so subscribing the same object twice still delivers each
		/// message to it once.
		/// </summary>
		public void Subscribe(Message.ISubscriber subscriber) {
            _dirtyState = true;
            _subscribers.Add(subscriber);
        }

        public void Unsubscribe(Message.ISubscriber subscriber) {
            _dirtyState = true;
            _subscribers.Remove(subscriber);
        }

        public void UnsubscribeAll() {
            _dirtyState = true;
            _subscribers.Clear();
        }
		
		/// <summary>
		/// Iterates a cached copy of the set, rebuilt only after Subscribe, Unsubscribe or
		/// UnsubscribeAll, so handlers may change subscriptions during a dispatch. A subscriber
		/// removed mid-pass still gets that pass's call.
		/// </summary>
		protected void SendAll(Action<Message.ISubscriber> sendMessage) {
            if (_subscribers.Count <= 0) return;

            if (_dirtyState) {
                _subscribersCopy = new HashSet<Message.ISubscriber>(_subscribers);
                _dirtyState = false;
            }

            foreach (var subscriber in _subscribersCopy) {
            sendMessage(subscriber); 
            }
        }

        protected HashSet<Message.ISubscriber> _subscribersCopy;
        protected HashSet<Message.ISubscriber> _subscribers = new HashSet<Message.ISubscriber>();
        protected bool _dirtyState = true;
    }

    public static class GameMessenger  {

        /// <summary>
        /// Returns the first registered entry for which 'is T' holds, or creates, stores and
        /// returns a new T, so every caller shares one instance per type.
        /// </summary>
        public static T Get<T>() where T:Message, new()
        {
            Message msg = _messages.Find(m => m is T);

            if (msg == null)
            {
                msg = new T();
                _messages.Add(msg);
            }

            return msg as T;
        }

        /// <summary>
        /// Calls Unsubscribe on every registered message, even ones the subscriber never joined,
        /// which marks each of them for a fresh snapshot.
        /// </summary>
        public static void UnsubscribeFromAll(Message.ISubscriber subscriber) {
            foreach( var msg in _messages)
                msg.Unsubscribe(subscriber);
        }

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("Zenmetor.ContractKiller3.GameMessenger");
            }
        }

        private static List<Message> _messages = new List<Message>();
    }
}
