/*
 * Records, for each player id, whether that player's chat is muted or hidden, along with the name
 * to list them by, and persists this in PlayerPrefs. The shared Instance loads both lists on first
 * use, and each SetViewType call with a non-empty id rewrites both lists. Only MUTED and HIDDEN
 * entries are stored. Setting SELF or OTHER removes the player, and any id without an entry reads
 * back as OTHER. CanMutedPlayer caps how many entries may exist and shows a warning dialog once
 * the cap is reached.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3 {
    public class ChatPlayerFilter {
        //---------PRIVATE-VARIABLES--------------------------
        //----------------------------------------------------
        const string HIDDEN_MEMBERS_KEY = "ChatHiddenMembers";
        /// <summary>
        /// PlayerPrefs keys for the muted and hidden lists, each a run of escaped "id=name,"
        /// entries written by Save.
        /// </summary>
        const string MUTED_MEMBERS_KEY = "ChatMutedMembers";

        static ChatPlayerFilter _instance;

        /// <summary>
        /// Maps player id to entry; the code stores only MUTED and HIDDEN entries here.
        /// </summary>
        private Dictionary<string, DicItem> _filter;

        //---PUBLIC ENUMS---
        public enum ViewType {
            SELF,
            OTHER,
            MUTED,
            HIDDEN
        }

        private class DicItem {
            public string playerName;
            public ViewType mutedType;

            public DicItem () {
            }
        }

        //---PUBLIC FUNCTIONS---
        public ChatPlayerFilter () {
            _filter = new Dictionary<string, DicItem>();
        }

        public static ChatPlayerFilter Instance {
            get {
                // Created and loaded from PlayerPrefs on first access, so every later read sees
                // the saved lists.
                if (_instance == null) {
                    _instance = new ChatPlayerFilter();
                    _instance.Load();
                }
                return _instance;
            }
        }


        public bool PlayerIsHidden (string playerId) {
            DicItem value;
            if (!string.IsNullOrEmpty(playerId) &&
                _filter.TryGetValue(playerId, out value)) {
                if (value.mutedType == ViewType.HIDDEN) {
                    return true;
                }
            }
            return false;
        }

        public bool CanMutedPlayer () {
            int needed = 0;
            // The cap comes from reference data, or 20 when no value is found, and muted and
            // hidden players share it. With the default, 19 entries still allow one more, but 20
            // do not.
            int maxAllowed = RefUtils.GetIntOrDefault(Env.play.reference, "max_chat_player_count", 20); 
            if (_filter != null) {
                foreach (var value in _filter.Values) {
                    if (value.mutedType == ViewType.HIDDEN ||
                        value.mutedType == ViewType.MUTED) {
                        needed++;
                    }
                }
            }
            bool isCanMuted = (needed < maxAllowed);

            // The warning dialog is shown here, so callers only need to check the returned value.
            if (!isCanMuted) {
                StandardDialog.CreateOK(
                    Zenmetor.Localization.Strings.GetString("LID_CHAT_MUTED_COUNT_OVERFLOW_TITLE"),
                    Zenmetor.Localization.Strings.GetString("LID_CHAT_MUTED_COUNT_OVERFLOW_TEXT"),
                    null
                );
            }
            return isCanMuted;
        }

        public void SetViewType (string playerId, string playerName, ViewType type) {
            if (!string.IsNullOrEmpty(playerId)) {
                DicItem item = new DicItem();
                item.mutedType = type;
                item.playerName = playerName;
                // Writing and then removing leaves no entry for OTHER or SELF, which GetViewType
                // reads back as OTHER. A null or empty id changes nothing and saves nothing.
                _filter[playerId] = item;
                
                if (type == ViewType.OTHER || type == ViewType.SELF) {
                    _filter.Remove(playerId);
                }
                Save();
            }
        }

        public ViewType GetViewType (string playerId) {
            if (!string.IsNullOrEmpty(playerId) && _filter.ContainsKey(playerId)) {
                return _filter[playerId].mutedType;
            } else {
                return ViewType.OTHER;
            }
        }

        public string GetPlayerName (string playerId) {
            if (!string.IsNullOrEmpty(playerId) && _filter.ContainsKey(playerId)) {
                return _filter[playerId].playerName;
            } else {
                return string.Empty;
            }
        }

        public List<string> GetSortedKeyList () {
            var keysList = _filter.Keys.ToList();
            // Orders ids by stored player name using string.CompareTo, which compares by the
            // current culture.
            keysList.Sort((first,second) => _filter[first].playerName.CompareTo(_filter[second].playerName));
            return keysList;
        }

        //---PRIVATE FUNCTIONS---
        private void Save () {
            StringBuilder mutedListBuilder = new StringBuilder();
            StringBuilder hiddenListBuilder = new StringBuilder();
            // Each save rebuilds both strings from the whole dictionary, so the stored lists
            // mirror it exactly.
            foreach(string key in _filter.Keys) {
                var type = _filter[key].mutedType;
                string playerName = _filter[key].playerName;
                // Each entry is saved as "id=name,", the id and name escaped, so that a ',' or '='
                // in them does not split the entry on reload.
                string playerData = Uri.EscapeDataString(key) + "="+ Uri.EscapeDataString(playerName ?? string.Empty) + ",";
                switch (type) {
                    case ViewType.MUTED: {
                            mutedListBuilder.Append(playerData);
                            break;
                        }
                    case ViewType.HIDDEN: {
                            hiddenListBuilder.Append(playerData);
                            break;
                        }
                    // SELF and OTHER entries are not written to either list.
                    default:
                        break;
                }
            }

            string mutedList = mutedListBuilder.ToString();
            string hiddenList = hiddenListBuilder.ToString();

            PlayerPrefs.SetString(MUTED_MEMBERS_KEY, mutedList);
            PlayerPrefs.SetString(HIDDEN_MEMBERS_KEY, hiddenList);
            PlayerPrefs.Save();
        }

        private void SetFilterItem (string data, ViewType type) {
            char[] delimiterChar = { '=' };
            DicItem item = new DicItem ();
            item.mutedType = type;
            // Splits "id=name" back into its parts. "p1=Bob" gives id p1 and name Bob, while "p1="
            // gives only p1 and leaves playerName null.
            string[] playerData = data.Split(delimiterChar , StringSplitOptions.RemoveEmptyEntries);
            if (playerData.Length > 1) {
                item.playerName = Uri.UnescapeDataString(playerData[1]);
            }
            _filter[Uri.UnescapeDataString(playerData[0])] = item;
        }

        private void Load () {
            string playersMuted = PlayerPrefs.GetString(MUTED_MEMBERS_KEY, string.Empty);
            string playersHidden = PlayerPrefs.GetString(HIDDEN_MEMBERS_KEY, string.Empty);

            char[] delimiterChar = { ',' };
            // Empty stored strings, as on a first run, yield no entries, and the trailing comma
            // after each entry yields no empty item either.
            string[] mutedIds = playersMuted.Split(delimiterChar, System.StringSplitOptions.RemoveEmptyEntries);
            string[] hiddenIds = playersHidden.Split(delimiterChar, System.StringSplitOptions.RemoveEmptyEntries);

            _filter.Clear();
            // Hidden entries are read after muted ones, so an id found in both lists ends up
            // HIDDEN.
            foreach (var id in mutedIds) {
                SetFilterItem(id, ViewType.MUTED);
            }
            foreach (var id in hiddenIds) {
                SetFilterItem(id, ViewType.HIDDEN);
            }
        }

    }
}
