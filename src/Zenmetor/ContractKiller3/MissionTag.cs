/*
 * Places a HUD marker for a world point. Create instantiates the tag prefab, stores the point and
 * picks the running-man or bomb icon; Start then parents the tag under the HUD camera's panel. On
 * every second frame, the point is projected into HUD space and clipped to an inset boundary so
 * off-screen targets sit on its edge. The arrow is turned toward the point, the distance in whole
 * metres is shown, and the tag is scaled, with an optional sine pulse on top.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
    public class MissionTag : MonoBehaviour, Message.ISubscriber, MessageMissionTagVisibility.ISubscriber
    {
        private const float NORMAL_SIZE = 1.0f;
        private const float OFF_SIZE = 0.75f;

        private static readonly Vector3 LABEL_SHIFT = Vector3.zero;

        public enum IconType
        {
            RunningMan,
            Bomb
        }

        public UISprite IconMan;
        public UISprite IconBomb;
        public UISprite Arrow; 
        public LabelLocalization Distance;

		private Vector3 _pos;
        private UISprite _icon;
        private int _cachedDistInt;
        private bool _isPulse;
        private bool _active;
        
        private bool _arrowIsHidden;
        private bool _hideWhenOnScreen;

        private Color _normalColor;
        private Color _transparentColor;

        private Vector3 _pointPos;
        private Transform _playerTransform;
        private Camera _hudCamera;

        private Transform _cachedTransform;

        private static GameObject _prefetchedSourceGO;

        #region Public

        public static void Prefetch()
        {
            // Once loaded, Create instantiates from this copy instead of loading the resource path
            // each time.
            _prefetchedSourceGO = Utils.Load("GUI/HUD/Prefabs/MissionObjectTag") as GameObject;
        }

        public static MissionTag Create(Vector3 pointPos, IconType iconType)
        {
            GameObject go =  _prefetchedSourceGO != null ? Instantiate(_prefetchedSourceGO) as GameObject : Utils.LoadAndInstantiate("GUI/HUD/Prefabs/MissionObjectTag");

        	MissionTag missionTag = go.GetComponent<MissionTag>();
        	missionTag._pointPos = pointPos;
            missionTag.ChooseIcon(iconType);

            return missionTag;
        }

        public static void Destroy(MissionTag tag)
        {
            Destroy(tag.gameObject);
        }

        #endregion

        private void Start()
        {
            _cachedTransform = transform;

            GameMessenger.Get<MessageMissionTagVisibility>().Subscribe(this);

            if (_hudCamera == null)
            {
                // Uses the first camera on the HUD layer; Start needs one, because the tag goes
                // under the UIPanel on that camera's parent.
                _hudCamera = FindObjectsOfType(typeof(Camera)).Cast<Camera>().ToList().Find(c => c.gameObject.layer == LayerMask.NameToLayer("HUD"));
            }

            Utils.PlaceUnderAndApplyLayer(gameObject, _hudCamera.transform.parent.GetComponent<UIPanel>().transform);
            
            // A distance from Vector3.Distance is never negative, so this value ensures the first
            // UpdateIcon always writes the label.
            _cachedDistInt = int.MinValue;
            _playerTransform = GameplayController.PlayerController.Protagonist.transform;
            SetActive(true);
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessageMissionTagVisibility>().Unsubscribe(this);

            _hudCamera = null;
            _playerTransform = null;

            // The prefab reference is static, so after any tag is destroyed, Create loads from the
            // resource path until Prefetch runs again.
            _prefetchedSourceGO = null;
        }

        private void Update()
        {
			if (!_active) {
				return;
			}

			// UpdateIcon runs before UpdatePulse on the same frames. UpdateIcon resets the scale
			// to a base size, which keeps the pulse multiplier from compounding.
			if (Time.frameCount % 2 == 0) {
				UpdateIcon ();
			}

			if (Time.frameCount % 2 == 0) {
				UpdatePulse ();
			}
        }

        public void SetPulse(bool isPulse)
        {
            _isPulse = isPulse;

            // Either pulse setting also calls HideArrow, which restores the icon's full color.
            HideArrow();
        }

        public void HideArrow()
        {
            _arrowIsHidden = true;
            SetColor(_normalColor);
        }

        public void HideWhenOnScreen()
        {
            _hideWhenOnScreen = true;
        }

        public void SetActive(bool active)
        {
            _active = active;

            AllPartsSetActive(active);
        }

        public void OnMissionTagVisibilityChanged(bool visible)
        {
            SetActive(visible);
        }

        private void ChooseIcon(IconType iconType)
        {
            switch (iconType)
            {
                case IconType.RunningMan:
                    _icon = IconMan;
                    IconBomb.gameObject.SetActive(false);
                    break;
                case IconType.Bomb:
                    _icon = IconBomb;
                    IconMan.gameObject.SetActive(false);
                    break;
                default:
                    _icon = IconMan;
                    IconBomb.gameObject.SetActive(false);
                    break;
            }

            // The transparent copy gets alpha 0.5 and is applied first, so a tag stays
            // semi-transparent until HideArrow switches icon, arrow and label to the full color.
            _normalColor = _transparentColor = _icon.color;
            _transparentColor.a = 0.5f;

            SetColor(_transparentColor);
        }

        private void SetColor(Color newColor)
        {
            _icon.color = newColor;
            Arrow.color = newColor;

            UILabel label = Distance.GetComponent<UILabel>();
            label.color = newColor;
        }

        private float NormalizeAngle(float angle)
        {
            for (; angle > 180f;)
            {
                angle -= 180f;
            }

            for (; angle < -180f;)
            {
                angle += 180f;
            }

            return angle;
        }

        private bool WorldToHUD(Vector3 point, ref Vector3 hudPosition)
        {
            float depth;
            bool isZPositive;
            hudPosition = Utils.TransformCoordFromMainCameraSpace(_hudCamera, point, out depth, out isZPositive);

            // A point behind the camera (negative depth) makes ClipPosition push it to the edge.
            bool inView = (depth >= 0);

            bool result = ClipPosition(inView, ref hudPosition);

            return result;
        }

        private void UpdateIcon()
        {
            // WorldToHUD returns whether the position was clipped, so inView is true for targets
            // off-screen or behind the camera; an unclipped on-screen target takes the else branch
            // below.
            bool inView = WorldToHUD(_pointPos, ref _pos);

			if (!inView)
            {
                Vector3 shiftedPos = _pos;
                inView = WorldToHUD(_pointPos + LABEL_SHIFT, ref shiftedPos);
                if (inView)
                {
                    ClipPosition(false, ref _pos);//нормализовывем позицию близкую к границе экрана, но за её пределами
                }
                else
                {
                    _pos = shiftedPos;    
                }
            }

            transform.position = _pos;

            float angle = 0;
            if (inView)
            {
                AllPartsSetActive(true);
                Vector2 arrowDirection = new Vector2(_pos.x, -_pos.y);
                // The angle is acos of the flipped-y direction's y, in degrees, mirrored for
                // negative x: (0, -1) gives 0, (1, 0) gives 90 and (-1, 0) gives -90.
                angle = NormalizeAngle((Mathf.Acos(arrowDirection.normalized.y) * Mathf.Rad2Deg));
                if (_pos.x < 0)
                {
                    angle = -angle;
                }
            }
            else
            {
                // On screen the arrow keeps angle 0, and the flags hide the whole tag or just the
                // arrow; the next clipped update turns every part back on.
                if (_hideWhenOnScreen)
                {
                    AllPartsSetActive(false);
                }

                if (_arrowIsHidden)
                {
                    Arrow.gameObject.SetActive(false);
                }
            }

            Arrow.transform.parent.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);

            //в метрах
            float dist = Vector3.Distance(_playerTransform.position, _pointPos);
            int distInt = Mathf.FloorToInt(dist);
            // The label is rebuilt only when the whole metre count changes, so moving from 12.3 to
            // 12.9 keeps "12 m".
            if (_cachedDistInt != distInt)
            {
                _cachedDistInt = distInt;
                Distance.nonLocalizedText = string.Format("{0} m", _cachedDistInt);
            }

            float scale = inView ? OFF_SIZE : NORMAL_SIZE;
            _cachedTransform.localScale = scale * Vector3.one;
        }

        private void AllPartsSetActive(bool active)
        {
            _icon.gameObject.SetActive(active);
            Distance.gameObject.SetActive(active);
            Arrow.gameObject.SetActive(active);

        }

        private void UpdatePulse()
        {
            if (_isPulse)
            {
                // Scale swings between 0.8 and 1.2 with a period of 2*PI/5, about 1.26 seconds.
                float scale = 1.0f + Mathf.Sin(Time.time * 5.0f) * 0.2f;

                _cachedTransform.localScale *= scale;            
            }
        }

        /// <summary>
        /// Clips a HUD position to an inset boundary and returns true if the position changed. On a
        /// 16:9 screen (aspect 1.778), the limit is (1.703, 0.82) reduced by 1/3.5 of itself, about
        /// (1.216, 0.586). The corner threshold is half that, about (0.608, 0.293).
        /// </summary>
        private bool ClipPosition(bool isZPositive, ref Vector3 pos)
        {
            bool result = false;

            Vector2 screenDelta = new Vector2(7.5f,18f);

            Vector2 posClipSize = new Vector2(GetAspect(), 1.0f) - screenDelta/100;
            Vector2 posClipMargin = posClipSize/3.5f;
            posClipSize -= posClipMargin;

            Vector2 posByTanSizeClip = posClipSize * 0.5f;
            Vector2 posByTanSizeClipSign = new Vector2(Mathf.Sign(pos.x), Mathf.Sign(pos.y));

            //clip by (y = a*x)
            if (pos.x > posClipSize.x || pos.x < -posClipSize.x || !isZPositive)
            {
                // Scaling y by the factor that puts x on the limit keeps the point on its ray from
                // the centre; e.g. (2.0, 0.5) becomes (1.216, 0.304). Behind the camera this step
                // always runs.
                pos.y = pos.y * (posClipSize.x * posByTanSizeClipSign.x / pos.x);
                pos.x = posClipSize.x * posByTanSizeClipSign.x;
                result = true;
            }

            if (pos.y > posClipSize.y || pos.y < -posClipSize.y || !isZPositive)
            {
                pos.x = pos.x * (posClipSize.y * posByTanSizeClipSign.y / pos.y);
                pos.y = posClipSize.y * posByTanSizeClipSign.y;
                result = true;
            }

            // Behind the camera, the y step can push x past its limit again, so x is clamped once
            // more.
            if(!isZPositive)
            {
                if (pos.x > posClipSize.x || pos.x < -posClipSize.x)
                {
                    pos.y = pos.y * (posClipSize.x * posByTanSizeClipSign.x / pos.x);
                    pos.x = posClipSize.x * posByTanSizeClipSign.x;
                }
            }
            

            //clip by (x*y = a)
            if (pos.x > posByTanSizeClip.x && pos.y > posByTanSizeClip.y ||
                pos.x > posByTanSizeClip.x && pos.y < -posByTanSizeClip.y ||
                pos.x < -posByTanSizeClip.x && pos.y > posByTanSizeClip.y ||
                pos.x < -posByTanSizeClip.x && pos.y < -posByTanSizeClip.y)
            {
                // For a point with both coordinates positive, the threshold (a, b) is the centre
                // of an ellipse with radii a and b. A point outside it (delta > 1) is scaled along
                // its ray by the larger root t of (t*x/a - 1)^2 + (t*y/b - 1)^2 = 1, which lands
                // it on the outer arc and rounds the corner.
                posByTanSizeClip.x = posByTanSizeClip.x*posByTanSizeClipSign.x;
                posByTanSizeClip.y = posByTanSizeClip.y*posByTanSizeClipSign.y;

                float delta = (pos.x - posByTanSizeClip.x)*(pos.x - posByTanSizeClip.x) / (posByTanSizeClip.x * posByTanSizeClip.x) + (pos.y - posByTanSizeClip.y)*(pos.y - posByTanSizeClip.y) / (posByTanSizeClip.y * posByTanSizeClip.y);
                if (delta > 1)
                {
                    float xy = pos.x * posByTanSizeClip.y;
                    float yx = pos.y * posByTanSizeClip.x;

                    float normalizeCoof = Mathf.Abs(posByTanSizeClip.x * posByTanSizeClip.y * (xy + yx + posByTanSizeClipSign.x * posByTanSizeClipSign.y * Mathf.Sqrt(2 * xy * yx)) / (xy * xy + yx * yx));
                    pos.x = pos.x * normalizeCoof;
                    pos.y = pos.y * normalizeCoof;
                    result = true;
                }
            }

            return result;
        }

        private float GetAspect()
        {
            // Width over height as a float; 1920x1080 gives 1.778.
            return Screen.width * 1.0f / Screen.height;
        }
    }
}
