using System;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
    /// <summary>
    /// Ready-made animations of the menus: the tutorial's blinking highlight, counting and typing
    /// labels, a slider moving to its value, and a short shader blink.
    /// </summary>
    public static class UIAnimationPresets
    {
        private const float BlinkAlpha = 0.3f;
        private const float BlinkDuration = 0.5f;
        private const float DefaultDuration = 0.5f;

        /// <summary>
        /// The widget fades down and up again until StopTutorialBlinking.
        /// </summary>
        public static void StartTutorialBlinking(UIWidget widget)
        {
            if (widget == null) return;
            UIAnimationAlpha blink = NGUITools.AddMissingComponent<UIAnimationAlpha>(widget.gameObject);
            blink.Setup(1f, BlinkAlpha, 0f, BlinkDuration, Interpolators.EasingType.SinusoidalInOut);
            blink.pingPong = true;
            blink.looped = true;
            blink.ForcePlay();
        }

        public static void StartTutorialBlinking(UIPanel panel)
        {
            if (panel == null) return;
            UIAnimationAlphaPanel blink = NGUITools.AddMissingComponent<UIAnimationAlphaPanel>(panel.gameObject);
            blink.Setup(1f, BlinkAlpha, 0f, BlinkDuration, Interpolators.EasingType.SinusoidalInOut);
            blink.pingPong = true;
            blink.looped = true;
            blink.ForcePlay();
        }

        /// <summary>
        /// Stops the blinking; with restoreAlpha the widget is shown fully opaque again.
        /// </summary>
        public static void StopTutorialBlinking(UIWidget widget, bool restoreAlpha = false)
        {
            if (widget == null) return;
            UIAnimationAlpha blink = widget.GetComponent<UIAnimationAlpha>();
            if (blink != null) blink.Stop();
            if (restoreAlpha) widget.alpha = 1f;
        }

        public static void StopTutorialBlinking(UIPanel panel, bool restoreAlpha = false)
        {
            if (panel == null) return;
            UIAnimationAlphaPanel blink = panel.GetComponent<UIAnimationAlphaPanel>();
            if (blink != null) blink.Stop();
            if (restoreAlpha) panel.alpha = 1f;
        }

        /// <summary>
        /// Sets the text and types it out after the delay.
        /// </summary>
        public static UIAnimationTypingText SetTextAndAnimate(LabelLocalization label, string text, float speed = -1f,
            float delay = 0f, float duration = DefaultDuration)
        {
            label.nonLocalizedText = text;
            UIAnimationTypingText typing = NGUITools.AddMissingComponent<UIAnimationTypingText>(label.gameObject);
            typing.Setup(speed, delay, duration, Interpolators.EasingType.Linear);
            typing.ForcePlay();
            return typing;
        }

        public static UIAnimationCountText SetCountAndAnimate(this LabelLocalization label, float count, Func<float, string> formatter)
        {
            return SetCountAndAnimate(label, count, 0f, DefaultDuration, formatter);
        }

        public static UIAnimationCountText SetCountAndAnimate(LabelLocalization label, float count, float delay)
        {
            return SetCountAndAnimate(label, count, delay, DefaultDuration, null);
        }

        public static UIAnimationCountText SetCountAndAnimate(LabelLocalization label, float count, float delay, Func<float, string> formatter)
        {
            return SetCountAndAnimate(label, count, delay, DefaultDuration, formatter);
        }

        public static UIAnimationCountText SetCountAndAnimate(LabelLocalization label, float count, bool round, Func<float, string> formatter)
        {
            UIAnimationCountText counter = SetCountAndAnimate(label, count, 0f, DefaultDuration, formatter);
            counter.round = round;
            return counter;
        }

        /// <summary>
        /// The label counts from the value it shows to count; the first time, from zero.
        /// </summary>
        public static UIAnimationCountText SetCountAndAnimate(LabelLocalization label, float count, float delay, float duration,
            Func<float, string> formatter)
        {
            UIAnimationCountText counter = label.GetComponent<UIAnimationCountText>();
            float from = counter == null ? 0f : counter.to;
            if (counter == null) counter = label.gameObject.AddComponent<UIAnimationCountText>();
            counter.Setup(from, count, delay, duration, Interpolators.EasingType.CircularOut, formatter);
            counter.ForcePlay();
            return counter;
        }

        /// <summary>
        /// The slider moves from its value to the new one.
        /// </summary>
        public static void SetValueAndAnimate(this UISlider slider, float value, float delay = 0f, float duration = DefaultDuration)
        {
            UIAnimationCustomFieldFloat move = NGUITools.AddMissingComponent<UIAnimationCustomFieldFloat>(slider.gameObject);
            move.Setup(slider, "value", slider.value, value, delay, duration, Interpolators.EasingType.CircularOut);
            move.ForcePlay();
        }

        /// <summary>
        /// The slider's second value moves from where it is to the new one; the caller can wait
        /// for the returned animation to finish.
        /// </summary>
        public static UIAnimation SetValue2AndAnimate(UITwoValuesSlider slider, float value, float delay, float duration)
        {
            UIAnimationCustomFieldFloat move = NGUITools.AddMissingComponent<UIAnimationCustomFieldFloat>(slider.gameObject);
            move.Setup(slider, "value2", slider.value2, value, delay, duration, Interpolators.EasingType.CircularOut);
            move.ForcePlay();
            return move;
        }

        /// <summary>
        /// Sets the shader animation up as one short blink; the caller gives it its timing and
        /// plays it.
        /// </summary>
        public static T SetupPresetSmallBlink<T>(T animation) where T : UIAnimationShader
        {
            animation.pingPong = true;
            animation.looped = false;
            return animation;
        }
    }
}
