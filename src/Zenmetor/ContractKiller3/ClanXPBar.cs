/*
 * Draws a clan XP bar over a row of level plates: a main bar for XP already earned and an optional
 * extension showing extra XP still to be gained. Init creates the plates (every level when full is
 * set, otherwise the current level and one neighbour), subscribes once to XP-change messages, then
 * sizes the bar. Plates sit at borderWidth plus widthBeetweenLevels per step along x, and bar
 * widths use the same units so the bar end lands between the current and next plate. Level and XP
 * are read from Env.clan.rules on each use rather than cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class ClanXPBar : MonoBehaviour, MessageClanXPChanged.ISubscriber, Message.ISubscriber
    {
        public int borderWidth; // Minimal UI width on the left start to first plate.
        public int widthBeetweenLevels; // Distance between levels.
        public UISprite xpBar; // Data connected UISprite to client clan xp width.
        public UISprite additionalXPBar; // Sprite showing the additional xp after the clan xp bar.
        public LabelLocalization cxpGain; // LabelLocalization which contains text: "+XXX".
        public GameObject indicator; // Indicator line which located in next level plate. Off while the additional xp bar is invisible.
        public GameObject barTip; // Defines the bar tip.
        public Transform levelPlatesParent; // UI parent for level plates.
        public bool full; // Defines if the full bar is shown, otherwise only current and neibour levels are considered.
        public UIScrollView scrollView; // ScrollView of the all bar.
        public ScrollViewAutoScroll autoScroll; // ScrollView component of the all bar.
        public GameObject levelPlate; // Client prefab for creating of the level plate.
        public List<UIPanel> borderUIPanels; // The component controls is done on the plate clipping.

        private Dictionary<int, ClanLevelPlate> _allLevelPlates = new Dictionary<int,ClanLevelPlate>(); // Filled while the init.
        private bool _gotMaxLevel; // Flat setuped while handling events.
        private bool _wasCreated; // Flat setuped while the init.
        private int _lastInitedStartLevel; // Component start level, setuped while the init.
        private long _additionalXp;

        public void Init()
        {
            var startLevel = GetMinLevel();
            // Plates are rebuilt only on first use or when the lowest level to show has moved, for
            // example after a level-up in the partial view.
            var needInit = !_wasCreated || _lastInitedStartLevel != startLevel;
            if (needInit)
            {
                if (!_wasCreated)
                {
                    GameMessenger.Get<MessageClanXPChanged>().Subscribe(this);
                }
                CreateAllLevelPlates();
                _wasCreated = true;
                _lastInitedStartLevel = startLevel;
            }
            UpdateCurrentValues();
            // Clears any extension left from an earlier call each time Init runs.
            SetAdditionalXp(0);
            foreach (var panel in borderUIPanels)
            {
                panel.Refresh();
            }
        }

        public void ScrollToCurrentLevel()
        {
            if (autoScroll != null)
            {
                var scrolledlevel = _gotMaxLevel ? _currentLevel : _currentLevel + 1;
                // Targets the next level's plate, or the current one at max level; the dictionary
                // indexer throws if that level has no plate, so Init must have run.
                autoScroll.ScrollTo(_allLevelPlates[scrolledlevel].plateCenter);
            }
        }

        public void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void UpdateCurrentValues()
        {
            // Treated as max level when the rules give the same value for current and next level;
            // the flag then stays set for the life of this component.
            if (_currentLevel == _nextLevel)
            {
                _gotMaxLevel = true;
            }
            var progress = 0.0f;
            if (!_gotMaxLevel)
            {
                var startXp = Env.clan.rules.GetClanLevelInfo().xp_req;
                var endXp = Env.clan.rules.GetClanNextLevelInfo().xp_req;
                var entryRangeXp = endXp - startXp;
                var currentXp = Env.clan.rules.GetClanXP();
                var currentRangeXp = currentXp - startXp;
                // A zero-width level range returns before the bar is touched, avoiding a division
                // by zero.
                if (entryRangeXp == 0)
                {
                    return;
                }
                // Example: thresholds 1000 and 3000 with 1500 XP give 500 / 2000 = 0.25.
                progress = (float)currentRangeXp / (float)entryRangeXp;
            }
            if (!xpBar.gameObject.activeSelf)
            {
                xpBar.gameObject.SetActive(true);
                barTip.SetActive(true);
            }
            var clanXPwidth = borderWidth;
            // Adds one step per level from the lowest plate up to the current level; with
            // borderWidth 20, step 100, lowest plate 1, current level 3 and progress 0.25 the
            // width is 20 + 200 + 25 = 245.
            for (var i = GetLevelFromStartPlate(); i < _currentLevel; ++i)
            {
                clanXPwidth += widthBeetweenLevels;
            }
            xpBar.width = clanXPwidth + (int)(progress * widthBeetweenLevels);
            UpdateAllPlates();
            UpdateAnchors();
        }

        public void SetAdditionalXp(long additionalXp)
        {
            // Zero extra XP, or a clan already at max level, hides the extension and indicator and
            // forgets the stored amount.
            if (additionalXp == 0 || _gotMaxLevel)
            {
                _additionalXp = 0;
                indicator.SetActive(false);
                additionalXPBar.gameObject.SetActive(false);
                return;
            }

            _additionalXp = additionalXp;

            ClanLevelPlate nextPlate = null;
            // The indicator moves only when a plate for the next level exists; otherwise it keeps
            // its last position.
            if (_allLevelPlates.TryGetValue(_nextLevel, out nextPlate))
            {
                indicator.transform.position = nextPlate.cxpIndicatorPlaceCenter.transform.position;
            }

            indicator.SetActive(true);
            additionalXPBar.gameObject.SetActive(true);

            var maxLevelRef = Env.clan.rules.GetMaxLevelRef();
            var widthSum = 0;
            var restXP = additionalXp;
            var level = _currentLevel;
            var currentXp = Env.clan.rules.GetClanXP();
            // Spends the extra XP level by level from the current one until it runs out or the max
            // level is reached. Example with step 100: XP 1500, gap 1000 to 3000, extra 2500; the
            // first level takes 1500 of 2000 for 75 px, the gap 3000 to 6000 takes the last 1000
            // of 3000 for 33 px, total 108.
            while (restXP > 0 && maxLevelRef.level != level)
            {
                var levelRef = Env.clan.rules.GetClanLevelRefByLevel(level);
                var nextLevelRef = Env.clan.rules.GetClanLevelRefByLevel(level + 1);
                var xpFrom = levelRef.xp_req;
                var xpTo = nextLevelRef.xp_req;
                var levelRange = xpTo - xpFrom;
                // The first gap is measured from the real current XP, later ones from the
                // threshold just reached.
                var xpToLevelUp = (long)Mathf.Min(restXP, xpTo - currentXp);
                var progress = (float)xpToLevelUp / levelRange;
                // Each crossed level gets at least MIN_COUNTED_BLOCK_SIZE pixels so small amounts
                // stay visible.
                widthSum += Math.Max(MIN_COUNTED_BLOCK_SIZE, (int)(progress * widthBeetweenLevels));
                currentXp += xpToLevelUp;
                restXP -= xpToLevelUp;
                ++level;
            }

            additionalXPBar.width = widthSum;
            cxpGain.nonLocalizedText = UIUtil.ToShortString(additionalXp);
            UpdateAnchors();
        }

        public void OnClanXPChanged()
        {
            UpdateCurrentValues();
            // Reuses the stored extra XP so the extension is rebuilt from the new starting point.
            SetAdditionalXp(_additionalXp);
        }

        private void UpdateAnchors()
        {
            var cxpPos = additionalXPBar.transform.localPosition;
            // Starts the extension at the main bar's x plus its width, or at the main bar's own x
            // while the main bar is hidden.
            cxpPos.x = xpBar.transform.localPosition.x + (xpBar.gameObject.activeSelf ? xpBar.width : 0);
            additionalXPBar.transform.localPosition = cxpPos;
        }

        private Dictionary<int, ClanLevelRef> GetVisibleLevels()
        {
            if (full)
            {
                return Env.clan.rules.GetClanLevelRefs();
            }

            var maxLevel = Env.clan.rules.GetMaxLevelRef().level;
            var result = new Dictionary<int, ClanLevelRef>();
            // At max level there is no next level, so the previous one is shown instead, keeping
            // two plates.
            if (_currentLevel == maxLevel)
            {
                // Previous level
                result.Add(_currentLevel - 1, Env.clan.rules.GetClanLevelRefByLevel(_currentLevel - 1));
            }
            // Current
            result.Add(_currentLevel, Env.clan.rules.GetClanLevelRefByLevel(_currentLevel));
            if (_currentLevel != maxLevel)
            {
                // Next level
                result.Add(_currentLevel + 1, Env.clan.rules.GetClanLevelRefByLevel(_currentLevel + 1));
            }

            return result;
        }

        private int GetMinLevel()
        {
            if (full)
                return 1;
            return _currentLevel;
        }

        private int GetLevelFromStartPlate()
        {
            // Enumerable.Min throws on an empty dictionary, so this needs the plates created by
            // Init.
            return _allLevelPlates.Min(p => p.Key);
        }

        private void CreateAllLevelPlates()
        {
            foreach (var plate in _allLevelPlates)
            {
                DestroyImmediate(plate.Value.gameObject);
            }
            // Old plates are destroyed and the dictionary cleared first, so the Add calls below
            // never meet an existing key.
            _allLevelPlates.Clear();
            var visiblePlates = GetVisibleLevels();
            var currPos = borderWidth;
            foreach (var plate in visiblePlates)
            {
                var insPlateGO = Utils.Instantiate(levelPlate);
                insPlateGO.SetActive(true);
                var insPlate = insPlateGO.GetComponent<ClanLevelPlate>();
                Utils.PlaceUnder(insPlateGO, levelPlatesParent);
                insPlate.Init(plate.Key);
                // Plates are placed in the order the level dictionary enumerates them, each one
                // widthBeetweenLevels further along x starting from borderWidth.
                insPlate.transform.localPosition = currPos * Vector3.right;
                _allLevelPlates.Add(plate.Key, insPlate);
                currPos += widthBeetweenLevels;
            }
            if (scrollView != null)
            {
                scrollView.ResetPosition();
            }
        }

        private void UpdateAllPlates()
        {
            foreach(var plate in _allLevelPlates)
            {
                var levelState = ClanLevelPlate.State.None;
                // The state follows the plate's level relative to the current one: lower is
                // Previous, equal is Current, one higher is Next, anything beyond is Later.
                if (plate.Key < _currentLevel)
                {
                    levelState = ClanLevelPlate.State.Previous;
                }
                else if (plate.Key == _currentLevel)
                {
                    levelState = ClanLevelPlate.State.Current;
                }
                else if (plate.Key == _currentLevel + 1)
                {
                    levelState = ClanLevelPlate.State.Next;
                }
                else if (plate.Key > _currentLevel + 1)
                {
                    levelState = ClanLevelPlate.State.Later;
                }
                plate.Value.UpdateCurrentValues();
                plate.Value.UpdateState(levelState);
            }
        }

        private int _nextLevel
        {
            get { return Env.clan.rules.GetClanNextLevel(); }
        }

        private int _currentLevel
        {
            get { return Env.clan.rules.GetClanLevel(); }
        }

        // Minimal width of a level block in the additional xp bar.
        private const int MIN_COUNTED_BLOCK_SIZE = 2;
    }
}
