/*
 * Moves a selection crosshair toward a mission plate's local position with a spring and grows it
 * while far away. It also sizes four line sprites to reach the edges of an area that CampaignMap
 * supplies. IsTargetSelected becomes true once the crosshair is within one unit of its target, and
 * from then on it stops moving. A null or hidden plate parks the target at 10000, 10000.
 */
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CampaignSelection : MonoBehaviourExt
    {
        public UISprite Left;
        public UISprite Right;
        public UISprite Top;
        public UISprite Bottom;
        public UISprite Circle0;
        public UISprite Circle1;
        public UISprite Circle2;

        public float Damping = 10;
        private MissionNodePlate _targetPlate;
        private Vector3 _targetPos;

        public bool IsTargetSelected
        {
            get; private set;
        }

        public void SetLinesSizes(Vector2 sizes)
        {
            if (Left != null)
            {
                // Each line runs from this position to an area edge: width 2000 with x at 100
                // gives Left 1100 and Right 900; Top and Bottom take their width from y.
                Left.width = Mathf.CeilToInt(sizes.x / 2.0f + transform.localPosition.x);
                Right.width = Mathf.CeilToInt(sizes.x / 2.0f - transform.localPosition.x);
                Top.width = Mathf.CeilToInt(sizes.y / 2.0f - transform.localPosition.y);
                Bottom.width = Mathf.CeilToInt(sizes.y / 2.0f + transform.localPosition.y);
            }
        }

        public void SetTarget(MissionNodePlate plate)
        {
            // Cleared here and recomputed by Update on the next frame.
            IsTargetSelected = false;

            _targetPlate = plate;
            _targetPos = _targetPlate != null && _targetPlate.IsShown ? _targetPlate.transform.localPosition : new Vector3(10000, 10000, 0);
        }

        public void ToggleFullMode(bool enable)
        {
            // No-op when the mode is unchanged; otherwise the circles fade toward 1 or 0 over 0.5
            // s.
            if (_fullMode == enable)
            {
                return;
            }

            _fullMode = enable;

            Circle1.gameObject.AddMissingComponent<UIAnimationAlpha>().Setup(Circle1.alpha, enable ? 1 : 0, 0, 0.5f, EasingType.Linear).Play();
            Circle2.gameObject.AddMissingComponent<UIAnimationAlpha>().Setup(Circle1.alpha, enable ? 1 : 0, 0, 0.5f, EasingType.Linear).Play();
        }

        private float _targetScale = 1f;
        private bool _fullMode = true;

        public void SetTargetScale(float scale)
        {
            _targetScale = scale;
        }

        private void Awake()
        {
            SetTarget(null);
        }

        private void Update()
        {
            var currentPos = transform.localPosition;

            var dist = Vector3.Distance(currentPos, _targetPos);
            // Within one unit counts as arrived, and movement stops.
            IsTargetSelected = dist < 1f;

            if (!IsTargetSelected)
            {
                // Lerp clamps, so the target scale is 1 at distance 0, 1.4 at 500 and 1.8 from
                // 1000 on.
                SetTargetScale(Mathf.Lerp(1f, 1.8f, dist / 1000));
            }

            if (!IsTargetSelected)
            {
                transform.localPosition = NGUIMath.SpringLerp(currentPos, _targetPos, Damping, RealTime.deltaTime);
            }

            // Scale keeps easing toward the target at ten times frame time even after arrival.
            transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(_targetScale, _targetScale, _targetScale), RealTime.deltaTime * 10f);
        }
    }
}
