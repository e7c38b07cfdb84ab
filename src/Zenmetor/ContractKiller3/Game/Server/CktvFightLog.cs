/*
 * Records one fight inside a replay: where it happened, when it ended, both members' states, the
 * outcome and rewards, the fog cells opened this turn and trap flags keyed by int. Several fields
 * are serialized under short JsonProperty keys, so renaming the C# fields leaves the JSON names
 * unchanged.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class CktvFightLog
    {
        public Coord coord;
        public DateTime endTime;

        [JsonProperty("aState")]
        public CktvReplayMemberState attackerState;

        [JsonProperty("dState")]
        public CktvReplayMemberState defenderState;

        public bool win;
        public int trophiesWon;
        public long fourthCurrencyWon;

        [JsonProperty("fOpenedTT")]
        public List<Coord> fogOpenedThisTurn;

        [JsonProperty("triTpars")]
        public Dictionary<int, bool> triggeredTraps;
    }
}
