/*
 * Draws one node on the campaign map that stacks the missions placed there and represents them by
 * the one with the lowest order number. It shows that mission's icon, the stack count, a weapon
 * distance badge, a key-mission banner and a reset timer. The plate is active only while it is
 * shown, not hidden and holding at least one mission; adding, removing, showing and hiding all end
 * in RefreshVisibility. Appear, disappear and completion effects animate only the counter when
 * several missions share the node, and the whole plate otherwise. While active, LateUpdate keeps
 * an edge-of-screen marker pointing at an off-view node and refreshes the timer once a second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class MissionNodePlate : TreeNodePlate
    {
        /// <summary>
        /// Holds the animations started by the Play methods. Each one destroys the previous set
        /// first, so a new effect replaces one still running instead of joining it.
        /// </summary>
        private readonly UIAnimationList _animations = new UIAnimationList(4);
        /// <summary>
        /// A set, so adding the same mission twice leaves the count and the stack badge unchanged.
        /// </summary>
        private readonly HashSet<MissionRef> _missions = new HashSet<MissionRef>();
        /// <summary>
        /// Throttles UpdateTimer in LateUpdate to once per second.
        /// </summary>
        private DoRarely _timerDoRarely = new DoRarely();
        /// <summary>
        /// Replaced in Awake by the panel's own alpha and depth when a UIPanel is present. Clear
        /// restores these values.
        /// </summary>
        private float _defaultAlpha = 1.0f;
        private int _defaultDepth = 2;

        public Transform IconContainer;
        public GameObject RecommendedLabel;
        public LabelLocalization TimerLabel;
        public Transform StackIcon;
        public LabelLocalization StackLabel;
        public Transform DistanceTypeIcon;
        public UIWidget DistanceTypeBG;
        public GameObject LongDistanceIcon;
        public GameObject ShortDistanceIcon;
        public GameObject KeyBlock;
        public UIAnimationAutoPlay KeyBlockAnimations;
        public LabelLocalization KeyLabel;
        public Transform KeyIconOffset;
        public GameObject marker;
        public GameObject Selection;
        
        public bool IsPVP { get; set; }

        /// <summary>
        /// True once UpdateState has found at least one mission to represent.
        /// </summary>
        public bool CanBeSelected {
            get { return CurrentMission != null; } 
        }

        public bool IsShown {
            get;
            private set;
        }

        /// <summary>
        /// Set by UpdateIcon for boss, story and endless missions, unless the chapter is a promo or
        /// its asset bundle pack is not ready.
        /// </summary>
        public bool IsKeyMission {
            get;
            private set;
        }

        public static MissionNodePlate Create()
        {
            return Create<MissionNodePlate>("GUI/Menu/Prefabs/MissionNodePlate");
        }

        public override void Init(TreeNodesScreen parent, TreeNodeRef nodeRef)
        {
            // Clearing first makes a reused plate drop its old missions, running animations and
            // panel changes before it takes the new node.
            Clear();
            base.Init(parent, nodeRef);
            _campaignScreen = parent as PVECampaignScreen;

            RecommendedLabel.SetActive(false);

            KeyBlock.SetActive(false);
            // The marker is created once and parented to the screen, not the plate, so the plate's
            // scale animations and deactivation don't carry over to it.
            if (marker == null)
                marker = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/MissionNodeMarker");
            marker.transform.parent = parent.transform;
            marker.transform.localScale = Vector3.one;
            marker.SetActive(false);
            UpdateState();
        }

        public override void SetState(TreeNodePlateState state)
        {
            State = state;
            // Earned nodes are dimmed to 30 percent alpha. The depth read here is the base
            // UpdateIcon uses to put key missions one step above the others.
            _panel.alpha = State == TreeNodePlateState.EARNED ? 0.3f : 1.0f;
            _panelDefaultDepth = _panel.depth;
        }

        public override void SetSelection(bool selected)
        {
            Selected = selected;
            // Scales to 1.33 when selected and to 1 otherwise, over 0.1 seconds.
            var tween = TweenScale.Begin(gameObject, 0.1f, Vector2.one * currentScale);
            tween.method = UITweener.Method.EaseInOut;
            if (Selection != null)
                Selection.SetActive(Selected);
        }

        public void SetRecommended()
        { }

        private UIWidget _markerRestrictionWidget;
        private Vector3 _nodeSize;
        private float _paddingTop;
        private float _paddingBottom;
        private MissionIcon _icon;
        private bool _isHidden = false;
        private PVECampaignScreen _campaignScreen;
        private UIPanel _panel;
        private int _panelDefaultDepth;

        private float currentScale { get { return Selected ? 1.33f : 1.0f; } }

        public void SetMarkerRestrictionWidget(UIWidget widget)
        {
            _markerRestrictionWidget = widget;
        }

        public void SetShown(bool shown)
        {
            var wasShown = IsShown;
            IsShown = shown;
            // The show animation plays only on a change from hidden to shown outside a
            // reorganisation. Every other call just applies visibility.
            if (IsShown && !wasShown && !_campaignScreen.IsReorganizing)
                PlayShow();
            else
                RefreshVisibility();
            // Hiding deactivates the plate and stops LateUpdate, so the marker has to be switched
            // off here.
            if (!IsShown)
                UpdateMarker();
            // Rebuilds the icon for the new state. If the plate is no longer shown, this only
            // removes the icon.
            UpdateIcon();
        }

        public void AddMission(MissionRef mission)
        {
            // Changing the set can change which mission is represented, so the state and the icon
            // are rebuilt.
            _missions.Add(mission);
            UpdateState();
            UpdateIcon();
        }

        public void RemoveMission(MissionRef mission)
        {
            _missions.Remove(mission);
            UpdateState();
            UpdateIcon();
        }

        public bool HasMission(MissionRef mission)
        {
            return _missions.Contains(mission);
        }

        public IEnumerable<MissionRef> Missions
        {
            get { return _missions; }
        }

        public MissionRef CurrentMission
        {
            get;
            private set;
        }

        public ChapterRef Chapter { get; set; }

        public void Clear()
        {
            _isHidden = false;
            _missions.Clear();
            _animations.DestroyAndClear();
            if (_panel != null)
            {
                _panel.alpha = _defaultAlpha;
                _panel.depth = _defaultDepth;
            }
            transform.localScale = _defaultScale;
        }

        public void Hide()
        {
            _isHidden = true;
            RefreshVisibility();
        }

        public void Show()
        {
            _isHidden = false;
            RefreshVisibility();
        }

        public void PlayAppear()
        {
            // The count already includes the new mission, so 3 stacked missions show 2 and then 3.
            // A lone mission plays the full pop-in instead.
            if (GetMissionsCount() > 1)
                PlayCounterChange(-1, 0);
            else
                PlayAppearFull();
            Zenmetor.SoundManager.SoundManager.Instance.GetEffect("map_icon").Play();
        }

        private void PlayAppearFull()
        {
            _animations.DestroyAndClear();
            Show();
            // Shrinks from five times the size to the current scale in 0.35 s while fading in over
            // 0.2 s.
            _animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>()
                            .Setup(5.0f, currentScale, 0, 0.35f, EasingType.CircularOut)
                            .Play());
            _animations.Add(gameObject.AddComponent<UIAnimationAlphaPanel>()
                .Setup(0.0f, 1.0f, 0, 0.2f, EasingType.Linear)
                .Play());
            
            // The key banner plays once and switches itself off when its longest animation ends.
            if (IsKeyMission && IsShown)
            {
                KeyBlock.SetActive(true);
                KeyBlockAnimations.collectedAnimations.GetLongest().onFinish =(()=>KeyBlock.SetActive(false));
                KeyBlockAnimations.Play();
            }
        }

        public void PlayDisappear()
        {
            // With a stack, the label steps from the current count down by one, e.g. 3 to 2.
            if (GetMissionsCount() > 1)
                PlayCounterChange(0, -1);
            else
                PlayDisappearFull();
            
        }

        private void PlayDisappearFull()
        {
            _animations.DestroyAndClear();
            Show();
            _animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>()
                .Setup(currentScale, 0.2f, 0, 0.35f, EasingType.CircularIn)
                .Play());
            _animations.Add(gameObject.AddComponent<UIAnimationAlphaPanel>()
                .Setup(1.0f, 0.0f, 0, 0.35f, EasingType.Linear)
                .Play());
            // Hide sets _isHidden when the shrink ends, which keeps the plate inactive until Show
            // is called.
            _animations.GetLongest().SetOnFinish(Hide);
        }

        public void PlayCompletion()
        {
            if (GetMissionsCount() > 1)
                PlayCounterChange(0, -1);
            else
                PlayCompletionFull();
        }

        private void PlayCompletionFull()
        {
            _animations.DestroyAndClear();
            Show();
            // Uses the same shrink and fade as disappearing, but with a longer bounce, and also
            // ends hidden.
            _animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>()
                .Setup(currentScale, 0.2f, 0, 0.5f, EasingType.BounceInOut)
                .Play());
            _animations.Add(gameObject.AddComponent<UIAnimationAlphaPanel>()
                .Setup(1.0f, 0.0f, 0, 0.5f, EasingType.Linear)
                .Play());
            _animations.GetLongest().SetOnFinish(Hide);
        }

        private void PlayCounterChange(int deltaFrom, int deltaTo)
        {
            _animations.DestroyAndClear();
            Show();
            // Both texts are computed up front. The events animation swaps the first for the
            // second while the plate bounces.
            var textFrom = (GetMissionsCount() + deltaFrom).ToString();
            var textTo = (GetMissionsCount() + deltaTo).ToString();
            StackLabel.nonLocalizedText = textFrom;
            _animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>()
                .Setup(currentScale, 0.2f, 0, 0.5f, EasingType.BounceInOut)
                .SetLoopParameters(isLooped: false)
                .Play());
            _animations.Add(gameObject.AddComponent<UIAnimationEvents>()
                .AddEvent(1f,(()=>StackLabel.nonLocalizedText = textTo))
                .Setup(0, 0.3f, EasingType.Linear)
                .Play());
            // The bounce ends at scale 0.2, so the full size for the current selection is restored
            // when the longest animation finishes.
            _animations.GetLongest().SetOnFinish(() => transform.localScale = Vector3.one * currentScale);
        }

        private void PlayShow()
        {
            _animations.DestroyAndClear();
            Show();
            _animations.Add(gameObject.AddComponent<UIAnimationScaleAbsolute>()
                .Setup(5.0f, currentScale, 0, 0.35f, EasingType.CircularOut)
                .Play());
            _animations.Add(gameObject.AddComponent<UIAnimationAlphaPanel>()
                .Setup(0.0f, 1.0f, 0, 0.2f, EasingType.Linear)
                .Play());
        }

        public bool IsAnimating()
        {
            // Press and release skip their tweens while this is true, so they don't override the
            // animated scale.
            return _animations.IsPlaying() || KeyBlockAnimations.IsPlaying();
        }
        
        public override void OnPlateClicked()
        {
            base.OnPlateClicked();
        }

        public override void OnPlatePress()
        {
            if (!IsAnimating())
            {
                // A press squeezes the plate to 87 percent of its current scale, e.g. 1.33 × 0.87
                // ≈ 1.16 when selected.
                var tween = TweenScale.Begin(gameObject, 0.1f, Vector2.one * currentScale * 0.87f);
                tween.method = UITweener.Method.EaseInOut;
            }
            base.OnPlatePress();
        }

        public override void OnPlateRelease()
        {
            if (!IsAnimating())
            {
                var tween = TweenScale.Begin(gameObject, 0.1f, Vector2.one * currentScale);
                tween.method = UITweener.Method.EaseInOut;
            }
            base.OnPlateRelease();
        }

        private bool PlateIsVisible()
        {
            // Projects the node's corners, offset by the collider size, into viewport space, where
            // 0 to 1 spans the screen.
            Vector3 minimum = UnityEngine.Camera.main.WorldToViewportPoint(transform.position - _nodeSize);
            Vector3 maximum = UnityEngine.Camera.main.WorldToViewportPoint(transform.position + _nodeSize);
            // The node counts as visible only if it overlaps the screen horizontally and the
            // padded band vertically. A node behind the top or bottom UI therefore counts as off
            // screen.
            return maximum.x >= 0.0f && minimum.x <= 1.0f && maximum.y >= _paddingBottom && minimum.y <= 1.0f - _paddingTop;
        }

        private void UpdateMarker()
        {
            if (IsShown && !PlateIsVisible())
            {
                // Paddings are measured only when the marker turns on, not every frame.
                if (!marker.activeSelf)
                    RecalculatePaddings();
                UpdateMarkerPosition();
                marker.SetActive(true);
            }
            else
            {
                marker.SetActive(false);
            }
        }

        private void UpdateMarkerPosition()
        {
            Vector3 viewportPosition = UnityEngine.Camera.main.WorldToViewportPoint(transform.position);
            // Clamped into the padded viewport band, so the marker sits on the edge nearest the
            // node.
            viewportPosition.x = Mathf.Clamp(viewportPosition.x, 0.0f, 1.0f);
            viewportPosition.y = Mathf.Clamp(viewportPosition.y, _paddingBottom, 1.0f - _paddingTop);
            marker.transform.position = UnityEngine.Camera.main.ViewportToWorldPoint(viewportPosition);

            Vector3 direction = (transform.position - marker.transform.position).normalized;
            // Turns the marker so its up axis points from its edge position toward the node.
            marker.transform.localRotation = Quaternion.FromToRotation(Vector3.up, direction);
        }

        public void UpdateIcon()
        {
            // The icon and any briefing icon are rebuilt from scratch on every call.
            if (_icon != null)
            {
                _icon.Remove();
                _icon = null;
            }
            KeyIconOffset.DestroyChildren();

            MissionRef mission = CurrentMission;
            // With no mission, or while not shown, the plate is left without an icon.
            if (mission == null || !IsShown)
                return;
            if (mission.icon_ref != null)
                _icon = MissionIcon.Create(mission.icon_ref);
            if (_icon != null)
            {
                GameObject iconPlate = _icon.gameObject;
                if (iconPlate.transform.parent != IconContainer)
                    Utils.PlaceUnder(iconPlate, IconContainer);
                var avaliable = Env.play.rules.IsMissionRequirementsMet(CurrentMission.id, Env.serverTime.UtcNow);
                _icon.SetAvailability(avaliable);
                
                // Adds a random delay of 0 to 2 seconds to the icon's animations. A further 0 to
                // 1.5 seconds is added to each child animation below.
                _icon.AnimationsDelay += UnityEngine.Random.Range(0, 2.0f);

                if (_icon.DistanceIconOffset != null)
                {
                    // Sniper missions show the long-distance badge, and every other weapon type
                    // shows short distance.
                    bool longDistance = mission.weapon_required == WeaponType.Sniper;
                    LongDistanceIcon.SetActive(longDistance);
                    ShortDistanceIcon.SetActive(!longDistance);
                    DistanceTypeBG.color = _icon.DistanceIconBGColor;
                    DistanceTypeIcon.transform.localPosition = _icon.DistanceIconOffset.localPosition;
                    DistanceTypeIcon.gameObject.SetActive(true);
                }
                else
                {
                    DistanceTypeIcon.gameObject.SetActive(false);
                }

                if (_icon.StackIconOffset != null)
                    StackIcon.localPosition = _icon.StackIconOffset.localPosition;

                _icon.SetWeaponType(mission.weapon_required);
                
                // IsKeyMission is reassigned only when an icon exists; without one it keeps its
                // previous value.
                IsKeyMission = mission.mission_type == MissionType.boss ||
                               mission.mission_type == MissionType.story ||
                               mission.mission_type == MissionType.endless;

				if (IsKeyMission)
				{
					// && binds tighter than ||, so a promo chapter alone demotes the mission. The
					// pack status matters only when asset bundles are in use.
					if (Env.props.UseAssetBundles &&
					    mission.chapter_ref.GetStatus() !=  DLC.AssetBundlePack.Status.UpToDate &&
					    mission.chapter_ref.GetStatus() !=  DLC.AssetBundlePack.Status.Unloaded ||
					    mission.chapter_ref.Get_promo())
						IsKeyMission = false;
				}
				
                if (IsKeyMission)
                {
                    var label = string.Empty;
                    switch (mission.mission_type)
                    {
                        case MissionType.boss: label = Strings.GetString("LID_BOSS_LOCATED"); break;
                        case MissionType.story: label = Strings.GetString("LID_INTEL_LOCATED"); break;
                        case MissionType.endless: label = Strings.GetString("LID_UNIQUE_MISSION"); break;
                    }                                        
                    UIAnimationPresets.SetTextAndAnimate(KeyLabel, label);

                    var iconBriefingPath = mission.icon_prefab_path_briefing;
                    if (!string.IsNullOrEmpty(iconBriefingPath))
                    {
                        var iconBriefing = Utils.LoadAndInstantiate(iconBriefingPath);
                        Utils.PlaceUnder(iconBriefing, KeyIconOffset);
                        // Every widget of the briefing icon, including inactive ones, is forced to
                        // depth 13.
                        Array.ForEach(iconBriefing.GetComponentsInChildren<UIWidget>(true), w => w.depth = 13);
                    }
                }
                // Key missions keep the depth recorded in SetState, and others sit one below it,
                // so key plates draw on top.
                _panel.depth = IsKeyMission ? _panelDefaultDepth : _panelDefaultDepth - 1;
                float delayRandom = UnityEngine.Random.Range(0f, 1.5f);

                Array.ForEach(iconPlate.GetComponentsInChildren<UIAnimation.UIAnimation>(true), a =>
                    { a.delayBeforeStart += delayRandom; a.lod = 1; });
            }
        }

        private void UpdateTimer()
        {
            if (CurrentMission == null)
                return;
            DateTime endDate;
            var now = Env.serverTime.UtcNow;
            // Endless missions count down to the end of the endless lock; all other missions count
            // down to their reset time.
            if (CurrentMission.mission_type == MissionType.endless)
            {
                endDate = Env.play.rules.GetEndlessModeRules().GetEndlessModeLockEndTime();
                // Once the lock has run out while the timer is still showing, the endless icon is
                // refreshed.
                if (now >= endDate && TimerLabel.gameObject.activeSelf)
                {
                    var endlessIcon = _icon as EndlessMissionIcon;
                    if (endlessIcon != null)
                        endlessIcon.SetIcon();
                }
            }
            else
                endDate = Env.play.GetTimeWhenMissionResets(CurrentMission);
            
            // The timer is hidden during a reorganisation and once the end time has passed.
            if (_campaignScreen.IsReorganizing || now > endDate)
            {
                TimerLabel.gameObject.SetActive(false);
            }
            else
            {
                TimerLabel.gameObject.SetActive(true);
                var timeLeft = endDate - now;
                // TotalHours is shown, so any whole days are kept in the hours: 1 day 2h 3m 4s
                // reads 26:03:04.
                TimerLabel.nonLocalizedText = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);
            }
        }

        private void UpdateState()
        {
            // The mission with the lowest order_number represents the stack. This is null when the
            // set is empty.
            var missionToRepresent = _missions.OrderBy(m => m.order_number).FirstOrDefault();
            if (CurrentMission != missionToRepresent)
                CurrentMission = missionToRepresent;
            RefreshVisibility();

            if (CurrentMission != null)
            {
                var missions = GetMissionsCount();
                StackLabel.nonLocalizedText = (missions).ToString();
                // The count badge is the label's parent and appears only for two or more missions,
                // e.g. 2 shows it and 1 hides it.
                StackLabel.transform.parent.gameObject.SetActive(missions > 1);
                UpdateTimer();
            }
        }

        private int GetMissionsCount()
        {
            return _missions.Count;
        }

        private void RefreshVisibility()
        {
            // All three conditions must hold, so a plate emptied by RemoveMission deactivates even
            // while shown.
            var visible = IsShown &&
                          !_isHidden &&
                          GetMissionsCount() > 0;
            gameObject.SetActive(visible);
        }

        private void RecalculatePaddings()
        {
            // Turns the restriction widget's bottom and top edges into viewport fractions, taking
            // local y 0 as mid-screen. With a height of 1000, a centre of 0, a bottom edge at -400
            // and a top edge at 300, paddingBottom is 0.1 and paddingTop is 0.2, so the marker
            // stays between 0.1 and 0.8.
            var markerRestrictionWidgetY = _markerRestrictionWidget.transform.localPosition.y;
            var markerRestrictionWidgetSides = _markerRestrictionWidget.GetSides(_markerRestrictionWidget.transform);
            var screenHeight = Utils.GetHeight();
            _paddingBottom = 0.5f + (markerRestrictionWidgetY + markerRestrictionWidgetSides[3].y) / screenHeight;
            _paddingTop = 0.5f - (markerRestrictionWidgetY + markerRestrictionWidgetSides[1].y) / screenHeight;
        }

        private Vector3 _defaultScale = Vector3.one;
        
        private void Awake()
        {
            // Captures the prefab's scale, alpha and depth so Clear can return a reused plate to
            // them.
            _panel = GetComponent<UIPanel>();
            _defaultScale = transform.localScale;
            if (_panel != null) {
                _defaultAlpha = _panel.alpha;
                _defaultDepth = _panel.depth;
            }
        }
        
        private void Start()
        {
            // World size of the collider, used as the offset in the visibility test.
            _nodeSize = collider.bounds.size;
        }

        private void LateUpdate()
        {
            UpdateMarker();
            // The marker follows the camera every frame, while the timer text refreshes once a
            // second.
            if (_timerDoRarely.DoEvery(1.0f))
                UpdateTimer();
        }

        private void OnDestroy()
        {
            if (_icon != null)
            {
                _icon.Remove();
                _icon = null;
            }
        }

        private void OnDisable()
        {
            // Disabling releases the icon, and UpdateIcon recreates it when the plate is shown
            // again.
            if (_icon != null)
            {
                _icon.Remove();
                _icon = null;
            }
        }
    }
}
