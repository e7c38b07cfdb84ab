/*
 * Turns an EasingType into an easing function of (t, b, c, d), and every curve gives b at t = 0
 * and b + c at t = d. GetInterpolator falls back to Linear for any value the switch does not name,
 * including an out-of-range enum value. Each curve returns the end value b + c at once when d is
 * zero or negative.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    /// <summary>
    /// Easing curves for UI animations. An interpolator maps time t in [0, d] to a value that
    /// starts at b and changes by c.
    /// </summary>
    public static class Interpolators
    {
        public enum EasingType
        {
            Linear,
            CircularIn,
            CircularOut,
            ExponentialOut,
            SinusoidalInOut,
            BounceInOut
        }

        public delegate float Interpolator(float t, float b, float c, float d);

        public static Interpolator GetInterpolator(EasingType easingType)
        {
            switch (easingType)
            {
                case EasingType.CircularIn:
                    return CircularIn;
                case EasingType.CircularOut:
                    return CircularOut;
                case EasingType.ExponentialOut:
                    return ExponentialOut;
                case EasingType.SinusoidalInOut:
                    return SinusoidalInOut;
                case EasingType.BounceInOut:
                    return BounceInOut;
                default:
                    return Linear;
            }
        }

        private static float Linear(float t, float b, float c, float d)
        {
            // With b = 0, c = 10, d = 4 and t = 1, this gives 2.5.
            return d <= 0f ? b + c : c * t / d + b;
        }

        private static float CircularIn(float t, float b, float c, float d)
        {
            if (d <= 0f) return b + c;
            // t must stay within [0, d]; past it, 1 - t*t goes negative and the square root has no
            // real value.
            t /= d;
            return -c * (Mathf.Sqrt(1f - t * t) - 1f) + b;
        }

        private static float CircularOut(float t, float b, float c, float d)
        {
            if (d <= 0f) return b + c;
            t = t / d - 1f;
            return c * Mathf.Sqrt(1f - t * t) + b;
        }

        private static float ExponentialOut(float t, float b, float c, float d)
        {
            // The early return pins the end value, because at t = d the formula alone gives only c
            // * (1 - 1/1024) + b.
            if (d <= 0f || t >= d) return b + c;
            return c * (1f - Mathf.Pow(2f, -10f * t / d)) + b;
        }

        private static float SinusoidalInOut(float t, float b, float c, float d)
        {
            if (d <= 0f) return b + c;
            return -c / 2f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b;
        }

        private static float BounceInOut(float t, float b, float c, float d)
        {
            if (d <= 0f) return b + c;
            if (t < d / 2f)
            {
                // The first half plays BounceOut backwards at double speed over half of c. At t =
                // d/2 both branches give b + c/2, so the curve meets itself there.
                return (c - BounceOut(d - t * 2f, 0f, c, d)) * 0.5f + b;
            }
            return BounceOut(t * 2f - d, 0f, c, d) * 0.5f + c * 0.5f + b;
        }

        private static float BounceOut(float t, float b, float c, float d)
        {
            t /= d;
            // 7.5625 is 2.75 squared, so each parabola reaches c at the edges of its segment. At t
            // = d the last branch gives 7.5625 * (0.125/2.75)^2 + 0.984375 = 1, which is b + c.
            if (t < 1f / 2.75f)
            {
                return c * (7.5625f * t * t) + b;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return c * (7.5625f * t * t + 0.75f) + b;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return c * (7.5625f * t * t + 0.9375f) + b;
            }
            t -= 2.625f / 2.75f;
            return c * (7.5625f * t * t + 0.984375f) + b;
        }
    }
}
