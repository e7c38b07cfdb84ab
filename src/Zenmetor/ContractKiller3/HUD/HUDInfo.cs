/*
 * Generic base for HUD message feeds. Text requests are queued, and at most maxMsgs are shown at
 * once, using a pool of prefab instances created in Awake. Update starts one queued message per
 * frame when there is room and a free instance, and the visible stack is then laid out again. Each
 * message plays its appear animation, waits MESSAGES_SHOW_DURATION and hides. It then invokes its
 * onShowComplete callback and returns its instance to the pool. Subclasses change the prefab, row
 * height, pool size and per-message steps through the virtual members.
 */
using System;
using System.Collections.Generic;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public class HUDInfo<T> : MonoBehaviour
        where T : HUDKillInfoMessage
    {
        /// <summary>
        /// This is the record for one message. Its hud field stays null until ShowMessage assigns a
        /// pooled instance.
        /// </summary>
        protected class Message
        {
            public string msg;
            public Action onShowComplete;
            public Transform moveTo;
            public T hud;
            public Dictionary<string, object> additionalData = new Dictionary<string, object>();
        }

        protected const float MESSAGES_SHOW_DURATION = 1;
        public Transform MessagesAnchor = null;

        public int maxMsgs = 8;
        /// <summary>
        /// This holds the pooled instances that are not showing, and only ResetMessage pushes onto
        /// it.
        /// </summary>
        private Stack<T> _inactiveMessages;

        private float _messagesAnchorY;
        private UIAnimationMoveAbsolute _messagesAnchorMoveAnimation;
        private readonly Queue<Message> _messageQueue = new Queue<Message>();
        private readonly List<Message> _activeMessages = new List<Message>();

        #region MonoBehaviour

        protected virtual void Awake()
        {
            // The pool size is read only here, so changing maxMsgs later does not grow the pool.
            _inactiveMessages = new Stack<T>(poolSize);
            PreloadMessages();
        }

        protected virtual void Update()
        {
            // At most one message starts per frame, so a burst of requests drains one per frame.
            if (_messageQueue.Count > 0 && _activeMessages.Count < maxMsgs && _canShowNewMsg)
                ShowMessage(_messageQueue.Dequeue());
        }

        protected virtual void OnDestroy()
        {
        }

        #endregion

        #region private methods

        private void PreloadMessages()
        {
            UnityEngine.Object res = Utils.Load(msgPrefabPath);
            for (int i = 0; i < poolSize; i++)
            {
                GameObject go = Instantiate(res) as GameObject;
                // ResetMessage deactivates the instance if it is active and pushes it onto the
                // inactive stack.
                Utils.PlaceUnder(go, MessagesAnchor);
                T m = go.GetComponent<T>();
                ResetMessage(m);
            }
        }

        #endregion

        #region public methods

        protected void AddMessage(string text)
        {
            AddMessage(text, null, null);
        }

        protected void AddMessage(string text, Action onShowComplete, Transform moveTo)
        {
            Message newMessage = new Message
            {
                msg = text,
                onShowComplete = onShowComplete,
                moveTo = moveTo
            };
            AddMessage(newMessage);
        }

        protected void AddMessage(Message msg)
        {
            _messageQueue.Enqueue(msg);
        }
        
        private void ShowMessage(Message msg)
        {
            if (_inactiveMessages.Count == 0)
            {
                return;
            }

            T hud = _inactiveMessages.Pop();
            Message lastMsg = _lastMessage;

            // The new instance starts one row below the newest active message, at that message's
            // position minus one messageHeight in y. With no active message it starts at the
            // origin. UpdateMsgsPosition then moves every message to its slot.
            hud.transform.localPosition = lastMsg != null
                ? lastMsg.hud.transform.localPosition - GetPositionForIndex(1)
                : Vector3.zero;

            InitMsg(hud, msg);
            msg.hud = hud;
            // _lastMessage must be read before this Add; afterwards it would return the new
            // message itself.
            _activeMessages.Add(msg);

            hud.Show(() => OnShowMsgComplete(msg));

            UpdateMsgsPosition();
        }

        protected virtual void InitMsg(T hud, Message msg)
        {
            hud.Init(msg.msg);
        }

        protected virtual void OnShowMsgComplete(Message msg)
        {
            msg.hud.Wait(MESSAGES_SHOW_DURATION, () => msg.hud.Hide(() => OnHideMsgComplete(msg)));
        }

        protected virtual void OnHideMsgComplete(Message msg)
        {
            // The onShowComplete callback runs only here, after the hide animation has completed.
            LangUtils.InvokeEvent(msg.onShowComplete);
            ReleaseMessage(msg);
            ResetMessage(msg.hud);
        }

        protected virtual void ReleaseMessage(Message msg)
        {
            _activeMessages.Remove(msg);
        }

        protected Vector3 GetPositionForIndex(int idx)
        {
            return new Vector3(0, idx*messageHeight);
        }

        protected void UpdateMsgsPosition()
        {
            // The newest message, last in the list, takes index 0 at the origin, and older ones
            // step up by messageHeight. For example, three active messages with height 35 end at y
            // 70, 35 and 0, from oldest to newest.
            for (int i = _activeMessages.Count - 1, j = 0; i >= 0; --i, ++j)
            {
                Message m = _activeMessages[i];
                m.hud.Move(GetPositionForIndex(j), null);
            }
        }

        private void ResetMessage(T message)
        {
            message.Reset();
            _inactiveMessages.Push(message);
        }

        #endregion

        #region vars

        protected virtual string msgPrefabPath
        {
            get { return "GUI/HUD/Prefabs/HUDKillInfoMessage"; }
        }

        protected virtual float messageHeight
        {
            get { return 35; }
        }

        protected virtual int poolSize
        {
            get { return maxMsgs; }
        }

        protected Message _lastMessage
        {
            // This returns the newest active message, or null when none is shown.
            get { return _activeMessages.Count <= 0 ? null : _activeMessages[_activeMessages.Count - 1]; }
        }

        protected bool _canShowNewMsg
        {
            get { return _inactiveMessages.Count > 0; }
        }

        #endregion
    }
}
