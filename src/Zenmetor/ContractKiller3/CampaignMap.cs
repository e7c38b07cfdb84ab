/*
 * Shows a chapter's map prefab under this transform and drives its shader and pinch zoom every
 * frame. Presses and drags on the host widget are turned into positions in the parent's space and
 * stored by touch id. With one finger down, the finger scan and map pointer follow it. With two,
 * scrolling is turned off and LateUpdate turns the change in finger distance into scale; once
 * fingers lift, scale eases back to _defaultScale. UpdateMaterial sizes the collider, background
 * and selection lines from the view area passed to Init and the CampaignMapProps of the loaded
 * prefab, then writes tiling, speeds, scanner and camera shift into the material.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CampaignMap : MonoBehaviourExt
    {
        public UIWidget HostWidget;
        public UIScrollView ScrollView;
        public CampaignSelection CampaignSelection;
        public PVECampaignScreen CampaignScreen;
        public FingerScan FingerScan;
        public MapPointer MapPointer;
        public float BackgroundSpeed;
        public float MapSpeed;
        public float CrosshairsSpeed;
        public float GridSpeed;
        public float InterlaceHeight;
        public AnimationCurve ScannerIntensityCurve;
        /// <summary>
        /// Half-width of the allowed scale range around 1, enforced by the mapScale setter: with
        /// 0.2 the map scales only between 0.8 and 1.2.
        /// </summary>
        public float ScaleDelta = 0.2f;
        /// <summary>
        /// Outer band of the range where pinching slows down; the rest scale is clamped to 1 ±
        /// (ScaleDelta − ScaleElasticDelta), 0.9 to 1.1 by default.
        /// </summary>
        public float ScaleElasticDelta = 0.1f;
        public float ScaleElasticFactor = 2f;
        /// <summary>
        /// Scale change per UI unit of change in the distance between two fingers.
        /// </summary>
        public float ScaleFactor = 0.0005f;
        public float ScaleDamping = 5f;
        public float ScannerVelocity = 1f;

        /// <summary>
        /// Seconds after OnActivate over which easing back to _defaultScale ramps up from zero to
        /// full speed.
        /// </summary>
        private float MAP_AUTOSCALE_DELAY = 1f;
        /// <summary>
        /// Last position of each pressed touch, in parent space; two or more entries means a pinch.
        /// </summary>
        private readonly Dictionary<int, Vector2> _touchIdPos = new Dictionary<int, Vector2>();
        /// <summary>
        /// Scale the map eases back to whenever fewer than two fingers are down.
        /// </summary>
        private float _defaultScale = 1f;

        public Action<bool> OnPress;
        /// <summary>
        /// Pushed to UICamera.eventHandler in LateUpdate, not when toggled.
        /// </summary>
        private bool _mutliTouchEnabled;
        private UIDragScrollViewCustom _dragScrollView;
        private Transform _scrollViewTransform;
        private UnityEngine.Object _mapAsset;
        private Material _material;
        private Vector2 _viewArea;
        /// <summary>
        /// Finger distance at the last measure; seeded when the second finger lands so the first
        /// pinch frame has no jump.
        /// </summary>
        private float _lastTouchDist;
        private float _mapAutoScaleDelay;
        private GameObject _campaignMapPrefabInstance;
        private CampaignMapProps _mapProps;
        private string _lastMapPath;

        /// <summary>
        /// Must run before a map is shown, since UpdateMaterial sizes everything from this area.
        /// </summary>
        public void Init(Vector2 viewArea)
        {
            _viewArea = viewArea;
        }

        private void Awake()
        {
            _scrollViewTransform = ScrollView.transform;
            
            var eventListener = UIEventListener.Get(HostWidget.gameObject);
            eventListener.onPress += OnMapPress;
            eventListener.onDrag += OnMapDrag;

            _dragScrollView = HostWidget.gameObject.GetComponent<UIDragScrollViewCustom>();
        }

        private void OnDestroy()
        {
            // Destroys the material instance and map before asking Unity to free the assets they
            // no longer use.
            DestroyMap();
            Resources.UnloadUnusedAssets();
        }

        public void OnActivate()
        {
            _dragScrollView.Reset();

            if (ScreensManager.Instance != null)
            {
                ScreensManager.Instance.BottomBoard.SetPlayButtonLock(false);
            }

            ToggleFingerScan(false);
            ToggleMapPointer(false, null);
            ToggleMultiTouch(true);
            // The mapScale setter clamps this, so with ScaleDelta 0.2 the map starts at 0.8 and
            // then eases toward _defaultScale.
            mapScale = 0.5f;
            _mapAutoScaleDelay = MAP_AUTOSCALE_DELAY;
        }

        public void OnDeactivate()
        {
            ToggleMultiTouch(false);
        }

        private void LateUpdate()
        {
            // Written only when it differs, so the handler is not touched every frame.
            if (UICamera.eventHandler != null && UICamera.eventHandler.allowMultiTouch != _mutliTouchEnabled)
            {
                UICamera.eventHandler.allowMultiTouch = _mutliTouchEnabled;
            }

            // Nothing to draw or scale until LoadMap has set the props.
            if (_mapProps == null)
            {
                return;
            }

            UpdateMaterial();
            UpdateScaling();
        }

        private void OnMapPress(GameObject host, bool pressed)
        {
            LangUtils.InvokeEvent(OnPress, pressed);

            // Screen position goes through viewport space to world space using the camera that
            // took the touch.
            var worldPos = UICamera.currentCamera.ViewportToWorldPoint(UICamera.currentCamera.ScreenToViewportPoint(UICamera.currentTouch.pos));
            UpdateFingerPos(UICamera.currentTouchID, pressed, worldPos);
        }

        private void OnMapDrag(GameObject host, Vector2 delta)
        {
            var worldPos = UICamera.currentCamera.ViewportToWorldPoint(UICamera.currentCamera.ScreenToViewportPoint(UICamera.currentTouch.pos));
            UpdateFingerPos(UICamera.currentTouchID, true, worldPos);
        }

        private void ToggleMultiTouch(bool toggle)
        {
            _mutliTouchEnabled = toggle;
        }

        public void OnChapterSelected(ChapterRef chapter)
        {
            LoadMap(chapter.chapter_map_prefab_path);
        }

        private void ToggleFingerScan(bool toggle)
        {
            FingerScan.Toggle(toggle);
        }

        private void ToggleMapPointer(bool toggle, Vector3? pos)
        {
            MapPointer.Toggle(toggle, !pos.HasValue
                ? Vector3.zero
                : MapPointer.transform.parent.InverseTransformPoint(pos.Value));
        }

        public void ResetScale()
        {
            _defaultScale = 1.0f;
        }

        private void UpdateFingerPos(int touchId, bool pressed, Vector3 worldPos)
        {
            if (pressed)
            {
                var newPos = transform.parent.InverseTransformPoint(worldPos);

                // A second finger arriving seeds the pinch distance from the one finger already
                // down.
                if (!_touchIdPos.ContainsKey(touchId) && _touchIdPos.Count == 1)
                {
                    _lastTouchDist = Vector2.Distance(_touchIdPos.Values.First(), newPos);
                }

                _touchIdPos[touchId] = newPos;
            }
            else
            {
                // Releasing removes the id; an unknown id is simply ignored.
                _touchIdPos.Remove(touchId);
            }

            var isMultiTouch = _touchIdPos.Count > 1;
            // Scrolling is off during a pinch so two fingers do not also pan the map.
            CampaignScreen.ToggleMapScroll(!isMultiTouch, this);
            ToggleFingerScan(pressed && !isMultiTouch);
            ToggleMapPointer(pressed && !isMultiTouch, worldPos);
        }

        private void UpdateScaling()
        {
            // Frame time is capped at 0.2 s so a hitch does not make scale jump.
            var deltaTime = Mathf.Clamp(RealTime.deltaTime, 0, 0.2f);
            if (_mapAutoScaleDelay > 0.0f)
            {
                _mapAutoScaleDelay -= deltaTime;
            }

            if (_touchIdPos.Count >= 2)
            {
                // With more than two fingers, only the first two in dictionary order take part.
                var twoPoints = _touchIdPos.Values.ToList();
                var touchDist = Vector2.Distance(twoPoints[0], twoPoints[1]);
                var deltaDist = touchDist - _lastTouchDist;
                _lastTouchDist = touchDist;

                // The divisor is 1 while |1 − scale| ≤ 0.1 and grows to 3 at 0.2, so pinching near
                // the limits responds a third as much; spreading fingers by 100 units at scale 1
                // adds 0.05.
                mapScale += deltaDist * ScaleFactor / (1f + ScaleElasticFactor * Mathf.InverseLerp(ScaleDelta - ScaleElasticDelta, ScaleDelta, Mathf.Abs(1 - mapScale)));
                // Releasing inside the elastic band springs the map back to the nearest edge of
                // 0.9 to 1.1.
                _defaultScale = Mathf.Clamp(mapScale, 1 - ScaleDelta + ScaleElasticDelta, 1 + ScaleDelta - ScaleElasticDelta);
            }
            else
            {
                // InverseLerp gives 0 while the delay is full and 1 once it reaches zero, so the
                // ease rate ramps from nothing to ScaleDamping per second.
                mapScale = Mathf.Lerp(mapScale, _defaultScale, deltaTime * ScaleDamping * Mathf.InverseLerp(MAP_AUTOSCALE_DELAY, 0.0f, _mapAutoScaleDelay));
            }
        }

        /// <summary>
        /// Uniform scale of this transform, read from its x axis.
        /// </summary>
        private float mapScale
        {
            get { return transform.localScale.x; }
            set
            {
                var v = Mathf.Clamp(value, 1.0f - ScaleDelta, 1.0f + ScaleDelta);
                transform.localScale = new Vector3(v, v, v);
            }
        }

        private void LoadMap(string mapPrefabPath)
        {
            // Asking again for the same map while its instance still exists does nothing;
            // otherwise the old map is destroyed first.
            if (_lastMapPath == mapPrefabPath && _campaignMapPrefabInstance != null)
            {
                return;
            }
            _lastMapPath = mapPrefabPath;

            DestroyMap();

            _campaignMapPrefabInstance = Utils.LoadAndInstantiate(mapPrefabPath);
            Utils.PlaceUnderAndApplyLayer(_campaignMapPrefabInstance, transform);

            _mapProps = _campaignMapPrefabInstance.GetComponent<CampaignMapProps>();
            // The instance is stretched in x and y to the foreground image size.
            _campaignMapPrefabInstance.transform.localScale = new Vector3(_mapProps.ForegroundSize.x, _mapProps.ForegroundSize.y, 1.0f);

            // Renderer.material hands back a per-renderer copy, which is why DestroyMap destroys
            // it; only the first renderer found is used.
            _material = _campaignMapPrefabInstance.GetComponentsInChildren<Renderer>()[0].material;

            _material.shader.maximumLOD = Env.qualitySettings.Quality.currentQuality.campaignMapLod;
        }

        public void DestroyMap()
        {
            if (_material != null)
            {
                Destroy(_material);
                _material = null;
            }

            if (_campaignMapPrefabInstance != null)
            {
                Destroy(_campaignMapPrefabInstance);
                _campaignMapPrefabInstance = null;
            }
        }

        private void UpdateMaterial()
        {
            if (_material == null)
            {
                return;
            }

            var image = _mapProps.ForegroundSize;

            // Example: view 1000, image 2000, MapSpeed 0.5 gives a collider of (2000 − 1000) / 0.5
            // + 1000 = 3000.
            var collider = GetColliderSize(_viewArea, _mapProps.ColliderSize, MapSpeed);
            HostWidget.width = Mathf.CeilToInt(collider.x);
            HostWidget.height = Mathf.CeilToInt(collider.y);
            HostWidget.ResizeCollider();
            var background = GetImageSize(_viewArea, collider, BackgroundSpeed);
            // Only grows one side, so the background keeps its texture's aspect and still covers
            // the computed area.
            background = ScaleUpToAspect(background, _mapProps.BackgroundSize.x / _mapProps.BackgroundSize.y);
            CampaignSelection.SetLinesSizes(GetImageSize(_viewArea, collider, MapSpeed));

            // Background tiling is the image size over the background size, so the background
            // texture spans the larger area.
            _material.SetVector("Background_ST", new Vector2(image.x / background.x, image.y / background.y));
            _material.SetVector("BackgroundSpeed", BackgroundSpeed * Vector2.one);
            _material.SetVector("MapSpeed", MapSpeed * Vector2.one);
            SetTiledTextureParameters("Crosshairs", image);
            _material.SetVector("CrosshairsSpeed", CrosshairsSpeed * Vector2.one);
            SetTiledTextureParameters("Grid", image);
            _material.SetVector("GridSpeed", GridSpeed * Vector2.one);
            var scanner = _material.GetTexture("Scanner");
            // Horizontal repeats that keep the scanner's aspect at image height: image 2000×1000
            // and scanner 256×512 draw it 500 wide, so 4 repeats.
            _material.SetVector("Scanner_ST", new Vector2(image.x / (scanner.width * image.y / scanner.height), 1f));
            // Scanner sweeps across once every 1 / ScannerVelocity seconds.
            _material.SetVector("ScannerPos", new Vector2(Mathf.Repeat(Time.time * ScannerVelocity, 1f), 0));
            // Time wraps at the curve's last key so the intensity loops.
            var scannerTime = Time.time % ScannerIntensityCurve.keys[ScannerIntensityCurve.keys.Length - 1].time;
            _material.SetFloat("ScannerIntensity", ScannerIntensityCurve.Evaluate(scannerTime));
            _material.SetFloat("InterlaceLines", image.y / InterlaceHeight);

            var cameraShift = (Vector2)_scrollViewTransform.localPosition;
            // Scroll offset divided by the foreground size gives the shift in texture units.
            cameraShift.x = cameraShift.x / _mapProps.ForegroundSize.x;
            cameraShift.y = cameraShift.y / _mapProps.ForegroundSize.y;
            _material.SetVector("CameraShift", cameraShift);
        }

        private Vector2 GetColliderSize(Vector2 viewArea, Vector2 mainImageSize, float speed)
        {
            return (mainImageSize - viewArea) / speed + viewArea;
        }

        private Vector2 GetImageSize(Vector2 viewArea, Vector2 colliderSize, float speed)
        {
            if (speed < 1f)
            {
                // Example: speed 0.5, collider 3000, view 1000 gives 0.5 × 3000 + 1.5 × 1000 =
                // 3000.
                return speed * colliderSize + (speed + 1f) * viewArea;
            }
            else
            {
                return speed * (2 * viewArea + colliderSize);
            }
        }

        private Vector2 ScaleUpToAspect(Vector2 target, float aspect)
        {
            // Example: a 1000×1000 target at aspect 2 becomes 2000×1000; a matching aspect is
            // returned unchanged.
            var result = target;
            var newAspect = result.x / result.y;
            if (aspect > newAspect)
            {
                result.x = result.y * aspect;
            }
            else if (aspect < newAspect)
            {
                result.y = result.x / aspect;
            }
            return result;
        }

        private void SetTiledTextureParameters(string name, Vector2 mainImageSize)
        {
            var tex = _material.GetTexture(name);
            var texSize = new Vector2(tex.width, tex.height);
            // Tiling is image size over texture size, so one texel maps to one image unit.
            _material.SetVector(name + "_ST", new Vector2(mainImageSize.x / texSize.x, mainImageSize.y / texSize.y));
        }
    }
}
