using System;
using Zenmetor.ContractKiller3.HUD;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// The fade of a cutscene: Fade goes to black (or back to clear) over a time in real seconds and
    /// then calls its handler; a colour overlay can be held over it. The screen overlay itself is
    /// FadeToBlack's, when the scene has one.
    /// </summary>
    public class CutsceneFadeController : MonoBehaviour
    {
        private const float DEFAULT_FADE_TIME = 1.0f;

        private Action _onFaded;
        private float _timeLeft;
        private bool _fading;
        private float _speed;

        public float alpha { get; private set; }
        public Color fadeColor { get; private set; }
        public bool isFadingWithColor { get; private set; }

        /// <summary>
        /// toBlack: darkens from clear to opaque, else clears; onFaded (may be null) once done.
        /// A new Fade replaces the one in progress, whose handler is dropped.
        /// </summary>
        public void Fade(Action onFaded, bool toBlack = true, float fadeTime = DEFAULT_FADE_TIME)
        {
            _onFaded = onFaded;
            _timeLeft = fadeTime;
            _fading = true;
            alpha = toBlack ? 0f : 1f;
            _speed = (toBlack ? 1f : -1f) / Mathf.Max(fadeTime, 0.0001f);

            if (FadeToBlack.Instance != null)
            {
                if (toBlack)
                    FadeToBlack.Instance.FadeIn(Mathf.Max(fadeTime, 0.0001f));
                else
                    FadeToBlack.Instance.FadeOut(Mathf.Max(fadeTime, 0.0001f));
            }

            if (fadeTime <= 0)
                Finish();
        }

        /// <summary>Holds colour (its alpha as the opacity) over the screen until StopFadeWithColor.</summary>
        public void PlayFadeWithColor(Color color)
        {
            fadeColor = color;
            isFadingWithColor = true;
        }

        public void StopFadeWithColor()
        {
            isFadingWithColor = false;
        }

        private void Update()
        {
            if (!_fading)
                return;

            var delta = Env.realTime.Delta;
            alpha = Mathf.Clamp01(alpha + _speed * delta);
            _timeLeft -= delta;
            if (_timeLeft <= 0)
                Finish();
        }

        private void Finish()
        {
            _fading = false;
            alpha = _speed > 0 ? 1f : 0f;
            // Cleared first: the handler may start the next fade.
            var onFaded = _onFaded;
            _onFaded = null;
            if (onFaded != null) onFaded();
        }
    }
}
