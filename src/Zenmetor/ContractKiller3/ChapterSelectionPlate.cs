/*
 * Displays one episode tile that pairs a normal chapter with an optional elite chapter. Refresh
 * derives a State from the chapters' lock and completion status, and ApplyState copies the
 * matching inspector StateData onto the button, icon, glow and labels. The last chosen mode is
 * kept in PlayerPrefs under the normal chapter's id. Awake must run before Init, because
 * ApplyState uses the tabButton it caches.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using NGUIControlsLibrary;
using System;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ChapterSelectionPlate : MonoBehaviour
    {
        public const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/ChapterSelectionPlate";
        /// <summary>
        /// Appended to the normal chapter id to build the PlayerPrefs key; for example, "ch1"
        /// becomes "ch1_LAST_SELECTED_MODE".
        /// </summary>
        public const string LAST_SELECTED_MODE_CHAPTER_POSTFIX = "_LAST_SELECTED_MODE";

        public LabelLocalization ChapterName;
        public GameObject Badge;
        public LabelLocalization BadgeLabel;
        public LabelLocalization StatusLabel;
        public UIButton Button;
        public UISprite Icon;
        public UISprite IconShadow;
        public UISprite Glow;

        /// <summary>
        /// Order matters: EnabledEliteMode treats every value after NORMAL_COMPLETED as elite.
        /// Refresh never yields ELITE_NOT_AVAILABLE, and NONE comes only from Init.
        /// </summary>
        public enum State
        {
            NONE,
            NORMAL_NOT_AVAILABLE,
            NORMAL_AVAILABLE,
            NORMAL_COMPLETED,
            ELITE_NOT_AVAILABLE,
            ELITE_AVAILABLE,
            ELITE_COMPLETED,
        };

        [Serializable]
        public class StateData
        {
            public State State;
            public Color StatusLabelColor;
            public string StatusLID;
            public string IconSpriteName;
            public bool HasShadow;
            public Color GlowColor;

            public Color ButtonNormalColor;
            public Color ButtonPressedColor;

            public string ButtonSpriteName;

            public Vector2 IconSizes;
            public Vector2 GlowPosition;
        }

        /// <summary>
        /// One entry per visual state, filled in the inspector; every state Refresh can produce
        /// needs an entry whose State matches.
        /// </summary>
        public StateData[] stateDataList = new StateData[5];

        State _currentState;
        ChapterRef _normalChapter;
        ChapterRef _eliteChapter;
        /// <summary>
        /// Captured in Awake and restored when the chapter is not available, because ApplyState
        /// otherwise overwrites the label colour.
        /// </summary>
        Color _defaultChapterNameColor;

        public ChapterRef NormalChapter { get { return _normalChapter; } }
        public ChapterRef EliteChapter { get { return _eliteChapter; } }
        public bool HasEliteMode { get { return _eliteChapter != null; } }
        public bool EnabledEliteMode { get { return _currentState > State.NORMAL_COMPLETED; } }
        public TabButton tabButton { get; private set; }
        public UIDragScrollView dragScrollView { get; private set; }

        private void Awake()
        {
            tabButton = GetComponent<TabButton>();
            dragScrollView = GetComponent<UIDragScrollView>();

            _defaultChapterNameColor = ChapterName.GetComponent<UILabel>().color;
        }

        public void Init(ChapterRef normalChapter, ChapterRef eliteChapter)
        {
            _normalChapter = normalChapter;
            _eliteChapter = eliteChapter;
            // NONE never equals a computed state, so the following Refresh always applies visuals.
            _currentState = State.NONE;

            Refresh();
        }

        public ChapterRef GetChapter(ChapterMode mode)
        {
            switch (mode)
            {
                case ChapterMode.Elite:
                    return _eliteChapter;
            }

            // Normal is the fallback for any mode other than Elite.
            return _normalChapter;
        }

        public void Refresh()
        {
            State newState = State.NORMAL_NOT_AVAILABLE;

            ChapterRef stateRelatedChapter = _normalChapter;

            if (!Env.play.IsChapterLocked(_normalChapter))
            {
                // The elite chapter is considered only once the normal one is unlocked; an
                // unlocked elite then drives both the state and the displayed chapter.
                if (!Env.play.IsChapterLocked(_eliteChapter))
                {
                    stateRelatedChapter = _eliteChapter;

                    if (Env.play.IsChapterCompleted(_eliteChapter))
                    {
                        newState = State.ELITE_COMPLETED;
                    }
                    else
                    {
                        newState = State.ELITE_AVAILABLE;
                    }
                }
                else
                {
                    // For example, a completed normal chapter with a locked elite chapter gives
                    // NORMAL_COMPLETED, shown with the normal chapter's data.
                    if (Env.play.IsChapterCompleted(_normalChapter))
                    {
                        newState = State.NORMAL_COMPLETED;
                    }
                    else
                    {
                        newState = State.NORMAL_AVAILABLE;
                    }
                }
            }

            if (_currentState == newState)
            {
                // Skips ApplyState when nothing changed, so visuals are only rebuilt on a state
                // transition.
                return;
            }

            _currentState = newState;

            ApplyState(stateRelatedChapter);
        }

        public void ApplyState(ChapterRef activeChapter)
        {
            StateData stateData = stateDataList.FirstOrDefault(delegate(StateData d) { return d.State == _currentState; });

            foreach (TweenColor tc in Button.tweenTarget.GetComponents<TweenColor>())
            {
                // Removes colour tweens from the tween target so a running tween cannot keep
                // changing the colours set below.
                Destroy(tc);
            }

            Button.normalSprite = stateData.ButtonSpriteName;
            Button.defaultColor = stateData.ButtonNormalColor;
            Button.pressed = stateData.ButtonPressedColor;

            // Lets the tab button pick up the new sprite and colours before they are applied.
            tabButton.RefreshButtonInfos();

            UIButtonColor.State bs = Button.state;
            // Switching to Disabled and straight back, both immediately, forces the button to
            // repaint with the new colours for its current state.
            Button.SetState(UIButtonColor.State.Disabled, true);
            Button.SetState(bs, true);

            StatusLabel.nonLocalizedText = Strings.GetString(stateData.StatusLID);
            StatusLabel.label.color = stateData.StatusLabelColor;
            Icon.spriteName = stateData.IconSpriteName;
            Icon.width = (int) stateData.IconSizes.x;
            Icon.height = (int) stateData.IconSizes.y;

            // The shadow reuses the icon sprite and size, and is only updated when the state
            // enables it.
            IconShadow.enabled = stateData.HasShadow;            
            
            if (stateData.HasShadow)
            {
                IconShadow.spriteName = stateData.IconSpriteName;
                IconShadow.width = (int) stateData.IconSizes.x;
                IconShadow.height = (int) stateData.IconSizes.y;
            }

            Glow.color = stateData.GlowColor;
            Glow.transform.localPosition = stateData.GlowPosition;
                        
            ChapterName.nonLocalizedText = Strings.GetString(activeChapter.lid_episode);
            
            Badge.SetActive(Env.play.IsWithBadge(activeChapter));
            BadgeLabel.nonLocalizedText = Strings.GetString(activeChapter.Get_lid_badge_text());

            if (_currentState != State.NORMAL_NOT_AVAILABLE)
            {
                // Locked plates keep the default label colour; all other states use the colour
                // parsed from the chapter's name_color.
                ChapterName.label.color = NGUIText.ParseColor(activeChapter.name_color);
            }
            else
            {
                ChapterName.label.color = _defaultChapterNameColor;
            }
        }

        public ChapterMode LoadMode()
        {
            // A missing key returns 0, cast to ChapterMode.
            return (ChapterMode)PlayerPrefs.GetInt(_normalChapter.id + LAST_SELECTED_MODE_CHAPTER_POSTFIX);
        }

        public void SaveMode(ChapterMode mode)
        {
            // Both modes are stored under the normal chapter's id, so one key holds the plate's
            // choice.
            PlayerPrefs.SetInt(_normalChapter.id + LAST_SELECTED_MODE_CHAPTER_POSTFIX, (int)mode);
        }
    }
}
