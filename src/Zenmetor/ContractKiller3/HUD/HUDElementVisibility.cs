/*
 * Shows or hides a UI element through its UIRect alpha and its GameObject active flag, either at
 * once or by fading over FadeTime seconds. A four-state status drives it: SetStatus moves between
 * states, and Update changes the alpha while Appearing or Disappearing. Once the alpha reaches 1
 * or 0, Update switches to Visible or Invisible. Start applies InitialStatus, and Awake must cache
 * the UIRect before any write to Alpha.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    [RequireComponent(typeof(UIRect))]
    public class HUDElementVisibility : MonoBehaviour
    {
        private UIRect _uiRect;
        private float _alpha;

        public float FadeTime = 0.5f;
        public VisibilityStatus InitialStatus = VisibilityStatus.Visible;

        public VisibilityStatus Status { get; private set; }

        /// <summary>
        /// Every write goes straight to the UIRect, so the cached _alpha and the displayed alpha
        /// stay equal.
        /// </summary>
        private float Alpha
        {
            get { return _alpha; }
            set
            {
                _alpha = value;
                _uiRect.alpha = _alpha;
            }
        }

        /// <summary>
        /// This is an instant switch that leaves Status alone. A status of Appearing or
        /// Disappearing survives, and its fade goes on in Update once the object is active again.
        /// </summary>
        public void SetVisibility(bool visible)
        {
            Alpha = visible ? 1 : 0;
            gameObject.SetActive(visible);
        }

        /// <summary>
        /// A fade starts only when the element is not already at the target end state. Repeating
        /// the call during a fade keeps the current alpha and carries on from it.
        /// </summary>
        public void SetVisibilityViaAlpha(bool visible)
        {
            if (visible)
            {
                if (Status != VisibilityStatus.Visible)
                    SetStatus(VisibilityStatus.Appearing);
            }
            else
            {
                if (Status != VisibilityStatus.Invisible)
                    SetStatus(VisibilityStatus.Disappearing);
            }
        }

        public void SetStatus(VisibilityStatus status)
        {
            // With a FadeTime of zero, a fade request jumps straight to Visible or Invisible, so
            // Update runs no fade step.
            if (FadeTime == 0)
            {
                switch (status)
                {
                    case VisibilityStatus.Appearing:
                        SetStatus(VisibilityStatus.Visible);
                        return;
                    case VisibilityStatus.Disappearing:
                        SetStatus(VisibilityStatus.Invisible);
                        return;
                }
            }

            Status = status;

            switch (Status)
            {
                // The fading states only make sure the object is active so that Update runs. The
                // fade starts from the current alpha, not from 0 or 1.
                case VisibilityStatus.Appearing:
                    gameObject.SetActive(true);
                    break;
                case VisibilityStatus.Disappearing:
                    gameObject.SetActive(true);
                    break;
                case VisibilityStatus.Visible:
                    Alpha = 1;
                    gameObject.SetActive(true);
                    break;
                case VisibilityStatus.Invisible:
                    Alpha = 0;
                    gameObject.SetActive(false);
                    break;
            }
        }

        void Awake()
        {
            _uiRect = GetComponent<UIRect>();
        }

        void Start()
        {
            SetStatus(InitialStatus);
        }

        void Update()
        {
            float delta = Env.realTime.Delta;

            switch (Status)
            {
                case VisibilityStatus.Appearing:
                    // With FadeTime 0.5, a 0.1 s realtime frame adds 0.2 alpha, so a fade from 0
                    // reaches 1 after five such frames.
                    Alpha += delta / FadeTime;
                    if (Alpha >= 1)
                        SetStatus(VisibilityStatus.Visible);
                    break;
                case VisibilityStatus.Disappearing:
                    Alpha -= delta / FadeTime;
                    if (Alpha <= 0)
                        SetStatus(VisibilityStatus.Invisible);
                    break;
            }
        }

        public enum VisibilityStatus
        {
            Appearing,
            Disappearing,
            Visible,
            Invisible
        }
    }
}
