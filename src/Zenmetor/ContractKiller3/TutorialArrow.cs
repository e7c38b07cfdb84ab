/*
 * A singleton UI arrow that points at a tutorial widget and follows it every frame. Instance loads
 * the prefab on first use and places it under the main UI camera. PointAt records the target
 * widget and pivot, sets the arrow's panel depth one above the target's panel, and fades the arrow
 * in. Update eases the arrow toward the pivot's point on the target's rect and turns it to face
 * that point, using NGUI's real-time delta so that it still moves while game time is scaled. Hide
 * fades the alpha to zero over 0.3 seconds and then deactivates the object.
 */
using System;
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialArrow : MonoBehaviour, ITutorialEntity
    {
        // Do not modify it without major red alert. It was built according to real game asset.
        private const float ARROW_INITIAL_ANGLE = 90.0f;
        /// <summary>
        /// Lerp factor per second for position: at a deltaTime of 0.016 the factor is 0.16, so each
        /// frame covers 16% of the remaining distance.
        /// </summary>
        private const float ARROW_POSITION_DAMPING = 10f;
        /// <summary>
        /// Lerp factor per second for rotation: at a deltaTime of 0.016 the factor is 0.112, so
        /// each frame turns about 11% of the remaining angle.
        /// </summary>
        private const float ARROW_ROTATION_DAMPING = 7f;
        private const string PREFAB_PATH = "GUI/Common/Prefabs/TutorialArrow";

        /// <summary>
        /// Unity's == treats a destroyed arrow as null, so Instance loads a fresh prefab once the
        /// old object has been destroyed.
        /// </summary>
        private static TutorialArrow _instance;

        /// <summary>
        /// The child that is rotated; the arrow's own transform is only moved.
        /// </summary>
        public Transform RotateTransform;

        private UIPanel _panel;
        private UIAnimationAlphaPanel _alphaAnimation;

        private Transform _transform;
        private UICamera _camera;
        private UIWidget _target;
        private UIWidget.Pivot _pivot;

        static TutorialArrow()
        {
            _instance = null;
        }

        public static TutorialArrow Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The root of the prefab must carry a TutorialArrow component, or _instance
                    // stays null and the next access loads the prefab again.
                    GameObject prefab = Utils.LoadAndInstantiate(PREFAB_PATH);
                    Utils.PlaceUnderAndApplyLayer(prefab, GetMainUICamera().transform);
                    _instance = prefab.GetComponent<TutorialArrow>();
                }

                return _instance;
            }
        }

        public void PointAt(TutorialElement element, UIWidget.Pivot pivot)
        {
            PointAt(element.GetSpriteRect(), pivot);
        }

        public void PointAtCenter(UIWidget widget)
        {
            PointAt(widget, UIWidget.Pivot.Center);
        }

        public void PointAt(UIWidget widget, UIWidget.Pivot pivot = UIWidget.Pivot.Center)
        {
            _target = widget;
            _pivot = pivot;
            // Drawing the arrow one depth above the target's panel keeps it over the widget.
            _panel.depth = GetArrowDepth(widget);
            // The camera is looked up again on each call, because the choice between the Overlay
            // and HUD cameras depends on whether a ScreensManager exists at that moment.
            _camera = GetMainUICamera();
            Show();
        }

        public void Hide()
        {
            _alphaAnimation.Setup(_panel.alpha, 0.0f, 0.0f, 0.3f, EasingType.Linear);
            // Deactivation waits until the fade has ended. Show sets onFinish back to null, so a
            // fade-in never ends by switching the arrow off.
            _alphaAnimation.onFinish = () => this.gameObject.SetActive(false);
            _alphaAnimation.Play();
        }

        private void Awake()
        {
            // RealTime update mode should be used!
            _camera = GetMainUICamera();
            _panel = gameObject.GetComponent<UIPanel>();
            // The arrow starts fully transparent, so the first Show fades it in from zero.
            _panel.alpha = 0.0f;
            _transform = transform;
            _alphaAnimation = gameObject.AddMissingComponent<UIAnimationAlphaPanel>();
        }

        private void Update()
        {
            // Nothing moves until PointAt has set a target, and a destroyed target also compares
            // equal to null.
            if (_target == null)
            {
                return;
            }

            var targetPosition = GetPointPos(_target.GetWidgetRect(), _pivot);
            // The Vector2 point converts to a Vector3 with z set to zero, so the arrow's world z
            // is also eased toward zero.
            _transform.position = Vector3.Lerp(_transform.position, targetPosition,
                RealTime.deltaTime * ARROW_POSITION_DAMPING);

            // Viewport x runs from 0 at the left edge to 1 at the right; PivotToAngle uses it to
            // decide which way an arrow pointing at Center leans.
            var arrowPosition = _camera.camera.WorldToViewportPoint(_transform.position);
            var arrowPosX = arrowPosition.x;
            var targetRotation = PivotToAngle(_pivot, arrowPosX);
            // LerpAngle takes the shorter way around, so going from 350 to 10 degrees passes
            // through 0 rather than 180.
            var currentRotation = Mathf.LerpAngle(RotateTransform.localEulerAngles.z, targetRotation,
                RealTime.deltaTime * ARROW_ROTATION_DAMPING);
            RotateTransform.localEulerAngles = new Vector3(0, 0, currentRotation);
        }

        /// <summary>
        /// Not used but must be implemented due to ITutorialEntity
        /// </summary>
        public void Activate()
        {
        }

        /// <summary>
        /// Not used but must be implemented due to ITutorialEntity
        /// </summary>
        public void Deactivate()
        {
        }


        private void Show()
        {
            gameObject.SetActive(true);
            // The fade starts from the current alpha, so showing the arrow in the middle of a hide
            // continues from the alpha the fade-out had reached.
            _alphaAnimation.Setup(_panel.alpha, 1f, 0.0f, 0.3f, EasingType.Linear);
            _alphaAnimation.onFinish = null;
            _alphaAnimation.Play();
        }

        private static int GetArrowDepth(UIWidget widget)
        {
            // A widget with no panel assigned yet falls back to the panel found up its transform
            // hierarchy.
            return (widget.panel != null ? widget.panel.depth : UIPanel.Find(widget.cachedTransform).depth) + 1;
        }

        /// <summary>
        /// Pivots not listed in the switch, such as Left, Right or Bottom, give Vector2.zero.
        /// Center uses the middle of the top edge, not the centre of the rect.
        /// </summary>
        private static Vector2 GetPointPos(Rect rect, UIWidget.Pivot pivot)
        {
            Vector2 result = Vector2.zero;
            switch (pivot)
            {
                case UIWidget.Pivot.TopLeft:
                    result = new Vector2(rect.xMin, rect.yMax);
                    break;
                case UIWidget.Pivot.Top:
                    result = new Vector2(rect.center.x, rect.yMax);
                    break;
                case UIWidget.Pivot.TopRight:
                    result = new Vector2(rect.xMax, rect.yMax);
                    break;
                case UIWidget.Pivot.BottomLeft:
                    result = new Vector2(rect.xMin, rect.yMin);
                    break;
                case UIWidget.Pivot.BottomRight:
                    result = new Vector2(rect.xMax, rect.yMin);
                    break;
                case UIWidget.Pivot.Center:
                    result = new Vector2((rect.xMin + rect.xMax) / 2, rect.yMax);
                    break;
            }

            return result;
        }

        private static float PivotToAngle(UIWidget.Pivot pivot, float arrowViewportPosX)
        {
            // just place the arrow above on top
            pivot = UpdateCenterPivot(pivot, arrowViewportPosX);
            
            // GetPivotOffset gives values from 0 to 1 on each axis, so TopLeft is (0,1). Shifted
            // by 0.5 this becomes (-0.5,0.5); atan2(-0.5,0.5) is -45 degrees, and subtracting 90
            // gives -135.
            Vector2 normalized = NGUIMath.GetPivotOffset(pivot);
            normalized.x -= 0.5f;
            normalized.y -= 0.5f;
            return Mathf.Atan2(- normalized.y, - normalized.x) * Mathf.Rad2Deg - ARROW_INITIAL_ANGLE;
        }

        private static UICamera GetMainUICamera()
        {
            // The camera on the Overlay layer is used when a ScreensManager exists, otherwise the
            // camera on the HUD layer. The method returns null when no UI camera is on that layer.
            string uicameraName = ScreensManager.Exists() ? "Overlay" : "HUD";
            int uicameraLayer = LayerMask.NameToLayer(uicameraName);
            foreach (var uicamera in UICamera.list)
            {
                if (uicamera.gameObject.layer == uicameraLayer)
                {
                    return uicamera;
                }
            }

            return null;
        }


        private static UIWidget.Pivot UpdateCenterPivot(UIWidget.Pivot pivot, float arrowViewportPosX)
        {
            // A Center pivot becomes a top corner chosen by the arrow's screen half. An arrow at
            // viewport x 0.3 is treated as TopRight, and one at 0.7 as TopLeft.
            if (pivot == UIWidget.Pivot.Center)
            {
                if (arrowViewportPosX < 0.5f)
                {
                    pivot = UIWidget.Pivot.TopRight;
                }
                else
                {
                    pivot = UIWidget.Pivot.TopLeft;
                }
            }

            return pivot;
        }
    }
}
