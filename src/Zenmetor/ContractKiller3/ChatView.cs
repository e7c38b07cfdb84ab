using System;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    /// <summary>
    /// The chat panel beside the menus: a tongue opens and closes it, and two tabs show the
    /// global and the clan channel. ChatPresenter joins it to the channels through IChatView.
    /// </summary>
    public class ChatView : MonoBehaviour, IChatView {
        //---PUBLIC---
        public GameObject Panel;
        public ChatTongue Tongue;
        public ChatChannelView Global;
        public ClanChatChannelView Clan;

        public event Action OnShow;
        public event Action OnHide;
        public event Action OnCreate;
        public event Action OnDispose;

        public IChatChannelView GlobalChannelView { get { return Global; } }
        public IChatChannelView ClanChannelView { get { return Clan; } }

        //---PRIVATE---
        bool _opened;
        bool _inGlobalChat = true;

        //---PUBLIC FUNCTIONS---
        public bool InGlobalChat () {
            return _inGlobalChat;
        }

        public void UpdatePlayerInClanStatus (bool playerInClan) {
            Clan.UpdatePlayerInClanStatus(playerInClan);
        }

        /// <summary>
        /// The player left the clan: its channel's messages are his no more.
        /// </summary>
        public void OnPlayerLeftNotification () {
            Clan.SetMessages(Enumerable.Empty<IChatMessage>());
        }

        public void OnClanChangedNotification () {
            if (!_inGlobalChat && _opened)
                Clan.Show();
        }

        public void OnClanPlayerChanged (string playerId) {
            OnClanChangedNotification();
        }

        public void SetLocked (bool locked) {
            Tongue.SetLocked(locked);
        }

        public void SetDisabled (bool disabled) {
            Tongue.SetDisabled(disabled);
        }

        /// <summary>
        /// A hidden chat shows neither its panel nor its tongue; an open panel is closed first.
        /// </summary>
        public void SetHidden (bool hidden) {
            if (hidden && _opened)
                Close();
            Tongue.gameObject.SetActive(!hidden);
        }

        /// <summary>
        /// The tongue's button.
        /// </summary>
        public void OnTonguePressed () {
            if (_opened)
                Close();
            else
                Open();
        }

        public void OnGlobalTab () {
            SelectChannel(true);
        }

        public void OnClanTab () {
            SelectChannel(false);
        }

        //---PRIVATE FUNCTIONS---
        void Start () {
            Panel.SetActive(false);
            Tongue.SetOpened(false);
            LangUtils.InvokeEvent(OnCreate);
        }

        void OnDestroy () {
            LangUtils.InvokeEvent(OnDispose);
        }

        void Open () {
            _opened = true;
            Panel.SetActive(true);
            Tongue.SetOpened(true);
            LangUtils.InvokeEvent(OnShow);
            SelectChannel(_inGlobalChat);
        }

        void Close () {
            _opened = false;
            Panel.SetActive(false);
            Tongue.SetOpened(false);
            LangUtils.InvokeEvent(OnHide);
        }

        void SelectChannel (bool global) {
            _inGlobalChat = global;
            if (global) {
                Clan.Hide();
                Global.Show();
            } else {
                Global.Hide();
                Clan.Show();
            }
        }
    }
}
