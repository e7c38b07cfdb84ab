using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    /// <summary>
    /// The messages of one chat channel with the field to write a new one. Each message gets the
    /// plate of its sender's kind (own, other, muted); hidden players' messages are left out.
    /// Muting, unmuting and hiding a player go through ChatPlayerFilter.
    /// </summary>
    public class ChatChannelView : MonoBehaviour, IChatChannelView {
        //---PUBLIC---
        public UIScrollView ScrollView;
        public UITable PlatesRoot;
        public UIInput Input;
        public GameObject BusyIndicator;
        public string OwnPlatePrefab;
        public string OtherPlatePrefab;
        public string MutedPlatePrefab;
        public string NotificationPlatePrefab;

        public event Action<IChatMessageInput> OnInput;
        public event Action OnRefresh;

        //---PRIVATE---
        readonly List<ChatMessagePlate> _plates = new List<ChatMessagePlate>();
        List<IChatMessage> _messages = new List<IChatMessage>();
        bool _busy;

        //---PUBLIC FUNCTIONS---
        public void SetMessages (IEnumerable<IChatMessage> messages) {
            _messages = new List<IChatMessage>(messages);
            ShowMessages();
        }

        public void SetChannelBusyStatus (bool busy) {
            _busy = busy;
            if (BusyIndicator != null)
                BusyIndicator.SetActive(busy);
        }

        /// <summary>
        /// Shows the view; coming into sight, a channel that can be refreshed is asked for its
        /// newest messages (a view already shown, as the clan tab when its player joins a clan
        /// before the channel is joined, asks nothing).
        /// </summary>
        public void Show () {
            bool hidden = !gameObject.activeSelf;
            gameObject.SetActive(true);
            if (hidden && CanBeRefreshed())
                LangUtils.InvokeEvent(OnRefresh);
        }

        public void Hide () {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// A notification is shown among the messages at once, without waiting for the channel.
        /// </summary>
        public void ShowChatNotification (IChatMessage message) {
            _messages.Add(message);
            ShowMessages();
        }

        /// <summary>
        /// The send button: the text of the field goes to the channel, unless the channel is busy
        /// or the text is empty.
        /// </summary>
        public void OnSend () {
            string text = Input.value;
            if (_busy || string.IsNullOrEmpty(text.Trim()))
                return;
            Input.value = string.Empty;
            LangUtils.InvokeEvent(OnInput, (IChatMessageInput)ChatMessage.Create(text, string.Empty, DateTime.UtcNow, string.Empty, string.Empty));
        }

        public void OnMute (ChatMessagePlate plate) {
            SetViewType(plate, ChatPlayerFilter.ViewType.MUTED);
        }

        public void OnUnmute (ChatMessagePlate plate) {
            SetViewType(plate, ChatPlayerFilter.ViewType.OTHER);
        }

        public void OnHideForever (ChatMessagePlate plate) {
            SetViewType(plate, ChatPlayerFilter.ViewType.HIDDEN);
        }

        //---PROTECTED FUNCTIONS---
        protected virtual bool CanBeRefreshed () {
            return true;
        }

        /// <summary>
        /// Lays the plates out and scrolls to the newest; onDone runs after.
        /// </summary>
        protected void RepositionPlates (Action onDone) {
            if (PlatesRoot != null)
                PlatesRoot.Reposition();
            if (ScrollView != null)
                ScrollView.ResetPosition();
            LangUtils.InvokeEvent(onDone);
        }

        //---PRIVATE FUNCTIONS---
        void SetViewType (ChatMessagePlate plate, ChatPlayerFilter.ViewType type) {
            // Muting or hiding one more player is refused when the filter is full.
            if (type != ChatPlayerFilter.ViewType.OTHER && !ChatPlayerFilter.Instance.CanMutedPlayer())
                return;
            ChatPlayerFilter.Instance.SetViewType(plate.PlayerId, plate.PlayerName, type);
            ShowMessages();
        }

        void ShowMessages () {
            foreach (ChatMessagePlate plate in _plates)
                plate.Remove();
            _plates.Clear();

            string ownId = zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId;
            foreach (IChatMessage message in _messages) {
                string playerId = message.GetPlayerId();
                bool notification = !string.IsNullOrEmpty(message.GetMessageType());
                ChatPlayerFilter.ViewType viewType = playerId == ownId ? ChatPlayerFilter.ViewType.SELF
                    : ChatPlayerFilter.Instance.GetViewType(playerId);
                if (viewType == ChatPlayerFilter.ViewType.HIDDEN)
                    continue;

                string prefab = notification ? NotificationPlatePrefab
                    : viewType == ChatPlayerFilter.ViewType.SELF ? OwnPlatePrefab
                    : viewType == ChatPlayerFilter.ViewType.MUTED ? MutedPlatePrefab
                    : OtherPlatePrefab;
                ChatMessagePlate plate = UIElement.CreateNGUI<ChatMessagePlate>(prefab, PlatesRoot.transform);
                plate.Init(message, message.GetHashCode(), ScrollView, viewType == ChatPlayerFilter.ViewType.SELF,
                           notification ? ChatMessagePlate.SpecialType.NOTIFICATION : ChatMessagePlate.SpecialType.NONE, this);
                _plates.Add(plate);
            }
            RepositionPlates(null);
        }
    }
}
