/*
 * Base for a timed view transition that plays one camera animation state forward or in reverse
 * while a subclass fires timed steps. Init binds the animation and the delays once, OnEnable(dir,
 * callback) starts a run, and Update must then be called every frame. A run finishes when the
 * animation has stopped and the subclass reports done; at that point OnDisable and the callback
 * each run once.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class ViewTransition
    {
        /// <summary>
        /// Speed multiplier used for snapping, e.g. a 1 s clip finishes in 0.01 s.
        /// </summary>
        private const float IMMEDIATELY_PARAM_TRANSITION_SPEED = 100.0f;
        
        protected TransitionDirection _direction;
        protected System.Action<TransitionDirection> _animFinishedCallback;
        protected System.Action<bool> _playerVisibilityCallback;

        protected AnimationState _animState;
        protected Animation _anim;
        protected float _timePassed;
        protected float _animDelay;
        protected float _animDelayForward;
        protected float _animDelayBackward;
        protected bool _animationStarted;

        protected abstract void OnEnable();
        protected abstract void OnDisable();
        protected abstract void OnSetImmediately();
        protected abstract void OnUpdate();
        public abstract float GetFirstViewStateProgress();
        protected abstract bool IsFinished();
        public abstract ViewType GetTargetView();

        public virtual void Init(AnimationState animState, 
                                 Animation anim, 
                                 float animDelayForward,
                                 float animDelayBackward,
                                 System.Action<bool> playerVisibilityCallback)
        {
            _animDelayForward = animDelayForward;
            _animDelayBackward = animDelayBackward;
            _playerVisibilityCallback = playerVisibilityCallback;
            _anim = anim;
            _animState = animState;
        }

        /// <summary>
        /// Resets the clock and picks the animation delay for the direction before calling the
        /// subclass hook, so subclasses already see the new direction.
        /// </summary>
        public void OnEnable(TransitionDirection dir, System.Action<TransitionDirection> animFinishedCallback)
        {
            _animFinishedCallback = animFinishedCallback;
            _direction = dir;
            _timePassed = 0.0f;
            _animationStarted = false;
            if (dir == TransitionDirection.Forward)
            {
                _animDelay = _animDelayForward;
            }
            else
            {
                _animDelay = _animDelayBackward;
            }
            OnEnable();
        }

        public void Disable()
        {
            OnDisable();
        }

        /// <summary>
        /// If the state is not playing, it starts at the end that matches the direction, 0 for
        /// Forward and 1 for Backward. If it is still playing, as in a reversal part-way through,
        /// it keeps its position and only the sign of the speed flips.
        /// </summary>
        private void StartAnimation()
        {
            if (_animState.enabled == false)
            {
                _anim.Play(_animState.name);
                if (_direction == TransitionDirection.Forward)
                {
                    _animState.normalizedTime = 0.0f;
                }
                else
                {
                    _animState.normalizedTime = 1.0f;
                }
            }
            if (_direction == TransitionDirection.Forward)
            {
                _animState.speed = 1.0f;
            }
            else
            {
                _animState.speed = -1.0f;
            }
            _animationStarted = true;
        }

        /// <summary>
        /// Stopping first makes StartAnimation restart from the start point for the direction, and
        /// the hook runs last so the subclass marks its steps done after OnEnable has cleared them.
        /// </summary>
        public void SetImmediately(TransitionDirection dir, System.Action<TransitionDirection> animFinishedCallback)
        {
            _anim.Stop();
            OnEnable(dir, animFinishedCallback);
            StartAnimation();
            _animState.speed *= IMMEDIATELY_PARAM_TRANSITION_SPEED;
            OnSetImmediately();
        }

        public void Update()
        {
            // The delay is checked before time is added, so with a delay of 0 the animation starts
            // on the second Update.
            if (_timePassed > _animDelay && _animationStarted == false)
            {
                StartAnimation();
            }

            _timePassed += Time.deltaTime;

            if (Finished() == false)
            {
                OnUpdate();
            }
            else if (_animFinishedCallback != null)
            {
                // Clearing the callback afterwards keeps OnDisable and the callback from running
                // again on later Updates.
                OnDisable();
                _animFinishedCallback(_direction);
                _animFinishedCallback = null;
            }
        }

        private bool Finished()
        {
            return _animationStarted && _animState.enabled == false && IsFinished();
        }
    }
}
