/*
 * Keeps per-cell trap state and per-cell counts of skipped deactivations, both keyed by
 * Coord.ToString(). The two dictionaries are assigned only through their setters, so SetTraps and
 * SetDeactivationSkippedCount must run before the methods that read or write them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class ClanWarTrapsState
    {
        [SerializeField] private Dictionary<string, TrapsDict> _traps;
        [SerializeField] private Dictionary<string, int> _deactivationSkippedCount;
        
        public Dictionary<string, TrapsDict> GetTraps()
        {
            return _traps;
        }
        public void SetTraps(Dictionary<string, TrapsDict> value)
        {
            _traps = value;
        }

        public Dictionary<string, int> GetDeactivationSkippedCount()
        {
            return _deactivationSkippedCount;
        }
        public void SetDeactivationSkippedCount(Dictionary<string, int> value)
        {
            _deactivationSkippedCount = value;
        }

        /// <summary>
        /// Creates the cell's entry on first use and adds unseen trap ids as active; listed traps
        /// get their level updated, unlisted ones are kept as they are.
        /// </summary>
        public void SetAvailableTraps(Coord coord, Dictionary<string, int> trapLvls)
        {
            var key = coord.ToString();
            TrapsDict dict;
            if (!_traps.TryGetValue(key, out dict))
            {
                dict = new TrapsDict();
                _traps.Add(key, dict);
            }

            foreach (var kv in trapLvls)
            {
                if (!dict.ContainsKey(kv.Key))
                {
                    dict.Add(kv.Key, new TrapState(kv.Key));
                }

                dict[kv.Key].lvl = kv.Value;
            }
        }

        /// <summary>
        /// A missing cell yields a new empty TrapsDict that is not stored, so changes to it are
        /// lost.
        /// </summary>
        public ClanWarTrapsState.TrapsDict GetTrapsForCoord(Coord coord)
        {
            TrapsDict dict;
            if (!_traps.TryGetValue(coord.ToString(), out dict))
            {
                return new TrapsDict();
            }
            return dict;
        }

        public int GetDeactivatedTrapsCount(Coord coord)
        {
            TrapsDict dict;
            return _traps.TryGetValue(coord.ToString(), out dict) ? dict.Count(kv => !kv.Value.active) : 0;
        }

        public List<string> GetDeactivatedTraps(Coord coord)
        {
            TrapsDict dict;
            return _traps.TryGetValue(coord.ToString(), out dict) ? dict.Where(kv => !kv.Value.active).Select(kv => kv.Key).ToList() : new List<string>();
        }

        /// <summary>
        /// Returns 0 for a cell with no recorded count.
        /// </summary>
        public int GetDeactivationSkippedCount(Coord coord)
        {
            int val;
            _deactivationSkippedCount.TryGetValue(coord.ToString(), out val);
            return val;
        }
        
        public void SkipDeactivation(Coord coord)
        {
            var key = coord.ToString();
            int val;
            _deactivationSkippedCount.TryGetValue(key, out val);
            _deactivationSkippedCount[key] = val + 1;
        }
        
        /// <summary>
        /// The cell and trap must already exist, otherwise the lookup or indexer throws.
        /// Deactivating also resets the cell's skipped count to 0, while SkipDeactivation raises it
        /// by one per call.
        /// </summary>
        public void DeactivateTrap(Coord coord, string trapId)
        {
            TrapsDict dict;
            var key = coord.ToString();
            _traps.TryGetValue(key, out dict);
            dict[trapId].active = false;
            _deactivationSkippedCount[key] = 0;
            return;
        }

        public class TrapsDict : Dictionary<string, TrapState>
        {
        }

        /// <summary>
        /// The id constructor starts a trap active; the parameterless one leaves active false and
        /// lvl 0 until fields are set.
        /// </summary>
        public class TrapState
        {
            public TrapState(string trapId)
            {
                this.trapId = trapId;
                this.active = true;
            }

            public TrapState()
            {

            }
            
            public string trapId;
            public bool active;
            public int lvl;
        }
    }
}
