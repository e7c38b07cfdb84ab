/*
 * Implements one pooled HUD message widget: a localized label, three animation groups for
 * appearing, moving and disappearing, and a realtime delay for waiting. Show, Move, Hide and Wait
 * each store one callback and start their animation or delay. That callback fires when the longest
 * animation in the group, or the delay, finishes. Start hooks up those completions, and Init must
 * run before Move because Init finds the absolute-move animation. Reset deactivates the object and
 * clears pending callbacks, so a pooled instance starts without stale ones.
 */
using System;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public class HUDKillInfoMessage : MonoBehaviour
    {
        public LabelLocalization Label;
        public UISprite Glow;
        public UIAnimationAutoPlay AppearAnimations;
        public UIAnimationAutoPlay DisappearAnimations;
        public UIAnimationAutoPlay MoveAnimations;

        private UILabel _label;

        private Action _onShowComplete;
        private Action _onMoveComplete;
        private Action _onHideComplete;
        private Action _onWaitComplete;
        private UIAnimationMoveAbsolute _move;
        private ActionDelayRealtimeSec _delay;

        #region MonoBehaviour

        void Awake()
        {
            // Label is the localization component, and the UILabel on the same object is needed
            // for the overflow setting below.
            _label = Label.gameObject.GetComponent<UILabel>();

            // Every fixed string this widget can show is appended to the cacher's additional text.
            Label.gameObject.GetComponent<LabelTextCacher>().AdditionalCacheText =
                Localization.Strings.GetString("LID_HEADSHOT")
                + Localization.Strings.GetString("LID_CRITICAL")
                + Localization.Strings.GetString("LID_MULTI_KILL")
                + Localization.Strings.GetString("LID_SUPPORT_DRONE_MINIGUN_SHOOTING")
                + Localization.Strings.GetString("LID_SUPPORT_DRONE_ROCKETLAUNCHER_SHOOTING")
                + Localization.Strings.GetString("LID_SUPPORT_DRONE_HEALGUN_SHOOTING")
                + Localization.Strings.GetString("LID_SUPPORT_DRONE_SHIELD_SHOOTING");

            // The label resizes to fit its text.
            _label.overflowMethod = UILabel.Overflow.ResizeFreely;

            // A new Move while a move is playing restarts the move group.
            MoveAnimations.restartIfPlaying = true;
        }

        void Start()
        {
            (AppearAnimations.collectedAnimations.GetLongest()).onComplete = OnAppearComplete;
            (MoveAnimations.collectedAnimations.GetLongest()).onComplete = OnMoveComplete;
            (DisappearAnimations.collectedAnimations.GetLongest()).onComplete = OnDisappearComplete;
        }

        #endregion

        #region public methods

        public bool IsAppearPlaying()
        {
            return AppearAnimations.IsPlaying();
        }

        public void Init(string msg)
        {
            gameObject.SetActive(true);
            Label.nonLocalizedText = msg;
            if (Glow != null) Glow.UpdateAnchors();

            // The move animation is found once and kept, so Init must run at least once before any
            // Move.
            if (_move == null)
            {
                _move =
                    MoveAnimations.collectedAnimations.Find(a => a is UIAnimationMoveAbsolute) as
                        UIAnimationMoveAbsolute;
            }
        }

        public void Reset()
        {
            // An instance that is already inactive is skipped, including its callbacks and
            // animations.
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                _onShowComplete = null;
                _onMoveComplete = null;
                _onHideComplete = null;
                _onWaitComplete = null;
                AppearAnimations.Stop();
                DisappearAnimations.Stop();
                MoveAnimations.Stop();
            }
        }

        public void Show(Action onComplete)
        {
            _onShowComplete = onComplete;
            AppearAnimations.Play();
        }


        public void Move(Transform to, Action onComplete)
        {
            // The target's world position is converted into the local space of the animated
            // transform's parent before the move is set up.
            Move(_move.cachedTransform.parent.InverseTransformPoint(to.position), onComplete);
        }

        public void Move(Vector2 to, Action onComplete)
        {
            // The callback is cleared before Play and set only after it, so nothing triggered
            // during Play reaches the new callback.
            _onMoveComplete = null;
            // Only the target changes; the delay, duration and easing keep the animation's own
            // settings.
            _move.Setup(to, _move.delayAfterStart, _move.duration, _move.easingType);
            MoveAnimations.Play();
            _onMoveComplete = onComplete;
        }

        public void Hide(Action onComplete)
        {
            _onHideComplete = onComplete;
            DisappearAnimations.Play();
        }

        public void Wait(float duration, Action onComplete)
        {
            // A running delay is terminated before a new one starts. _onWaitComplete is
            // overwritten in any case, so the newest callback is the one invoked.
            if (_delay != null)
            {
                _delay.TerminateIfRunning();
                _delay = null;
            }

            _onWaitComplete = onComplete;
            _delay = new ActionDelayRealtimeSec(duration);
            _delay.OnFinish += OnWaitComplete;
            _delay.Start();
        }

        #endregion

        #region private methods

        private void OnAppearComplete()
        {
            LangUtils.InvokeEvent(_onShowComplete);
        }

        private void OnMoveComplete()
        {
            LangUtils.InvokeEvent(_onMoveComplete);
        }

        private void OnDisappearComplete()
        {
            LangUtils.InvokeEvent(_onHideComplete);
        }

        private void OnWaitComplete(GameAction action)
        {
            LangUtils.InvokeEvent(_onWaitComplete);
        }

        #endregion
    }
}
