/*
 * Shows one heads-up message at a time in a banner and queues the others by priority. Requests
 * arrive through Show and ShowLocalized or through MessageShowHUDMessage, and each becomes a
 * Message with text, lifetime, priority and an isActual check. ShowMessage either refreshes the
 * current message or queues the new one, starting a fade-out when the new one is at least as
 * important. When the fade-out completes, the current message's onFinished runs and the
 * highest-priority queued message that is still actual is shown, or the object is deactivated.
 * Update counts down the lifetime and hides early once the current message stops being actual.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class GUIMessage : MonoBehaviour, Zenmetor.ContractKiller3.Message.ISubscriber, MessageShowHUDMessage.ISubscriber, ITutorialEntity
	{
		/// <summary>
		/// isActual is polled every frame for the shown message and again when queued messages are
		/// filtered. onFinished runs after its message has faded out.
		/// </summary>
		public class Message
		{
			public string message;
			public float lifeTime;
			public int priority;
			public Func<bool> isActual;
			public Action onFinished;
		}

		public const float DEFAULT_FADE_TIME = 10f;
		const string ANIM_SHOW = "TutorialMessageShow";
		const string ANIM_HIDE = "TutorialMessageHide";

		public LabelLocalization Label;
		public UISprite Background;
		public UITexture Mentor;

		public Vector3 PositionShift;

		UIWidget _widget;
		/// <summary>
		/// Lifetime countdown in seconds. Zero or less means no timed hide.
		/// </summary>
		float _secondsToHide;
		Action _onFinishedMessage;
		Vector3 _initialPosition;
		bool _useShiftOnNextShow;
		/// <summary>
		/// True from the start of a fade-out until the next show, so Update does not call Hide
		/// again every frame while the fade runs.
		/// </summary>
		bool _hiding;
        
        Message _currentMessage;
        List<Message> _messages;
        UIAnimationAlpha _anim;

        public void Show(string text)
		{
            Message message = new Message();
            message.message = text;
            message.lifeTime = 0f;
            message.priority = 0;
            // A lifetime of 0 means no timed hide, and the message stays actual forever.
            message.isActual = () => true;

			ShowMessage(message);
		}

		public void ShowLocalized(string messageId)
		{
            ShowLocalized(messageId, 0f, 0, () => true);
		}

		public void ShowLocalized(string messageId, float lifeTime)
		{
            ShowLocalized(messageId, lifeTime, 0);
		}

		public void ShowLocalized(string messageId, float lifeTime, int priority)
		{
			// The deadline uses real time since startup. For example, a lifeTime of 5 set at 100 s
			// stays actual until 105 s, and is also dropped from the queue if it is still waiting
			// then.
			float time = Env.realTime.SinceStartup + lifeTime;
            ShowLocalized(messageId, lifeTime, priority, () => Env.realTime.SinceStartup < time);
		}

        public void ShowLocalized(string messageId, float lifeTime, int priority, Func<bool> isActual)
        {
            Message message = CreateMessage(messageId, lifeTime, priority, isActual);
            ShowMessage(message);
        }

		public void SetShift(bool shift)
		{
			_useShiftOnNextShow = shift;
		}

		public void Hide()
		{
			// Zeroing the countdown stops Update from calling Hide a second time.
			_secondsToHide = 0f;
			StartHideSequence();
		}
		
		public void HideImmediate()
		{
            // The queue is left alone here. Clear is the call that also empties it.
            _currentMessage = null;
			_secondsToHide = 0f;
            _anim.Pause();
			gameObject.SetActive(false);
		}

        public void Clear()
        {
            _messages.Clear();
            HideImmediate();
        }
        
        protected virtual void Awake()
		{
            _messages = new List<Message>();
			// Both components are added if they are missing. Alpha starts at 0 so the first show
			// fades in from invisible.
			_widget = gameObject.AddMissingComponent<UIWidget>();
            _anim = gameObject.AddMissingComponent<UIAnimationAlpha>();
            _widget.alpha = 0f;
			_initialPosition = transform.localPosition;
			GameMessenger.Get<MessageShowHUDMessage>().Subscribe(this);
			HideImmediate();
		}

        protected virtual void Update()
		{
			if (_secondsToHide > 0f)
			{
				// Counts down with scaled frame time, while ShowLocalized deadlines use real time.
				_secondsToHide -= Time.deltaTime;
				if (_secondsToHide <= 0f)
				{
					Hide();
				}
			}

            if (_currentMessage != null && !_hiding && !_currentMessage.isActual())
            {
                Hide();
            }
		}

        protected virtual void OnDestroy()
		{
			GameMessenger.Get<MessageShowHUDMessage>().Unsubscribe(this);
		}
		
		public void Activate()
		{
		}
		
		public void Deactivate()
		{
		}
		
		public void OnShowHUDMessage(Message message)
		{
			ShowMessage(message);
		}
		
		public void OnShowAnimationCompleted()
		{
		}
		
		public void OnHideAnimationCompleted()
		{
			// Runs the callback of the message that just faded out, before the next one replaces
			// it.
			if (_currentMessage != null && _currentMessage.onFinished != null)
			{
				_currentMessage.onFinished();
			}
			
			Message nextMessage = GetNextMessageByPriority();
			if (nextMessage != null)
			{
                _currentMessage = null; // don't play hide sequence, because we are here from it
				ShowMessage(nextMessage);
			} 
			else
			{
				HideImmediate();
			}
		}

        /// <summary>
        /// Subclasses can override this to drop every incoming message.
        /// </summary>
        protected virtual bool MessagesEnabled
		{
			get { return true; }
		}

        protected virtual void AssignTextToLabel(LabelLocalization label, string text)
        {
            UIAnimationPresets.SetTextAndAnimate(label, text, 1f, 0f, 0.5f);
        }

        void ShowMessage(Message message)
		{
            if (!MessagesEnabled)
                return;

            // With nothing shown, the message becomes current at once. The text check below then
            // matches it and just sets its lifetime countdown.
            if (_currentMessage == null)
            {
                StartShowSequence(message);
            }

            // Same text as the one on screen: the new request replaces the current message and
            // restarts the countdown, with no second fade.
            if (_currentMessage.message == message.message)
            {
                _currentMessage = message;
                _secondsToHide = _currentMessage.lifeTime;
            }
            else
            {
                // Different text: any queued entry with the same text is replaced. An equal or
                // higher priority fades out the current message. For example, against current
                // priority 1, a new 1 triggers Hide and a new 0 waits in the queue.
                _messages.RemoveAll((m) => m.message == message.message);
                _messages.Add(message);
                if (message.priority >= _currentMessage.priority)
                {
                    Hide();
                }
            }
		}
		
		Message GetNextMessageByPriority()
		{
            // Expired entries are discarded before choosing, so they never show.
            _messages.RemoveAll((m) => !m.isActual());

            Message nextMessage = null;
            
            if (_messages.Count > 0)
            {
                nextMessage = _messages[0];
                // Picks the highest priority value. On ties, the earliest queued entry wins.
                for (int i = 1; i < _messages.Count; ++i)
                {
                    if (nextMessage.priority < _messages[i].priority)
                    {
                        nextMessage = _messages[i];
                    }
                }
                // Message does not override equality, so Remove takes out just this instance.
                _messages.Remove(nextMessage);
			}

            return nextMessage;
		}

        Message CreateMessage(string messageId, float lifeTime, int priority, Func<bool> isActual)
        {
            Message message = new Message();
            // Text is resolved when the message is created, so deduplication compares the
            // localized strings.
            message.message = Strings.GetString(messageId);
			message.lifeTime = lifeTime;
			message.priority = priority;
            message.isActual = isActual;

            return message;
        }

        void StartShowSequence(Message message)
        {
            _currentMessage = message;
            _hiding = false;

            AssignTextToLabel(Label, _currentMessage.message);

            // The flag is not reset after use, so the shift keeps applying until SetShift(false).
            if (_useShiftOnNextShow)
            {
                transform.localPosition = _initialPosition + PositionShift;
            }
            else
            {
                transform.localPosition = _initialPosition;
            }
            gameObject.SetActive(true);
            // Fades from the widget's current alpha, so a show that interrupts a fade-out
            // continues from partial opacity.
            _anim.Setup(_widget.alpha, 1f, 0f, 0.3f, Interpolators.EasingType.Linear);
            _anim.Play(OnShowAnimationCompleted);
        }

        void StartHideSequence()
        {
            _hiding = true;
            _anim.Setup(_widget.alpha, 0f, 0f, 0.3f, Interpolators.EasingType.Linear);
            _anim.Play(OnHideAnimationCompleted);
        }
    }
}
