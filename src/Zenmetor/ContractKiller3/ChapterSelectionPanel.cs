/*
 * Shows a horizontally scrolling strip of chapter plates, one per visible non-elite chapter, each
 * paired with the elite chapter of the same episode, and reports the chosen chapter through a
 * callback. Awake builds the plates and hooks the TabControl, so it must run before Init, Show or
 * Select, which rely on _tabControl and _plates. A tab click goes through the private
 * Select(TabButton), which restores the plate's saved mode, sets the mode switcher and invokes the
 * callback. Switcher changes come back through OnModeChanged, and an override message rebuilds the
 * strip in OnOverrideChanged.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ChapterSelectionPanel : MonoBehaviour, Message.ISubscriber, MessageOverrideChanged.ISubscriber
    {
        /// <summary>
        /// Keyed by chapter id; an elite chapter's id maps to the same plate as its normal chapter,
        /// so a lookup by either id finds the shared plate.
        /// </summary>
        private Dictionary<string, ChapterSelectionPlate> _plates = new Dictionary<string, ChapterSelectionPlate>();
        private Action<ChapterRef> _onSelectionChanged;

        /// <summary>
        /// Guards Show and Hide so a repeated call does not restart the slide animation.
        /// </summary>
        private bool _isShown;
        /// <summary>
        /// Resting on-screen position, captured in Awake before any animation moves the transform.
        /// </summary>
        private Vector3 _localPos;
        private ChapterSelectionPlate _selectedItem;
        private TabControl _tabControl;
        private ScrollViewAutoScroll _autoScroll;
        /// <summary>
        /// The requested switcher state, kept so Refresh can reapply it after plate states change.
        /// </summary>
        private bool _isModeSwitcherEnabled;

        public UIScrollView ScrollView;
        public UIGrid Grid;

        public UIScrollBar ScrollBar;
        public GameObject LeftArrow;
        public GameObject RightArrow;

        public PVEModeSwitcher ModeSwitcher;

        public ChapterRef selectedChapter
        {
            get
            {
                // Null while no plate is selected; otherwise the plate's normal or elite chapter,
                // depending on the switcher's current mode.
                return _selectedItem != null ? _selectedItem.GetChapter(ModeSwitcher.currentMode) : null;
            }
        }

        public void Select(ChapterRef chapter)
        {
            if (chapter == null)
            {
                return;
            }

            ChapterSelectionPlate plate = null;

            // Because elite ids share their normal plate, an elite chapter also resolves here; the
            // equality check decides whether to save Normal or Elite before selecting the tab.
            if (_plates.TryGetValue(chapter.id, out plate))
            {
                if (plate.NormalChapter.Equals(chapter) || plate.EliteChapter.Equals(chapter))
                {
                    plate.SaveMode((plate.NormalChapter == chapter) ? ChapterMode.Normal : ChapterMode.Elite);
                    // Selecting the tab raises OnSelected, which reaches Select(TabButton); that
                    // call reloads the mode just saved.
                    _tabControl.SelectItem(plate.tabButton, true, true);
                }
            }
        }

        public void Refresh()
        {
            foreach (KeyValuePair<string, ChapterSelectionPlate> kvp in _plates)
            {
                kvp.Value.Refresh();
            }

            // Plate states may have changed, and with them whether the selected plate has elite
            // mode unlocked, so the switcher's visibility and blocker are recomputed.
            EnableModeSwitcher(_isModeSwitcherEnabled);
        }

        public void Init(Action<ChapterRef> onSelectionChanged)
        {
            _onSelectionChanged = onSelectionChanged;

            ModeSwitcher.Init(OnModeChanged);

            // Starts hidden; a caller must call EnableModeSwitcher to show it.
            EnableModeSwitcher(false);

            foreach (KeyValuePair<string, ChapterSelectionPlate> kvp in _plates)
            {
                kvp.Value.Refresh();
            }

            Show(0.5f);
        }

        public void EnableModeSwitcher(bool enable = true)
        {
            _isModeSwitcherEnabled = enable;
            // The switcher appears only when it is requested, a plate is selected, that plate has
            // an elite chapter and the tutorial allows it.
            var isEnabled = enable && _selectedItem != null && _selectedItem.HasEliteMode && TutorialProps.CanUseEliteModeSwitcher;
            ModeSwitcher.gameObject.SetActive(isEnabled);
            if (isEnabled)
                ModeSwitcher.blocker.SetActive(!_selectedItem.EnabledEliteMode);
        }

        public void Show()
        {
            Show(0.0f);
        }

        public void Show(float delay)
        {
            if (_isShown)
            {
                return;
            }

            this.gameObject.SetActive(true);

            // Slides in from 200 units above the resting position over half a second after the
            // given delay.
            this.gameObject.AddMissingComponent<UIAnimationMoveAbsolute>().Setup(offScreenPos, _localPos, delay, 0.5f, Interpolators.EasingType.CircularOut).ForcePlay(null);
            _isShown = true;

            _tabControl.IsEnabled = true;
        }

        public void Hide()
        {
            if (!_isShown)
            {
                return;
            }

            // The object is deactivated only after the slide-out finishes, so the animation
            // remains visible while it plays.
            this.gameObject.AddMissingComponent<UIAnimationMoveAbsolute>().Setup(_localPos, offScreenPos, 0.0f, 0.5f, Interpolators.EasingType.Linear).ForcePlay(
                delegate() { this.gameObject.SetActive(false); });
            _isShown = false;

            _tabControl.IsEnabled = false;
        }

        private void Awake()
        {
            _localPos = transform.localPosition;

            UIPanel uiPanel = ScrollView.GetComponent<UIPanel>();
            Vector4 region = uiPanel.baseClipRegion;
            // Widens the scroll view's clip region to the value from Utils.GetWidth.
            region.z = Utils.GetWidth();

            uiPanel.baseClipRegion = region;

            Transform gridTransform = Grid.transform;
            Vector3 gridLocalPos = gridTransform.localPosition;
            // Shifts the grid left so the first cell sits at the left edge; for example, with
            // cellWidth 300 and width 1280, x becomes -490, half a cell right of -640, the left
            // edge of a centred 1280-wide region.
            gridLocalPos.x = (Grid.cellWidth - Utils.GetWidth())/2;

            gridTransform.localPosition = gridLocalPos;

            _tabControl = Grid.GetComponent<TabControl>();
            _tabControl.OnSelected += Select;
            // Hidden chapters are excluded, and the rest are placed in ascending order, which sets
            // the left-to-right order of the plates.
            var chapters = Env.play.reference.GetAll<ChapterRef>().Where(delegate(ChapterRef c) { return !c.Get_hidden(); }).OrderBy(delegate(ChapterRef c) { return c.order; });
            Populate(chapters);

            _autoScroll = ScrollView.GetComponent<ScrollViewAutoScroll>();

            GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnScrolled()
        {
            // At value 0 only the right arrow shows, at 1 only the left arrow, and between them
            // both.
            LeftArrow.SetActive(ScrollBar.value > 0.0f);
            RightArrow.SetActive(ScrollBar.value < 1.0f);
        }

        public void OnOverrideChanged()
        {
            var chapters = Env.play.reference.GetAll<ChapterRef>().Where(delegate(ChapterRef c) { return !c.Get_hidden(); }).OrderBy(delegate(ChapterRef c) { return c.order; });
            // Existing plates are reused through _plates, and only chapters without a plate get a
            // new instance.
            Populate(chapters);
            Refresh();
            if (_selectedItem != null)
            {
                // Keeps the current selection in view after the grid has been repositioned.
                _autoScroll.ScrollTo(_selectedItem.transform);
                ScrollView.UpdateScrollbars(true);
            }
        }

        private Vector3 offScreenPos
        {
            get 
            { 
                return _localPos + new Vector3(0.0f, 200.0f, 0.0f);
            }
        }


        /// <summary>
        /// Each normal chapter gets a plate; elite chapters are skipped here and attached to the
        /// plate of the normal chapter with the same episode_id.
        /// </summary>
        private void Populate(IOrderedEnumerable<ChapterRef> chapters)
        {
            foreach (ChapterRef chapter in chapters)
            {
                if (chapter.elite)
                {
                    continue;
                }

                ChapterSelectionPlate plate;

                if (!_plates.TryGetValue(chapter.id, out plate))
                {
                    GameObject go = Utils.LoadAndInstantiate(ChapterSelectionPlate.PREFAB_PATH);
                    Utils.PlaceUnderAndApplyLayer(go, Grid.transform);

                    plate = go.GetComponent<ChapterSelectionPlate>();
                    _plates.Add(chapter.id, plate);
                }

                // Re-enumerates the ordered query and picks the first elite chapter of this
                // episode; null means the plate has no elite mode.
                ChapterRef eliteChapter = chapters.FirstOrDefault(delegate(ChapterRef c) { return c.elite && c.episode_id == chapter.episode_id; });

                if (eliteChapter != null)
                {
                    ChapterSelectionPlate eliteChapterPlate;

                    if (!_plates.TryGetValue(eliteChapter.id, out eliteChapterPlate))
                    {
                        // Maps the elite id to the normal plate, which lets Select(ChapterRef)
                        // find it by an elite chapter.
                        _plates.Add(eliteChapter.id, plate);
                    }
                }

                // Init resets the plate's state to NONE, so its visuals are reapplied on every
                // populate.
                plate.Init(chapter, eliteChapter);
                plate.dragScrollView.scrollView = ScrollView;
                _tabControl.AddButton(plate.tabButton);
            }

            // Lays out the new cells and returns the scroll view to its start after the plates
            // change.
            Grid.Reposition();
            ScrollView.ResetPosition();
        }

        private void Select(TabButton button)
        {
            ChapterRef chapter = null;

            if (button != null)
            {
                _selectedItem = button.gameObject.GetComponent<ChapterSelectionPlate>();

                if (_selectedItem != null)
                {
                    ChapterMode mode = _selectedItem.LoadMode();

                    // A saved Elite mode falls back to Normal and is persisted when the elite
                    // chapter is locked.
                    if ((mode == ChapterMode.Elite) && Env.play.IsChapterLocked(_selectedItem.EliteChapter))
                    {
                        mode = ChapterMode.Normal;
                        _selectedItem.SaveMode(mode);
                    }

                    ModeSwitcher.SelectMode(mode);

                    // Reads the mode back from the switcher so the reported chapter matches what
                    // the switcher shows.
                    chapter = _selectedItem.GetChapter(ModeSwitcher.currentMode);
                }
            }

            // A null button or a button without a plate reports a null chapter.
            LangUtils.InvokeEvent(_onSelectionChanged, chapter);

            if (button != null)
            {
                _autoScroll.ScrollTo(button.transform);
                ScrollView.UpdateScrollbars(true);
            }
        }

        private void OnModeChanged(ChapterMode newMode)
        {
            if (_selectedItem == null)
            {
                return;
            }

            // Persists the choice so the next selection of this plate restores it.
            _selectedItem.SaveMode(newMode);

            LangUtils.InvokeEvent(_onSelectionChanged, _selectedItem.GetChapter(newMode));

            _autoScroll.ScrollTo(_selectedItem.transform);
            ScrollView.UpdateScrollbars(true);
        }
    }
}
