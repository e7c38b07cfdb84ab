/*
 * Displays a chat message from a muted sender. Init fills in the name, level, layout, title colour
 * and time from a message. The two button handlers pass the plate back to its ChatChannelView,
 * either to unmute the sender or to hide them for good. Init must supply that view before either
 * handler runs.
 */
using System.Linq;
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3 {
    public class ChatMessagePlateMuted : ChatMessagePlate {
        //---------PUBLIC-FUNCTIONS---------------------------
        //----------------------------------------------------
        public void OnUnmute () {
            // Passes this plate so the view can tell which sender to unmute.
            _chatChannelView.OnUnmute(this);
        }

        public void OnHide () {
            // Passes this plate so the view can tell which sender to hide permanently.
            _chatChannelView.OnHideForever(this);
        }

        //---------PRIVATE-FUNCTIONS--------------------------
        //----------------------------------------------------
        void Update () {

        }

        protected override void SetCached (bool cached) {
            Color color = OtherTitle;
            // Tints every UIWidget under TitleBG, children included, with the OtherTitle colour.
            TitleBG.GetComponentsInChildren<UIWidget>().ToList().ForEach(wid => wid.color = color);
        }

        protected override void InitTime (DateTime timestamp) {
            Timestamp = timestamp;
        }

        public override void Init (IChatMessage message, int hash, UIScrollView scrollView, bool cached,
                                   SpecialType special, ChatChannelView chatChannelView) {
            _chatChannelView = chatChannelView;

            // A cached plate shows the local player's own nickname and level from game state
            // instead of the values carried by the message.
            Name.nonLocalizedText = !cached ? message.GetNickname() : Env.play.rules.gameState.nickname;
			Level.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_PLAYER_LEVEL_SHORT", (!cached ? message.GetLevel().ToString() : Env.play.rules.GetPlayerLevel().ToString()));
            _playerInfo = new zenmetor.Telbeto.PlayerInfo(message.GetPlayerId(), message.GetNickname());

            DragScrollView.scrollView = scrollView;
            // Widens the left inset by Spacing and shifts the title back by half of it. With
            // Spacing 20, the anchor grows by 20 and the title sits at x = -10.
            var offset = Spacing / 2;
            Widget.leftAnchor.absolute += Spacing;
            offset *= -1;
            Title.localPosition = new Vector3(offset, Title.localPosition.y, 0.0f);

            // Special messages show no sender name or level.
            if (special != SpecialType.NONE) {
                Name.nonLocalizedText = string.Empty;
                Level.nonLocalizedText = string.Empty;
            }

            SetCached(false);
            InitTime(message.GetTimeStamp());
            Widget.Update();
            _hash = hash;
            _cached = cached;
            _special = special;
        }
    }
}
