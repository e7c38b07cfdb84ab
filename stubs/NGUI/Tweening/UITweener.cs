// Stands in for NGUI (UITweener): see README.md.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a value from its start to its end over duration seconds, frame by frame on the player loop
/// (in real time unless ignoreTimeScale is off), after a delay. The way through is shaped by the
/// method and then by the animation curve. Style Once stops at the end and calls onFinished; Loop
/// starts over; PingPong turns back at each end.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;
    float mDirection = 1f;
    bool mStarted;
    float mDelayLeft;

    protected virtual void Update()
    {
        float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            return;
        }

        mFactor += duration > 0f ? mDirection * delta / duration : mDirection;
        if (style == Style.Loop && (mFactor > 1f || mFactor < 0f))
        {
            mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mDirection = -mDirection;
        }

        if (style == Style.Once && (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }
        Sample(mFactor, false);
    }

    /// <summary>Sets the value for a point of the tween (0 start, 1 end), shaped by the method and curve.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        if (method == Method.EaseIn) val = 1f - Mathf.Cos(val * Mathf.PI * 0.5f);
        else if (method == Method.EaseOut) val = Mathf.Sin(val * Mathf.PI * 0.5f);
        else if (method == Method.EaseInOut) val = (1f - Mathf.Cos(val * Mathf.PI)) * 0.5f;
        if (animationCurve != null) val = animationCurve.Evaluate(val);
        OnUpdate(val, isFinished);
    }

    /// <summary>Plays the tween toward its end (forward) or back toward its start.</summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        mStarted = false;
        enabled = true;
    }

    /// <summary>Sets the value for the shaped point of the tween.</summary>
    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>Starts a tween of type T on go from its start, playing once forward; added when go has none.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = NGUITools.AddMissingComponent<T>(go);
        comp.duration = duration;
        comp.delay = 0f;
        comp.style = Style.Once;
        comp.method = Method.Linear;
        comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.mStarted = false;
        comp.enabled = true;
        return comp;
    }
}
