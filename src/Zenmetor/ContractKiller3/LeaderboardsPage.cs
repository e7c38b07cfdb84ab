/*
 * Drives a scrolling leaderboard by requesting the top entries and the local player's entry,
 * waiting for both replies, then building one plate per entry in a grid. When the player ranks
 * outside the list, it adds a separate low plate and a "more" divider. Subclasses supply the two
 * requests and may add search; their replies arrive in OnLeaderboardEntriesReceived and
 * OnLeaderboardMyEntryReceived, which each call ActionComplete. _actionsToDo counts pending
 * replies: UpdateLeaderBoards will not start while it is above zero, and plates are shown only
 * when it falls to zero. Updates do nothing until Init has supplied an id.
 */
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Abstract leaderboards page.
    /// </summary>
    public abstract class LeaderboardsPage : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Seconds that subclasses pass as the timeout of a search request.
        /// </summary>
        protected const float SEARCHING_TIMEOUT = 60;
        /// <summary>
        /// Reference key for the minimum seconds between fresh requests; OnLeaderboardsUpdated uses
        /// 20 when the reference has no value.
        /// </summary>
        private const string GET_REQUEST_INTERVAL = "get_leaderboards_entries_request_interval_sec";
        /// <summary>
        /// Resource path of the divider shown above the low plate when the player ranks outside the
        /// list.
        /// </summary>
        private const string MORE_PREFAB = "GUI/Menu/Prefabs/LeaderboardMorePlate";

        /// <summary>
        /// Plate for the local player's own entry; Awake destroys any inspector-assigned instance
        /// and ShowPlayerLeaderboardEntry creates one on demand.
        /// </summary>
        public LeaderboardPlate LowPlate;
        /// <summary>
        /// Height reserved below the scroll view when the low plate is placed outside it.
        /// </summary>
        public int LowPlateSize;
        public GameObject loadingPlate;
        public GameObject errorPlate;
        public GameObject titleObject;
        public LabelLocalization statusLabel;

        public UIButton SearchButton;
        public UIInput SearchFieldInput;

        /// <summary>
        /// Replies still awaited: set to 2 for fresh requests or 1 when reusing cached data, and
        /// decremented by ActionComplete. Plates are built only when it reaches zero or below.
        /// </summary>
        protected int _actionsToDo = 0;
        /// <summary>
        /// Top entries from the last successful reply; null after a failed reply or before any
        /// reply.
        /// </summary>
        protected List<RankedLeaderboardEntry> _allEntries;
        protected RankedLeaderboardEntry _myEntry;
        /// <summary>
        /// Every plate made by CreateLeaderboardPlate except the low plate; CleanUp removes all of
        /// them.
        /// </summary>
        protected List<LeaderboardPlate> _plates = new List<LeaderboardPlate>();

        protected string _id;
        protected int _maxEntries;
        protected string _platePrefabPath;
        /// <summary>
        /// Divider created on first need and then only hidden or shown across refreshes.
        /// </summary>
        protected GameObject morePlate = null;

        /// <summary>
        /// Leaderboard id of the last sent requests; a different id forces new requests even inside
        /// the interval.
        /// </summary>
        private string _lastRequestWasSentForEvent = string.Empty;
        /// <summary>
        /// Bottom anchor offset of the scroll panel as captured in Init, restored before the view
        /// is shrunk for the low plate.
        /// </summary>
        private int _initialScrollViewBottomOffset = 0;

        protected UIScrollView _scrollView = null;
        protected UIGrid _uiGrid = null;
        protected Transform _uiGridTr = null;

        /// <summary>
        /// Plate that autoscroll moves to after a rebuild, normally the local player's plate.
        /// </summary>
        protected Transform _scrollTarget = null;
        /// <summary>
        /// Helper object placed under the scroll target and shifted up by half the target's height,
        /// so autoscroll aims there instead of at the plate's own position.
        /// </summary>
        protected GameObject _scrollTargetBorder = null;

        protected ScrollViewAutoScroll _autoScroll = null;

        private string _theme = "Normal";
        /// <summary>
        /// Optional listener told the player's entry, or null, each time it is resolved.
        /// </summary>
        private System.Action<RankedLeaderboardEntry> _onLeaderboardPlayerEntryReceived;

        protected string _searchingValue;

        /// <summary>
        /// Realtime seconds since startup when requests were last sent, compared against the
        /// interval in OnLeaderboardsUpdated.
        /// </summary>
        protected float _lastTimeEntryRequestWasSent;

        protected abstract void GetLeaderboardsEntriesByRank();

        protected abstract void GetMyLeaderboards();

        public string theme
        {
            get
            {
                return _theme;
            }
            // A changed theme re-initialises existing plates in place and recolors the low plate,
            // without sending any request.
            set
            {
                if (_theme == value)
                {
                    return;
                }
                _theme = value;
                ShowLeaderboardEntries(false);
                InitLeaderboardPlate(LowPlate, _myEntry, _scrollView, true, _theme);
            }
        }

        private void Awake()
        {
            //Replace object (object will care if it was changed in inspector)
            if (LowPlate != null)
            {
                // Destruction happens at the end of the frame, but afterwards LowPlate compares
                // equal to null, so the next display creates a fresh one from _platePrefabPath.
                Destroy(LowPlate.gameObject);
            }
        }

        private void OnEnable()
        {
            // Every enable starts a refresh and every disable removes the plates, so reopening the
            // page always rebuilds its rows.
            UpdateLeaderBoards();
        }

        private void OnDisable()
        {
            CleanUp();
        }

        private void OnDestroy()
        {
            // Cached data is released with the component.
            _allEntries = null;
            _myEntry = null;
        }

        /// <summary>
        /// Initializes the specified id.
        /// </summary>
        /// <param name="id">Id.</param>
        /// <param name="maxEntries"> Max entries </param>
        /// <param name="platePrefabPath">Plate prefab path.</param>
        /// <param name="scrollView">Scroll view.</param>
        /// <param name="uiGrid">UI grid.</param>
        public void Init(string id, int maxEntries, string platePrefabPath, UIScrollView scrollView, UIGrid uiGrid,  System.Action<RankedLeaderboardEntry> onLeaderboardPlayerEntryReceived = null)
        {
            _id = id;
            _maxEntries = maxEntries;

            // Init may be called again; a new prefab path discards the low plate so it is rebuilt
            // from the new prefab.
            if (_platePrefabPath != platePrefabPath && LowPlate != null)
            {
                LowPlate.Remove();
                LowPlate = null;
            }

            // The divider stays hidden until the next display decides whether the player is
            // outside the list.
            if (morePlate != null)
                morePlate.SetActive(false);

            _platePrefabPath = platePrefabPath;
            // Captured on every Init, and ResetScrollViewSize later restores the panel to this
            // value.
            _initialScrollViewBottomOffset = scrollView.GetComponent<UIPanel>().bottomAnchor.absolute;
            _scrollView = scrollView;
            _autoScroll = _scrollView.GetComponent<ScrollViewAutoScroll>();
            _uiGrid = uiGrid;
            _uiGridTr = _uiGrid.transform;
            _onLeaderboardPlayerEntryReceived = onLeaderboardPlayerEntryReceived;

            if (SearchFieldInput != null)
            {
                SearchFieldInput.keyboardType = UIInput.KeyboardType.Default;
                // The search field uses the clan-name validator and the clan-name maximum length.
                SearchFieldInput.onValidate = UIUtil.InputValidationClanName;
                SearchFieldInput.characterLimit = Env.play.rules.consts.ClanNameLengthMax;
                SearchFieldInput.defaultText = GetDefaultSearchText();
            }
            // Resetting the counter lets an update start after Init even if an earlier request was
            // never answered.
            _actionsToDo = 0;
        }

        public void UpdateLeaderBoards()
        {
            if (string.IsNullOrEmpty(_id) || _actionsToDo > 0) // avoid leaderboards update while we are waiting for server response about the leaderboards
            {
                return;
            }

            // Plates are cleared and the loading plate shown before any request, so old rows never
            // appear while loading.
            CleanUp();
            loadingPlate.SetActive(true);
            errorPlate.SetActive(false);
            _uiGrid.gameObject.SetActive(false);

            if (titleObject != null)
            {
                titleObject.SetActive(false);
            }

            // Subclasses that need fresh server state sync first and OnLeaderboardsUpdated runs as
            // the sync callback; otherwise it runs at once.
            if (NeedSyncWithServerBeforeUpdate())
            {
                Env.leaderboards.SyncIfNeeded(OnLeaderboardsUpdated);
            }
            else
            {
                OnLeaderboardsUpdated();
            }

            // The divider gets the current theme even while hidden, so it is already colored when
            // shown.
            ApplyThemeToMorePlate();
        }

        protected virtual bool NeedSyncWithServerBeforeUpdate()
        {
            return false;
        }

        protected virtual string GetDefaultSearchText()
        {
            return string.Empty;
        }

        protected virtual void Search()
        {

        }

        /// <summary>
        /// Minimum length OnSearchTap requires; 1 means an empty field starts no search.
        /// </summary>
        protected virtual int GetMinNameLength()
        {
            return 1;
        }

        public void OnSearchTap()
        {
            if (SearchFieldInput.value.Length < GetMinNameLength())
                return;

            // The text is saved before the field is cleared, so Search and its reply can still use
            // it.
            _searchingValue = SearchFieldInput.value;
            SearchFieldInput.value = string.Empty;

            Search();
        }

        public void OnSearchInputChanged()
        {
            bool enable = true;
            // The button is enabled only once the text reaches the clan-name minimum, which is
            // separate from GetMinNameLength.
            if (SearchFieldInput.value.Length < Env.play.rules.consts.ClanNameLengthMin)
                enable = false;          
            
            SearchButton.SetEnabled(enable);
        }

        void OnLeaderboardsUpdated()
        {
            // Hides status text left from an earlier state.
            if (statusLabel != null)
                statusLabel.gameObject.SetActive(false);

            // avoid multiply request for the same page

            if (_actionsToDo > 0)
            {
                return; // we should wait for server response about leaderboards
            }

            float currentTime = Env.realTime.SinceStartup;

            // Fresh requests go out when more than the interval has passed or the id changed. With
            // the default 20, reopening the same leaderboard 15 seconds later reuses _allEntries
            // and _myEntry.
            if (currentTime - _lastTimeEntryRequestWasSent > RefUtils.GetFloatOrDefault(Env.play.reference, GET_REQUEST_INTERVAL, 20f) ||
               _lastRequestWasSentForEvent != _id)
            {
                //Awake callback for this leaderboard (competitions, pvp, clan events (competitions,pvp))
                _actionsToDo = 2; // int _actionsToDo; field will controll when leaderboards started and finished (by entries and for the player)
                loadingPlate.SetActive(true);
                errorPlate.SetActive(false);
                // Both requests go out together; each reply decrements the counter, so plates
                // appear only after the second one arrives, in either order.
                GetLeaderboardsEntriesByRank();
                GetMyLeaderboards();
                // Stamped at send time, so the interval counts from the request whether or not it
                // later succeeds.
                _lastTimeEntryRequestWasSent = currentTime;
                _lastRequestWasSentForEvent = _id;
            }
            else
            {
                _actionsToDo = 1; //Ignore leaderboards entries, when we should show entries because we already saw it
                loadingPlate.SetActive(false);
                errorPlate.SetActive(false);
                if (titleObject != null)
                {
                    titleObject.SetActive(true);
                }
                // Reports the cached player entry as a fresh reply would, then ActionComplete
                // drops the counter from 1 to 0 and rebuilds from cache.
                _onLeaderboardPlayerEntryReceived.InvokeEvent(_myEntry);
                ActionComplete(); //Finish update (activate requested pages)
            }
        }

        protected void OnLeaderboardEntriesReceived(GetLeaderboardEntriesByRankRangeMessage message)
        {
            if (this == null)  // check if Unity object is destroyed but not finished coroutine yet
            {
                return;
            }

            // On failure the entry list is cleared and the error plate shown, but the counter
            // still drops so the other reply can finish the update.
            if (message.succeeded)
            {
                _allEntries = message.response.entries;
                loadingPlate.SetActive(false);
                errorPlate.SetActive(false);
                if (titleObject != null)
                {
                    titleObject.SetActive(true);
                }
            }
            else
            {
                _allEntries = null;
                loadingPlate.SetActive(false);
                errorPlate.SetActive(true);
            }

            ActionComplete();
        }

        protected virtual void OnLeaderboardMyEntryReceived(GetLeaderboardEntriesMessage message)
        {
            if (this == null)  // check if Unity object is destroyed but not finished coroutine yet
            {
                return;
            }

            if (message.succeeded)
            {
                // A successful reply with no entries means the player is unranked, so no low plate
                // will be shown.
                if (message.response.entries.Count > 0)
                {
                    _myEntry = message.response.entries[0];
                }
                else
                {
                    _myEntry = null;
                }

                loadingPlate.SetActive(false);
                errorPlate.SetActive(false);
            }
            else
            {
                // A failed reply only clears the player entry and leaves the loading and error
                // plates as they were.
                _myEntry = null;
            }

            // The listener hears the result, possibly null, before ActionComplete builds plates.
            _onLeaderboardPlayerEntryReceived.InvokeEvent(_myEntry);
            ActionComplete();            
        }

        /// <summary>
        /// Resets the scroll view size.
        /// </summary>
        public void ResetScrollViewSize()
        {
            // Undoes the extra bottom offset that ShowPlayerLeaderboardEntry adds for a low plate
            // placed outside the grid.
            if (_scrollView != null)
            {
                _scrollView.panel.bottomAnchor.absolute = _initialScrollViewBottomOffset;
                _scrollView.UpdatePosition();
            }
        }

        /// <summary>
        /// Applies the theme to more plate (if it was initialized).
        /// </summary>
        private void ApplyThemeToMorePlate()
        {
            if (morePlate != null)
            {
                // The divider is colored with the plain theme string, without the player suffix.
                morePlate.GetComponent<Colorizer>().ApplyColors(theme);
            }
        }

        [UnityEngine.ContextMenu("Emulate leaderboard")]
        protected virtual void EmulateLeaderBoard()
        {
            CleanUp();
            // Builds 40 local entries without requests: entry i has value i and rank 40 - i, so
            // entry 0 has rank 40 and becomes the player's entry.
            const int COUNT = 40;
            _allEntries = new List<RankedLeaderboardEntry>(COUNT);
            for (int i = 0; i < COUNT; ++i)
            {
                _allEntries.Add(new RankedLeaderboardEntry()
                                {
                                    ownerId = i.ToString(),
                                    value = i,
                                    entryValueRank = COUNT - i,
                                    extraInfo = "Player " + i
                                });
            }
            _myEntry = _allEntries[0];
            // With the counter at 0, ActionComplete drops it to -1, which still passes the
            // zero-or-below check and displays at once.
            _actionsToDo = 0;
            ActionComplete();
        }

        protected virtual void ActionComplete()
        {
            // Runs once per finished reply. At zero or below, and only while the page is active in
            // the hierarchy, plates are built from whatever data arrived.
            --_actionsToDo;

            if ((_actionsToDo <= 0) && (gameObject.activeInHierarchy == true))
            {
                if (_allEntries != null)
                {
                    ShowLeaderboardEntries();
                }

                // The panel is restored first because ShowPlayerLeaderboardEntry may shrink it
                // again.
                if (_myEntry != null)
                {
                    ResetScrollViewSize();
                    ShowPlayerLeaderboardEntry();
                }

                if (_scrollTargetBorder == null)
                {
                    // The helper object is created once and reused across rebuilds.
                    _scrollTargetBorder = new GameObject();
                }

                if (_scrollTarget != null)
                {
                    _scrollTargetBorder.PlaceUnder(_scrollTarget);
                    // The helper sits half a plate above the target's position, e.g. 50 units for
                    // a plate 100 high.
                    _scrollTargetBorder.transform.localPosition += Vector3.up * _scrollTarget.GetComponent<UIWidget>().height * 0.5f;
                    _autoScroll.ScrollTo(_scrollTargetBorder.transform);
                }
            }
        }

        /// <summary>
        /// Clean up all instantiated plates.
        /// </summary>
        void CleanUp()
        {
            if (LowPlate != null)
            {
                // The low plate and divider are only hidden for reuse, while grid plates are
                // removed.
                LowPlate.gameObject.SetActive(false);
            }

            if (morePlate != null)
                morePlate.gameObject.SetActive(false);

            foreach (LeaderboardPlate plate in _plates)
            {
                // The bool test skips plates that have already been destroyed.
                if (plate)
                {
                    plate.Remove();
                }
            }
            _plates.Clear();

            if (_uiGridTr != null) // never use "_uiGridTr == null" instead of "_uiGridTr != null" - due to the Unity destroying mechanism
            {
                // Any other grid children are destroyed too, including a low plate moved into the
                // grid, which is then recreated on the next display.
                _uiGridTr.DestroyChildren();
            }
        }

        /// <summary>
        /// Shows the leaderboard entries.
        /// </summary>
        /// <param name="createPlates">If set to <c>true</c> create plates.</param>
        void ShowLeaderboardEntries(bool createPlates = true)
        {
            if (_allEntries == null)
            {
                return;
            }

            int plateIndex = 0;
            for (int i = 0; i < _allEntries.Count; ++i)
            {
                RankedLeaderboardEntry entry = _allEntries[i];
                // Entries are matched to the local player by ownerId.
                bool isPlayerEntry = entry != null && _myEntry != null && entry.ownerId == _myEntry.ownerId;
                // Negative scores hide an entry unless it belongs to the player; in that case the
                // entry object itself is changed to 0.
                if (entry.value < 0)
                {
                    if (isPlayerEntry)
                    {
                        entry.value = 0;
                    }
                    else
                    {
                        continue;
                    }
                }

                // With createPlates false, existing plates are re-initialised in order. The plate
                // index advances only for kept entries, and entries beyond the plate count are
                // ignored.
                if (createPlates)
                {
                    LeaderboardPlate instance = CreateLeaderboardPlate(entry, isPlayerEntry);
                    instance.gameObject.MarkParentAsChanged();
                }
                else if (plateIndex < _plates.Count)
                {
                    LeaderboardPlate instance = _plates[plateIndex++];
                    InitLeaderboardPlate(instance, entry, _scrollView, isPlayerEntry, theme);
                }
            }
            // The grid is shown and laid out only after all plates exist, then the scroll view
            // returns to its start.
            _uiGrid.gameObject.SetActive(true);
            _uiGrid.Reposition();
            _scrollView.ResetPosition();
        }

        /// <summary>
        /// Shows the player leaderboard entry.
        /// </summary>
        void ShowPlayerLeaderboardEntry()
        {
            if (LowPlate == null)
            {
                // The low plate comes from the same prefab and grid as the others, but leaves
                // _plates so CleanUp only hides it.
                LowPlate = CreateLeaderboardPlate(_myEntry, true);
                _plates.Remove(LowPlate);
            }

            InitLeaderboardPlate(LowPlate, _myEntry, _scrollView, true, theme);
            long rank = _myEntry.entryValueRank;
            UIWidget lowPlateWidget = LowPlate.GetComponent<UIWidget>();
            // The low plate appears only for ranks past the list, e.g. rank 51 with 50 entries.
            bool isLowLeaderboardActive = rank > _maxEntries;
            if (isLowLeaderboardActive)
            {
                if (morePlate == null)
                {
                    // The divider is built once, anchored just below the scroll view's bottom edge
                    // at full width. Its height is saved and restored because re-anchoring changes
                    // it.
                    morePlate = Utils.LoadAndInstantiate(MORE_PREFAB);
                    morePlate.PlaceUnderAndApplyLayer(_scrollView.transform.parent);
                    UIWidget morePlateWidget = morePlate.GetComponent<UIWidget>();
                    int h = morePlateWidget.height;
                    morePlateWidget.topAnchor.target = _scrollView.transform;
                    morePlateWidget.topAnchor.relative = 0;
                    morePlateWidget.topAnchor.absolute = 0;
                    morePlateWidget.bottomAnchor.target = _scrollView.transform;
                    morePlateWidget.bottomAnchor.relative = 0;
                    morePlateWidget.bottomAnchor.absolute = -morePlateWidget.height;
                    morePlateWidget.leftAnchor.target = _scrollView.transform;
                    morePlateWidget.leftAnchor.relative = 0;
                    morePlateWidget.rightAnchor.target = _scrollView.transform;
                    morePlateWidget.rightAnchor.relative = 1;
                    morePlateWidget.ResetAnchors();
                    morePlateWidget.UpdateAnchors();
                    morePlateWidget.height = h;
                }

                LowPlate.gameObject.SetActive(true);
                // Rank exactly one past the list: the low plate joins the end of the grid as the
                // next row and becomes the scroll target, with anchors cleared so the grid
                // positions it.
                if (rank == _maxEntries + 1)
                {
                    _scrollTarget = LowPlate.transform;
                    LowPlate.gameObject.PlaceUnderAndApplyLayer(_uiGridTr);
                    LowPlate.gameObject.MarkParentAsChanged();
                    _uiGrid.Reposition();
                    lowPlateWidget.topAnchor.target = null;
                    lowPlateWidget.bottomAnchor.target = null;
                    lowPlateWidget.leftAnchor.target = null;
                    lowPlateWidget.rightAnchor.target = null;
                }
                else
                {
                    // Any lower rank: the plate stays outside the grid, the scroll view shrinks by
                    // LowPlateSize, and the plate is anchored into the freed strip at its own
                    // height.
                    LowPlate.gameObject.PlaceUnderAndApplyLayer(_scrollView.transform.parent);
                    LowPlate.gameObject.MarkParentAsChanged();
                    _scrollView.panel.bottomAnchor.absolute = _initialScrollViewBottomOffset + LowPlateSize;
                    _scrollView.UpdatePosition();
                    _scrollView.panel.ResetAnchors();
                    _scrollView.panel.UpdateAnchors();
                    int h = lowPlateWidget.height;
                    lowPlateWidget.topAnchor.target = _scrollView.transform;
                    lowPlateWidget.topAnchor.absolute = -LowPlateSize + h;
                    lowPlateWidget.topAnchor.relative = 0;
                    lowPlateWidget.bottomAnchor.target = _scrollView.transform;
                    // With LowPlateSize 120 and a plate 100 high, the plate spans 20 to 120 units
                    // below the scroll view's bottom, leaving the strip above it for the divider.
                    lowPlateWidget.bottomAnchor.absolute = -LowPlateSize;
                    lowPlateWidget.bottomAnchor.relative = 0;
                    //Size relative
                    lowPlateWidget.leftAnchor.target = _scrollView.transform; // never set relative left offset (for avoid broken UI) 
                    lowPlateWidget.leftAnchor.relative = 0;
                    lowPlateWidget.rightAnchor.target = _scrollView.transform;
                    lowPlateWidget.rightAnchor.relative = 1;
                }

            }
            else
            {
                LowPlate.gameObject.SetActive(false);
            }

            // Anchors are recomputed in every case, so the changes above take effect now.
            lowPlateWidget.ResetAnchors();
            lowPlateWidget.UpdateAnchors();
            if (morePlate != null) // never use "morePlate == null" instead of "morePlate != null" - due to the Unity destroying mechanism
            {
                // Divider visibility follows the low plate.
                morePlate.SetActive(LowPlate.gameObject.activeSelf);
            }
        }

        /// <summary>
        /// Each plate made here is parented to the grid and joins _plates; the player's plate also
        /// becomes the scroll target.
        /// </summary>
        protected LeaderboardPlate CreateLeaderboardPlate(RankedLeaderboardEntry entry, bool isMine)
        {
            LeaderboardPlate plate = UIElement.CreateNGUI<LeaderboardPlate>(_platePrefabPath, _uiGridTr);
            InitLeaderboardPlate(plate, entry, _scrollView, isMine, theme);
            if (isMine)
            {
                _scrollTarget = plate.transform;
            }
            _plates.Add(plate);

            return plate;
        }

        /// <summary>
        /// Base plates are always player plates and always qualified; subclasses can override this
        /// to pass other flags.
        /// </summary>
        protected virtual void InitLeaderboardPlate(LeaderboardPlate plate, RankedLeaderboardEntry entry, UIScrollView scrollView, bool isMine, string theme)
        {
            if (plate != null)
            {
                plate.Init(entry, false, scrollView, isMine, true, theme);
            }
        }
    }
}
