/*
 * Fills one chat row's labels from a message and keeps the sender's id, name and timestamp for
 * later lookups. Init must run before the getters are used. It stores the channel view and flags,
 * fills name, level and text, and links the row to the scroll view so dragging it scrolls the
 * list. It then colours the title and sets the time through the virtual SetCached and InitTime,
 * which subclasses may override.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    /// <summary>
    /// One message of a chat channel: the sender's name and level, the text and the time. The
    /// plates of other players' and muted players' messages add their own actions.
    /// </summary>
    public class ChatMessagePlate : UIElement {
        //---PUBLIC ENUMS---
        public enum SpecialType {
            NONE,
            NOTIFICATION
        }

        //---PUBLIC---
        public LabelLocalization Name;
        public LabelLocalization Level;
        public LabelLocalization Text;
        public LabelLocalization TimeLabel;
        public Transform Title;
        public GameObject TitleBG;
        /// <summary>
        /// Title colour of cached messages; OtherTitle is used for all others.
        /// </summary>
        public Color OwnTitle = Color.white;
        public Color OtherTitle = Color.white;
        public UIDragScrollView DragScrollView;
        public UIWidget Widget;
        public int Spacing;

        /// <summary>
        /// Kept as the message gave it; only the label shows local time.
        /// </summary>
        public DateTime Timestamp { get; protected set; }
        public int Hash { get { return _hash; } }
        /// <summary>
        /// Null until Init runs.
        /// </summary>
        public string PlayerId { get { return _playerInfo != null ? _playerInfo.playerId : null; } }
        public string PlayerName { get { return _playerInfo != null ? _playerInfo.nickName : null; } }

        //---PROTECTED---
        protected ChatChannelView _chatChannelView;
        protected zenmetor.Telbeto.PlayerInfo _playerInfo;
        protected int _hash;
        protected bool _cached;
        protected SpecialType _special;

        public virtual void Init (IChatMessage message, int hash, UIScrollView scrollView, bool cached,
                                  SpecialType special, ChatChannelView chatChannelView) {
            _chatChannelView = chatChannelView;
            _playerInfo = new zenmetor.Telbeto.PlayerInfo(message.GetPlayerId(), message.GetNickname());
            _hash = hash;
            _cached = cached;
            _special = special;

            // Special plates, such as notifications, leave name and level blank; others show the
            // level through LID_PLAYER_LEVEL_SHORT.
            Name.nonLocalizedText = special != SpecialType.NONE ? string.Empty : message.GetNickname();
            Level.nonLocalizedText = special != SpecialType.NONE ? string.Empty
                : Zenmetor.Localization.Strings.GetStringFormat("LID_PLAYER_LEVEL_SHORT", message.GetLevel());
            if (Text != null)
                Text.nonLocalizedText = message.GetText();
            if (DragScrollView != null)
                DragScrollView.scrollView = scrollView;

            SetCached(cached);
            InitTime(message.GetTimeStamp());
        }

        /// <summary>
        /// A cached message is one of the local player's own, not yet confirmed by the channel.
        /// </summary>
        protected virtual void SetCached (bool cached) {
            if (TitleBG == null)
                return;
            Color color = cached ? OwnTitle : OtherTitle;
            // Colours every active UIWidget under TitleBG, including one on TitleBG itself.
            foreach (UIWidget widget in TitleBG.GetComponentsInChildren<UIWidget>())
                widget.color = color;
        }

        protected virtual void InitTime (DateTime timestamp) {
            Timestamp = timestamp;
            if (TimeLabel != null)
                TimeLabel.nonLocalizedText = timestamp.ToLocalTime().ToString("HH:mm");
        }
    }
}
