/*
 * Displays one leaderboard row with a rank, a name and a score, colored through the required
 * Colorizer, and opens a profile when tapped. The owning page calls Init each time the row is
 * shown or re-themed. Init caches the widget and colorizer on first use and stores the entry and a
 * clan flag. OnPlateTapped later reads both to choose between a clan overview and a player
 * profile.
 */
using zenmetor.Telbeto;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Leaderboard plate which contain information about one person.
    /// </summary>
    [UnityEngine.RequireComponent(typeof(UIWidget))]
    [UnityEngine.RequireComponent(typeof(Colorizer))]
    public class LeaderboardPlate : UIElement
    {
        /// <summary>
        /// Appended to a rank number to form a colorizer variant, e.g. rank 2 gives "2Place".
        /// </summary>
        private const string RANK_VARIANT_SUFFIX = "Place";
        /// <summary>
        /// Appended to the color theme for the local player's row, e.g. "Default" gives
        /// "DefaultPlayer".
        /// </summary>
        private const string PLAYER_VARIANT_SUFFIX = "Player";

        public LabelLocalization Position;
        public LabelLocalization Name;
        public LabelLocalization Score;
        /// <summary>
        /// When true, ranks 1 to 3 use rank-specific colors that take priority over both the player
        /// highlight and the theme.
        /// </summary>
        public bool useRankedColors = false;

        private Colorizer _colorizer = null;

        private UIWidget _cachedWidget = null;
        private RankedLeaderboardEntry _entry = null;
        /// <summary>
        /// Set by Init; decides both which entry field becomes the shown name and which dialog a
        /// tap opens.
        /// </summary>
        private bool _clanPlate = false;

        public RankedLeaderboardEntry rankEntry
        {
            get
            {
                return _entry;
            }
        }

        public void Init(
            RankedLeaderboardEntry entry,
            bool clan,
            UIScrollView scrollView,
            bool isPlayer,
            bool isQualified,
            string colorTheme = "Default"
        )
        {
            if (_cachedWidget == null)
            {
                _cachedWidget = GetComponent<UIWidget>();
            }

            if (_colorizer == null)
            {
                _colorizer = GetComponent<Colorizer>();
            }

            // The row width is matched to the scroll view's panel on every Init, so it follows
            // panel size changes between calls.
            _cachedWidget.width = (int)scrollView.panel.width;

            // Unqualified entries show a localized N/A instead of their rank number.
            Position.nonLocalizedText = !isQualified ? Strings.GetString("LID_N_A") : entry.entryValueRank.ToString();
            _clanPlate = clan;
            // Clan rows show ownerId as the name; player rows show extraInfo.
            Name.nonLocalizedText = !_clanPlate ? entry.extraInfo : entry.ownerId;
            // The "n0" format adds group separators and drops decimals, e.g. 1234567 becomes
            // 1,234,567 in an English culture.
            Score.nonLocalizedText = entry.value.ToString("n0");

            _entry = entry;

            // Colors are chosen in priority order: top-three rank variant, then the theme's player
            // variant, then the plain theme. A rank of 0 or below never gets a rank variant.
            if (useRankedColors && entry.entryValueRank > 0 && entry.entryValueRank <= 3)
            {
                _colorizer.ApplyColors(entry.entryValueRank.ToString() + RANK_VARIANT_SUFFIX);
            }
            else if (isPlayer)
            {
                _colorizer.ApplyColors(colorTheme + PLAYER_VARIANT_SUFFIX);
            }
            else
            {
                _colorizer.ApplyColors(colorTheme);
            }

            // The drag component is optional; when present, dragging this row scrolls the given
            // view.
            UIDragScrollView dragScroll = GetComponent<UIDragScrollView>();
            if (dragScroll != null)
            {
                dragScroll.scrollView = scrollView;
            }
        }

        public void OnPlateTapped()
        {
            // A plate that was never initialised ignores taps.
            if (_entry != null)
            {
                if (_clanPlate)
                {
                    ClanOverviewDialog.Create(_entry.ownerId);
                }
                else
                {
                    // The profile is built from ownerId and extraInfo, the same name the row shows
                    // for players.
                    PlayerProfileDialog.Create(
                        new PlayerInfo(
                            _entry.ownerId,
                            _entry.extraInfo
                        )
                    );
                }
            }
        }
    }
}
