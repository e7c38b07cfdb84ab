using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Interpolation helpers for the camera sequences: a float that moves to a target over a time,
    /// a clamped linear remap, easing and frame-rate independent smoothing.
    /// </summary>
    public static class MathUtil
    {
        public enum EInterpType
        {
            INTERP_TYPE_LINEAR,
            INTERP_TYPE_EASE_BETWEEN
        }

        /// <summary>
        /// A value that moves from where it is to a target over a duration, advanced by Update.
        /// </summary>
        public class InterpFloat
        {
            private float _value;
            private float _from;
            private float _to;
            private float _duration;
            private float _elapsed;
            private EInterpType _type;

            public InterpFloat() : this(0) { }

            public InterpFloat(float value)
            {
                Set(value);
            }

            public void Set(float value)
            {
                _value = _from = _to = value;
                _duration = _elapsed = 0;
            }

            public void InterpTo(float target, float duration, EInterpType type = EInterpType.INTERP_TYPE_LINEAR)
            {
                _from = _value;
                _to = target;
                _duration = duration;
                _elapsed = 0;
                _type = type;
                if (duration <= 0)
                    _value = target;
            }

            public void Update(float deltaTime)
            {
                if (IsDone())
                    return;
                _elapsed += deltaTime;
                float t = Mathf.Clamp01(_elapsed / _duration);
                if (_type == EInterpType.INTERP_TYPE_EASE_BETWEEN)
                    t = EaseBetween(t);
                _value = Mathf.Lerp(_from, _to, t);
            }

            public bool IsDone()
            {
                return _elapsed >= _duration;
            }

            public float Get()
            {
                return _value;
            }

            public static implicit operator float(InterpFloat interp)
            {
                return interp.Get();
            }
        }

        /// <summary>Maps value from [inMin, inMax] onto [outMin, outMax], clamped at both ends.</summary>
        public static float ClampScale(float value, float inMin, float inMax, float outMin, float outMax)
        {
            if (Mathf.Approximately(inMin, inMax))
                return value < inMin ? outMin : outMax;
            return Mathf.Lerp(outMin, outMax, Mathf.Clamp01((value - inMin) / (inMax - inMin)));
        }

        /// <summary>Eases out of the start: slow at 0, full speed at 1 (t clamped to [0, 1]).</summary>
        public static float EaseFrom(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t;
        }

        /// <summary>Slow at both ends (smoothstep).</summary>
        public static float EaseBetween(float t)
        {
            t = Mathf.Clamp01(t);
            return t * t * (3 - 2 * t);
        }

        /// <summary>Moves current toward target at speed per second, the same whatever the frame rate.</summary>
        public static Vector3 SmoothTo(Vector3 current, Vector3 target, float speed, float deltaTime)
        {
            return Vector3.Lerp(current, target, 1 - Mathf.Exp(-speed * deltaTime));
        }
    }
}
