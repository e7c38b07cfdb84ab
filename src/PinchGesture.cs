/*
 * Reports a two-finger pinch through three callbacks, polling touches on enable and in every
 * LateUpdate. Two touches start the gesture or, once it has started, report a per-frame distance
 * change. Lifting all fingers stops it.
 */
using System;
using UnityEngine;

public class PinchGesture : MonoBehaviour
{
    public Action started;
    public Action<float> valueChanged;
    public Action stopped;

    private bool _started;
    /// <summary>
    /// Set whenever the touch count is neither two nor a stop, so returning to two touches fires
    /// started again instead of a value. Touch counts 2, 2, 1, 2, 0 give started, valueChanged,
    /// nothing, started, stopped.
    /// </summary>
    private bool _restart;

    public bool isStarted
    {
        get { return _started; }
    }

    void OnEnable()
    {
        HandleTouch();
    }

    void OnDisable()
    {
        // Ends an active gesture so listeners still receive stopped.
        if (_started) LangUtils.InvokeEvent(stopped);
        _started = false;
    }

    void LateUpdate()
    {
        HandleTouch();
    }

    void HandleTouch()
    {
        if (Input.touchCount == 2)
        {
            if(_started && !_restart) LangUtils.InvokeEvent(valueChanged, GetDelta());
            else
            {
                _started = true;
                _restart = false;
                LangUtils.InvokeEvent(started);
            }
        }
        else if (_started && Input.touchCount == 0)
        {
            _started = false;
            LangUtils.InvokeEvent(stopped);
        }
        else
        {
            _restart = true;
        }
    }

    private Vector2 NormalizePosition(Vector2 pos)
    {
        return new Vector2(pos.x / Screen.width, pos.y / Screen.height);
    }

    private Vector3 NormalizePosition(Vector3 pos)
    {
        return new Vector3(pos.x / Screen.width, pos.y / Screen.height);
    }

    /// <summary>
    /// Works on positions divided by screen size, so the value does not depend on resolution. It
    /// returns the separation computed with each touch's deltaPosition added, minus the current
    /// separation.
    /// </summary>
    float GetDelta()
    {
        Touch touch1 = Input.GetTouch(0);
        Touch touch2 = Input.GetTouch(1);
        Vector2 touch11OldPos = NormalizePosition(touch1.position + touch1.deltaPosition);
        Vector2 touch11OldDif = NormalizePosition(touch2.position + touch2.deltaPosition) - touch11OldPos;
        float touch11Old = touch11OldDif.magnitude;
        float touch11New = (NormalizePosition(touch2.position) - NormalizePosition(touch1.position)).magnitude;

        return (touch11New - touch11Old) * -1;
    }
}
