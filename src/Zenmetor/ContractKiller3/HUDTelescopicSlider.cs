/*
 * Drives the scope zoom slider. Init stores the FOV and multiplier ranges, finds the camera's zoom
 * FOV controller and scrolls the bar to its start. After that, each Update moves the element onto
 * a circle of the given radius at the bar's height and turns it toward the world origin. It then
 * converts the bar's scroll position into a 0-1 value, applies the interpolated FOV and shows the
 * rounded interpolated multiplier, playing a slide sound whenever that number changes.
 */
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class HUDTelescopicSlider : MonoBehaviour
    {
        public UIScrollView bar;
        public UILabel label;
        public LabelLocalization mulLabel;
        public UISprite sprite;
        public Transform centerObject;
        public float radius;

        private int _lastSoundSliderProgress;

        private float _minZoomFOV;
        private float _maxZoomFOV;

        private float _minZoomFOVMultiplier;
        private float _maxZoomFOVMultiplier;

        private bool _initialized = false;

        private PlayerCameraController _cameraController;
        private CameraZoomingFOVController _zoomingFOVController;

        public float currentFOV { get; private set; }

        public void Init(float minZoomFOV,float maxZoomFOV,float minZoomFOVMultiplier,float maxZoomFOVMultiplier)
        {
            _initialized = true;

            _minZoomFOV = minZoomFOV;
            _maxZoomFOV = maxZoomFOV;
            _minZoomFOVMultiplier = minZoomFOVMultiplier;
            _maxZoomFOVMultiplier = maxZoomFOVMultiplier;

            currentFOV = _minZoomFOV;

            _cameraController = GameplayController.PlayerController.PlayerCameraController;
            _zoomingFOVController = _cameraController.GetComponentInChildren<CameraZoomingFOVController>();

            mulLabel.nonLocalizedText = "x";

            ScrollToMin();
        }

        private void Update()
        {
            // Nothing runs before Init, because until then the ranges and the FOV controller are
            // unset.
            if (_initialized)
            {
                Vector2 minBorder = new Vector2(bar.panel.baseClipRegion.x, bar.panel.baseClipRegion.y);

                // The bar's height in local units is used as y on a circle, so x = sqrt(r^2 -
                // y^2); e.g. radius 100 and y 60 give x 80. The sign of the clip region's x picks
                // the side.
                float yPosition = Mathf.Abs(bar.transform.position.y)/bar.transform.lossyScale.y;
                float xPosition = Mathf.Sqrt(radius*radius - yPosition*yPosition);

                transform.localPosition = new Vector3(Mathf.Sign(minBorder.x)*xPosition,bar.transform.localPosition.y,
                    bar.transform.localPosition.z);
                transform.up = (Vector3.zero - transform.position).normalized;

                SetFOV();
            }
        }

        private void SetFOV()
        {
            float value = GetScrollValue();

            // A scroll value of 0 gives the first FOV and multiplier, and 1 gives the second; e.g.
            // a range of 30 to 10 at 0.5 gives 20.
            currentFOV = Mathf.Lerp(_minZoomFOV, _maxZoomFOV, value);
            _zoomingFOVController.ChangeMinFov(currentFOV,true);

            int mulValue = Mathf.RoundToInt(Mathf.Lerp(_minZoomFOVMultiplier, _maxZoomFOVMultiplier, value));

            // Storing the last multiplier makes the sound play once per whole step instead of
            // every frame.
            if (mulValue != _lastSoundSliderProgress)
            {
                _lastSoundSliderProgress = mulValue;
                PlaySound();
            }
            
            label.text = mulValue.ToString();
        }

        private void PlaySound()
        {
            GameplayController.PlayerController.PlaySound(PlayerSounds.Sound.ZoomSlide);
        }

        public float GetScrollValue()
        {
            Vector2 minBorder = new Vector2(bar.panel.baseClipRegion.x, bar.panel.baseClipRegion.y);
            float clipY = minBorder.y + bar.panel.height/2f;
            float delta = bar.panel.baseClipRegion.y - bar.panel.finalClipRegion.y;

            // The panel's clip distance minus half the content height, divided by the free travel
            // (panel height minus content height), then clamped to 0-1.
            return Mathf.Clamp01((Mathf.Abs(delta - clipY) - bar.bounds.size.y / 2f) / (bar.panel.height - bar.bounds.size.y));
        }


        public void ScrollToMin()
        {
            Vector3 offset = Vector3.zero;

            Vector2 minBorder = new Vector2(bar.panel.baseClipRegion.x, bar.panel.baseClipRegion.y);
            float clipY = minBorder.y + bar.panel.height/2f;

            float delta = bar.panel.baseClipRegion.y - bar.panel.finalClipRegion.y;

            // Builds the offset from the same clip terms GetScrollValue uses, scaled by the bar's
            // world Y scale.
            offset.y = (Mathf.Abs(delta - clipY) - bar.bounds.size.y / 2f) * bar.transform.lossyScale.y;
            bar.MoveAbsolute(offset);

            // Seeding the last multiplier with the truncated minimum means the first SetFOV at
            // that value plays no sound.
            _lastSoundSliderProgress = (int)_minZoomFOVMultiplier;
        }
    }

}
