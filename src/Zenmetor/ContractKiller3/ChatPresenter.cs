/*
 * Unity component that connects the chat view to two chat channels, global and clan, and keeps
 * them in step with the player's clan membership. Awake subscribes to the view's events and to
 * clan messages from GameMessenger, registers the component with Env.chat, and joins the clan
 * channel when the player is in a clan; OnDestroy undoes each of these steps. The global channel
 * is joined on the first show of the view. Both channels are left when the view is disposed or
 * Reset is called. Channel events come back as message lists and busy states pushed to the
 * matching channel view, while typed input is wrapped into a ChatMessage and sent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3 {
    public class ChatPresenter
        : MonoBehaviour
        , MessageClanChanged.ISubscriber
        , MessageClanPlayerChanged.ISubscriber
        , MessagePlayerJoinedClan.ISubscriber
        , MessagePlayerLeftClan.ISubscriber {
        //---------LOGGING-------------------------
        //-----------------------------------------
        public class Logger : LoggerSingleton<Logger> {
            public Logger () { SetLoggerName("Chat.ChatPresenter"); }
        }

        //---------PRIVATE-VARIABLES--------------------------
        //----------------------------------------------------
        public ChatView ChatView;
        /// <summary>
        /// Interface view of ChatView, set in Awake; all event wiring goes through it.
        /// </summary>
        IChatView _chatView;
        ChatChannel _globalChannel;
        ChatChannel _clanChannel;
        /// <summary>
        /// True between the view's show and hide events.
        /// </summary>
        bool _opened;

        public bool IsPanelOpened () {
            return _opened;
        }

        //---------PUBLIC-FUNCTIONS---------------------------
        //----------------------------------------------------
        public bool IsJoinedToClanChannel () {
            return (_clanChannel != null) && (_clanChannel.GetState() == ChatChannel.State.Joined);
        }

        public void Reset () {
            LeaveClanChannel(null);
            LeaveGlobalChannel();
        }

        public void SendClanChatNotification (IChatMessage message, bool sendToAll) {
            if (_clanChannel != null) {
                // Whenever a clan channel exists, the notification is shown locally, and it is
                // broadcast to the channel only when sendToAll is set. Without a clan channel
                // nothing happens.
                ChatView.Clan.ShowChatNotification(message);
                if (sendToAll) {
                    _clanChannel.SendMessage(message);
                }
            }
        }

        //---------PRIVATE-FUNCTIONS--------------------------
        //----------------------------------------------------
        void Awake () {
            // _chatView must be set before subscribing, because every subscription goes through
            // it.
            _chatView = ChatView;
            SubscribeToViewEvents();
            SubscribeToClanEvents();
            Env.chat.SetPresenter(this);
            // Joins the clan channel right away if the player is already in a clan.
            ApplyClanStatus();
        }

        void OnDestroy () {
            // Unsubscribes while _chatView still points at the view; the field is cleared only
            // afterwards.
            UnsubscribeFromViewEvents();
            UnsubscribeFromClanEvents();
            Env.chat.SetPresenter(null);
            _chatView = null;
        }

        void OnCreateView () {
            // Brings both busy indicators in line with the current channel states, disabling a
            // channel that is missing or not joined, and asks the clan service for a fresh status.
            OnClanChannelStateChanged();
            OnGlobalChannelStateChanged();
            Env.clan.UpdateStatus(null, null);
        }

        void OnDisposeView () {
            LeaveGlobalChannel();
            LeaveClanChannel(null);
        }

        void OnShowView () {
            Env.playhaven.ChatOpen();
            // The global channel is joined on first show and kept across hides until the view is
            // disposed or Reset runs.
            if (_globalChannel == null) {
                JoinGlobalChannel();
            }
            _opened = true;

            // Analytics record whichever tab is showing, reporting the clan tab as Guild.
            if (_chatView.InGlobalChat()) {
                Env.gameAnalytics.chatAnalytics.ChatScreenOpened(ChatAnalytics.Type.Global);
            } else {
                Env.gameAnalytics.chatAnalytics.ChatScreenOpened(ChatAnalytics.Type.Guild);
            }
        }

        void OnHideView () {
            Env.playhaven.ChatClose();
            _opened = false;
        }

        public void OnPlayerJoinedClan () {
            // Skips when a clan channel already exists, so a repeated join message does not open a
            // second one.
            if (_clanChannel == null) {
                ApplyClanStatus();
            }
        }

        public void OnPlayerLeftClan (DateTime clanLeaveClan) {
            // Leaves the old clan channel before ApplyClanStatus runs. If the player is no longer
            // in a clan, that call marks the view as clanless and joins nothing.
            LeaveClanChannel(null);
            _chatView.OnPlayerLeftNotification();
            ApplyClanStatus();
        }

        public void OnClanChanged () {
            // The clan's message of the day may have changed with it.
            if (IsJoinedToClanChannel())
                OnClanChannelMessageReceived();
            _chatView.OnClanChangedNotification();
        }

        public void OnClanPlayerChanged (string playerId) {
            _chatView.OnClanPlayerChanged(playerId);
        }

        void OnClanChannelLeft () {
            ApplyClanStatus();
        }

        void ApplyClanStatus () {
            bool isInClan = Env.clan.rules.IsInClan();
            _chatView.UpdatePlayerInClanStatus(isInClan);
            if (isInClan) {
                JoinClanChannel(Env.clan.rules.GetClanChannelName());
            }
        }

        void OnClanStatusUpdateFailed () {
        }

        void JoinClanChannel (string clanName) {
            _clanChannel = new ChatChannel(clanName, Env.chat.API);
            // Handlers are attached before Join so that any events raised while joining reach
            // them.
            _clanChannel.MessageReceived += OnClanChannelMessageReceived;
            _clanChannel.StateChanged += OnClanChannelStateChanged;
            _clanChannel.Join();
        }

        /// <summary>
        /// Unhooks, destroys and clears the channel. The callback is passed to Leave when a channel
        /// exists and is invoked directly when none does.
        /// </summary>
        void LeaveClanChannel (Action onClanChannelLeft) {
            if (_clanChannel != null) {
                _clanChannel.Leave(onClanChannelLeft);
                _clanChannel.MessageReceived -= OnClanChannelMessageReceived;
                _clanChannel.StateChanged -= OnClanChannelStateChanged;
                _clanChannel.Destroy();
                _clanChannel = null;
            } else if (onClanChannelLeft != null) {
                onClanChannelLeft();
            }
        }

        void OnClanChannelStateChanged () {
            bool disabled = true;
            // The channel view stays busy unless the channel exists and is in the Joined state.
            if ((_clanChannel != null) && (_clanChannel.GetState() == ChatChannel.State.Joined)) {
                disabled = false;
            }
            _chatView.ClanChannelView.SetChannelBusyStatus(disabled);
        }

        void OnClanChannelInput (IChatMessageInput message) {
            // Tags the message with the clan channel's name and sends it, then counts it in
            // analytics as a Guild message.
            _clanChannel.SendMessage(CreateChatMessage(message, _clanChannel.Name));
            Env.gameAnalytics.chatAnalytics.ChatMessageSent(ChatAnalytics.Type.Guild);
        }

        void OnClanChannelRefresh () {
            _clanChannel.Refresh();
        }

        /// <summary>
        /// The clan's message of the day, where its leader has set one, leads its channel's messages.
        /// </summary>
        void OnClanChannelMessageReceived () {
            // ann stays null outside a clan, so no message of the day is added. With one set and
            // three channel messages, the view receives four, with the message of the day first.
            string ann = Env.clan.rules.IsInClan() ? Env.clan.rules.GetClanState().ann : null;
            IEnumerable<IChatMessage> messages = _clanChannel.GetMessages();
            if (!string.IsNullOrEmpty(ann))
                messages = new IChatMessage[] { ChatMessage.CreateMessageOfTheDay(ann) }.Concat(messages);
            _chatView.ClanChannelView.SetMessages(messages);
        }

        void JoinGlobalChannel () {
            // The global channel's name is read from the game state.
            string chatChannel = Env.play.rules.gameState.globalChatChannelName;
            _globalChannel = new ChatChannel(chatChannel, Env.chat.API);
            _globalChannel.MessageReceived += OnGlobalChannelMessageReceived;
            _globalChannel.StateChanged += OnGlobalChannelStateChanged;
            _globalChannel.Join();
        }

        void LeaveGlobalChannel () {
            if (_globalChannel != null) {
                _globalChannel.Leave(null);
                _globalChannel.MessageReceived -= OnGlobalChannelMessageReceived;
                _globalChannel.StateChanged -= OnGlobalChannelStateChanged;
                _globalChannel.Destroy();
                _globalChannel = null;
            }
        }

        void OnGlobalChannelStateChanged () {
            bool disabled = true;
            // Applies the same busy rule as the clan channel, here to the global channel view.
            if ((_globalChannel != null) && (_globalChannel.GetState() == ChatChannel.State.Joined)) {
                disabled = false;
            }
            _chatView.GlobalChannelView.SetChannelBusyStatus(disabled);
        }

        void OnGlobalChannelInput (IChatMessageInput message) {
            _globalChannel.SendMessage(CreateChatMessage(message, _globalChannel.Name));
            Env.gameAnalytics.chatAnalytics.ChatMessageSent(ChatAnalytics.Type.Global);
        }

        void OnGlobalChannelRefresh () {
            _globalChannel.Refresh();
        }

        void OnGlobalChannelMessageReceived () {
            _chatView.GlobalChannelView.SetMessages(_globalChannel.GetMessages());
        }

        ChatMessage CreateChatMessage (IChatMessageInput messageInput, string channelName) {
            // The sender's nickname and id come from Telbeto's player info and the level from play
            // rules. The clan name comes from clan rules and is empty outside a clan; the last
            // argument is left null.
            ChatMessage message = ChatMessage.Create(
                channelName,
                zenmetor.Telbeto.Telbeto.Instance.playerInfo.nickName,
                messageInput.GetTimeStamp(),
                messageInput.GetText(),
                Env.play.rules.GetPlayerLevel(),
                !Env.clan.rules.IsInClan() ? string.Empty : Env.clan.rules.GetClanName(),
                zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId,
                null
            );
            return message;
        }

        void SubscribeToViewEvents () {
            // Every handler added here is removed in UnsubscribeFromViewEvents, so the two lists
            // must stay paired.
            _chatView.OnCreate += OnCreateView;
            _chatView.OnDispose += OnDisposeView;
            _chatView.OnShow += OnShowView;
            _chatView.OnHide += OnHideView;
            _chatView.GlobalChannelView.OnInput += OnGlobalChannelInput;
            _chatView.GlobalChannelView.OnRefresh += OnGlobalChannelRefresh;
            _chatView.ClanChannelView.OnInput += OnClanChannelInput;
            _chatView.ClanChannelView.OnRefresh += OnClanChannelRefresh;
        }

        void UnsubscribeFromViewEvents () {
            _chatView.OnCreate -= OnCreateView;
            _chatView.OnDispose -= OnDisposeView;
            _chatView.OnShow -= OnShowView;
            _chatView.OnHide -= OnHideView;
            _chatView.GlobalChannelView.OnInput -= OnGlobalChannelInput;
            _chatView.GlobalChannelView.OnRefresh -= OnGlobalChannelRefresh;
            _chatView.ClanChannelView.OnInput -= OnClanChannelInput;
            _chatView.ClanChannelView.OnRefresh -= OnClanChannelRefresh;
        }

        void SubscribeToClanEvents () {
            // Registers for the four clan message types this class implements ISubscriber for;
            // UnsubscribeFromClanEvents removes each one on destroy.
            GameMessenger.Get<MessagePlayerJoinedClan>().Subscribe(this);
            GameMessenger.Get<MessagePlayerLeftClan>().Subscribe(this);
            GameMessenger.Get<MessageClanChanged>().Subscribe(this);
            GameMessenger.Get<MessageClanPlayerChanged>().Subscribe(this);
        }

        void UnsubscribeFromClanEvents () {
            GameMessenger.Get<MessagePlayerJoinedClan>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerLeftClan>().Unsubscribe(this);
            GameMessenger.Get<MessageClanChanged>().Unsubscribe(this);
            GameMessenger.Get<MessageClanPlayerChanged>().Unsubscribe(this);
        }
    }
}
