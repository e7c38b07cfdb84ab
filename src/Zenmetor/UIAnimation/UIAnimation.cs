/*
 * Base component for time-driven tweens: subclasses apply an eased factor in OnUpdate, while this
 * class handles delays, frame skipping, reversing, ping-pong, looping, speed and callbacks. A play
 * call goes through PlayImpl, which resets the run state, enables the component and applies the
 * starting pose. Update then burns the pre-start delay, fires onBeforeStart, skips frames, burns
 * the post-start delay, fires onAfterStart, advances time and maps it through GetFactor. Once time
 * passes duration, StopImpl applies the final pose, disables the component, runs onFinish and
 * optional self-destruction, and Update then fires onComplete. Setters return the instance so
 * calls can be chained.
 */
using System;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    public abstract class UIAnimation : MonoBehaviour
    {
        public string id;
        public float duration = 1f;
        public bool playOnStart;
        public float delayBeforeStart;
        public float delayAfterStart;
        public bool destroyOnFinish;
        /// <summary>
        /// GetFactor applies this curve after the easing interpolator; the default runs from (0,0)
        /// to (1,1), and a null curve skips the remap.
        /// </summary>
        public AnimationCurve animationCurve = new AnimationCurve(new Keyframe[2]
        {
          new Keyframe(0.0f, 0.0f, 0.0f, 1f),
          new Keyframe(1f, 1f, 1f, 0.0f)
        });
        public Action onBeforeStart;
        public Action onAfterStart;
        public Action onFinish;
        public Action onComplete;
        public Interpolators.EasingType easingType;
        public bool ignoreTimeScale = true;

        /// <summary>
        /// Copied into the run state on each play; it is the number of frames after the pre-start
        /// delay during which time does not advance.
        /// </summary>
        [NonSerialized]
        public int skipFramesAfterStart = 0;
        public bool pingPong;
        public bool looped;

        /// <summary>
        /// Used only when looped: a negative value loops without end, a positive one is counted
        /// down on each wrap, and at 0 the next overshoot finishes the run.
        /// </summary>
        [NonSerialized]
        public int loopsCount = -1;
        private float _speed = 1f;

        public int lod;
        /// <summary>
        /// Static, so it is shared by all animations; PlayImpl stops any animation whose lod
        /// exceeds it as soon as it starts.
        /// </summary>
        public static int maximumLod = int.MaxValue;

        private float _factor;
        private float _time;
        /// <summary>
        /// The underscored fields below are per-run copies of the public settings, so a running
        /// animation can consume them without altering its configuration.
        /// </summary>
        private float _delayBeforeStart;
        private float _delayAfterStart;
        private int _skipFramesAfterStart;
        private bool _isPlaying;
        private bool _beforeStartNotified;
        private bool _afterStartNotified;
        private bool _backwards;
        private Interpolators.Interpolator _interpolator;
        private Interpolators.EasingType _easingTypeCached;

        public float totalDuration
        {
            get
            {
                return delayBeforeStart + delayAfterStart + duration;
            }
        }

        public float factor
        {
            get
            {
                return _factor;
            }
        }

        /// <summary>
        /// Whether the animation has run its course (or was never started).
        /// </summary>
        public bool IsFinished()
        {
            return !isPlaying;
        }

        /// <summary>
        /// Reading also checks enabled, so a component disabled from outside counts as not playing;
        /// writing ties enabled to the flag, so Unity calls Update only while playing.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                return _isPlaying && enabled;
            }
            protected set
            {
                enabled = _isPlaying = value;
            }
        }

        protected abstract void OnUpdate(float factor);

        /// <summary>
        /// The interpolator is cached and rebuilt only when easingType differs from the type it was
        /// built for.
        /// </summary>
        private Interpolators.Interpolator GetInterpolator()
        {
            if (_interpolator == null || _easingTypeCached != easingType)
            {
                _interpolator = Interpolators.GetInterpolator(easingType);
                _easingTypeCached = easingType;
            }
            return _interpolator;
        }

        public UIAnimation Setup(float delayAfterStart_, float duration_, Interpolators.EasingType easingType_)
        {
            delayAfterStart = delayAfterStart_;
            duration = duration_;
            easingType = easingType_;
            return this;
        }

        public UIAnimation SetDelayBeforeStart(float delayBeforeStart)
        {
            this.delayBeforeStart = delayBeforeStart;
            return this;
        }

        public UIAnimation SetOnFinish(Action onFinish)
        {
            this.onFinish = onFinish;
            return this;
        }

        public UIAnimation SetSkipFrame(int skipFrame)
        {
            skipFramesAfterStart = skipFrame;
            return this;
        }

        public UIAnimation SetLoopParameters(bool pingPong = false, bool isLooped = false)
        {
            this.pingPong = pingPong;
            this.looped = isLooped;
            return this;
        }

        public UIAnimation SetLOD(int lod)
        {
            this.lod = lod;
            return this;
        }

        private void Awake()
        {
            // Keeps an animation that will not autoplay from receiving Update calls, unless a play
            // is already underway.
            if (!playOnStart && !isPlaying)
            {
                enabled = false;
            }
        }

        private void Start()
        {
            if (playOnStart)
            {
                Play();
            }
        }

        /// <summary>
        /// loopsCount and looped are set even when the animation is already playing and the play
        /// call itself is ignored.
        /// </summary>
        public UIAnimation Play(int loopsCount)
        {
            this.loopsCount = loopsCount;
            looped = true;
            return Play();
        }

        public UIAnimation Play(Action onFinish)
        {
            SetOnFinish(onFinish);
            Play();
            return this;
        }

        public UIAnimation Play()
        {
            if (isPlaying)
            {
                return this;
            }
            _backwards = false;
            PlayImpl();
            return this;
        }

        public UIAnimation ForcePlay()
        {
            // Clearing destroyOnFinish keeps the Stop below from destroying this component before
            // it restarts.
            destroyOnFinish = false;
            Stop();
            Play();
            return this;
        }

        public UIAnimation ForcePlay(Action onFinish)
        {
            destroyOnFinish = false;
            // Clearing onFinish before Stop keeps the previous run's callback from firing; the new
            // callback is installed only afterwards.
            SetOnFinish(null);
            Stop();
            SetOnFinish(onFinish);
            Play();
            return this;
        }

        public UIAnimation PlayBackwards()
        {
            if (isPlaying)
            {
                return this;
            }
            _backwards = true;
            PlayImpl();
            return this;
        }

        public UIAnimation ForcePlayBackwards()
        {
            destroyOnFinish = false;
            Stop();
            PlayBackwards();
            return this;
        }

        public UIAnimation ForcePlayBackwards(Action onFinish)
        {
            destroyOnFinish = false;
            SetOnFinish(null);
            Stop();
            SetOnFinish(onFinish);
            PlayBackwards();
            return this;
        }

        /// <summary>
        /// isPlaying is set before OnPlay so subclasses see a running animation. If lod is over the
        /// limit, Stop immediately applies the final pose and fires onFinish; otherwise the start
        /// pose (or the end pose when backwards) is applied at once, so it shows during any delays.
        /// </summary>
        private void PlayImpl()
        {
            _afterStartNotified = false;
            _beforeStartNotified = false;
            isPlaying = true;
            _time = 0.0f;
            _delayBeforeStart = delayBeforeStart;
            _delayAfterStart = delayAfterStart;
            _skipFramesAfterStart = skipFramesAfterStart;
            OnPlay();
            if (lod > maximumLod)
                Stop();
            else if (!_backwards)
                SetFirstFrame();
            else
                SetLastFrame();
        }

        public UIAnimation Stop()
        {
            // Checks the raw flag, so an animation disabled from outside is still finished; a
            // paused one is not, because Pause clears the flag.
            if (_isPlaying)
            {
                StopImpl();
            }
            return this;
        }

        /// <summary>
        /// Keeps _time and the delays, so Resume continues from the same point; Stop does nothing
        /// while paused.
        /// </summary>
        public UIAnimation Pause()
        {
            isPlaying = false;
            return this;
        }

        public UIAnimation Resume()
        {
            isPlaying = true;
            return this;
        }

        public UIAnimation SetFirstFrame()
        {
            // The direction is forced forward for this one evaluation, so the pose is the true
            // start no matter which way the animation plays.
            bool wasBackwards = _backwards;
            _backwards = false;
            OnPlay();
            OnUpdate(GetFactor(0.0f));
            _backwards = wasBackwards;
            return this;
        }

        public UIAnimation SetLastFrame()
        {
            bool wasBackwards = _backwards;
            _backwards = false;
            OnPlay();
            OnUpdate(GetFactor(duration));
            _backwards = wasBackwards;
            return this;
        }

        private void StopImpl()
        {
            // With _backwards set, GetFactor(duration) evaluates time 0, so a reversed run ends on
            // the start pose; with pingPong, either direction also ends at time 0.
            OnUpdate(GetFactor(duration));
            isPlaying = false;
            OnStop();
            if (onFinish != null)
            {
                onFinish();
            }
            if (destroyOnFinish)
            {
                Destroy(this);
            }
        }

        protected virtual void OnPlay()
        {
        }

        protected virtual void OnStop()
        {
        }

        /// <summary>
        /// Reversing mirrors the time, and pingPong folds it so the tween goes out and back within
        /// duration. Example with duration 2 and time 0.5: backwards gives 1.5, and pingPong turns
        /// 1.5 into 2 - |2 - 3| = 1, the midpoint. The folded time is clamped to [0, duration]
        /// before easing to 0..1.
        /// </summary>
        public float GetFactor(float time)
        {
            if (_backwards)
            {
                time = duration - time;
            }
            if (pingPong)
            {
                time = duration - Mathf.Abs(duration - 2f * time);
            }
            float factor = GetInterpolator()(Mathf.Clamp(time, 0.0f, duration), 0.0f, 1f, duration);
            return animationCurve != null ? animationCurve.Evaluate(factor) : factor;
        }

        /// <summary>
        /// Multiplies every frame's delta, including during delays; it lasts across plays, and 0
        /// freezes the animation.
        /// </summary>
        public void SetupSpeed(float speed)
        {
            _speed = speed;
        }

        protected virtual void Update()
        {
            if (!isPlaying)
            {
                enabled = false;
            }
            else
            {
                // Unscaled or scaled frame time is chosen by ignoreTimeScale, then scaled by
                // _speed.
                float deltaTime = _speed * (!ignoreTimeScale ? Time.deltaTime : RealTime.deltaTime);
                if (_delayBeforeStart > 0.0f)
                {
                    // The frame on which the pre-start delay runs out carries the leftover
                    // forward: a delay of 0.1 with a delta of 0.25 leaves -0.15, so 0.15 is used
                    // this frame.
                    _delayBeforeStart -= deltaTime;
                    if (_delayBeforeStart <= 0.0f)
                        deltaTime = -_delayBeforeStart;
                    else
                        deltaTime = 0.0f;
                }
                // Frames that add no time skip callbacks and OnUpdate but still reach the
                // completion check below.
                if (deltaTime > 0.0f)
                {
                    if (!_beforeStartNotified)
                    {
                        _beforeStartNotified = true;
                        if (onBeforeStart != null)
                            onBeforeStart();
                    }
                    if (_skipFramesAfterStart > 0)
                    {
                        _skipFramesAfterStart--;
                        deltaTime = 0.0f;
                    }
                    else
                    {
                        // The post-start delay absorbs the whole delta; if it overshoots below
                        // zero, the overshoot is given back, so 0.1 left with a delta of 0.25
                        // yields a delta of 0.15.
                        if (_delayAfterStart > 0.0f)
                        {
                            _delayAfterStart -= deltaTime;
                            deltaTime = 0.0f;
                        }
                        if (_delayAfterStart < 0.0f)
                        {
                            deltaTime -= _delayAfterStart;
                            _delayAfterStart = 0.0f;
                        }
                    }
                    // onAfterStart fires on the first frame in which time actually advances, and
                    // only once per play, even across loops.
                    if (!_afterStartNotified && deltaTime > 0.0f)
                    {
                        _afterStartNotified = true;
                        if (onAfterStart != null)
                            onAfterStart();
                    }
                    _time += deltaTime;
                    // On a wrap, time restarts at 0 and the overshoot is deducted from the next
                    // post-start delay. With duration 1, time 1.2 and delayAfterStart 0.5, the
                    // next delay is 0.3; with no delay it becomes -0.2, and that time is added
                    // back on the next frame.
                    if (looped && loopsCount != 0 && _time > duration)
                    {
                        _delayAfterStart = delayAfterStart - (_time - duration);
                        _time = 0.0f;
                        if (loopsCount > 0)
                            loopsCount -= 1;
                    }
                    _factor = GetFactor(_time);
                    OnUpdate(_factor);
                }
                // The run finishes only once time is strictly past duration; onComplete fires only
                // on this natural end and never from Stop.
                if (!(_time > duration))
                    return;
                StopImpl();
                if (onComplete == null)
                    return;
                onComplete();
            }
        }
    }
}
