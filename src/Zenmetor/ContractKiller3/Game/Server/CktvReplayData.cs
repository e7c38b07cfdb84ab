/*
 * Top-level replay record stored under short JSON keys. It holds a version number, total trophies,
 * the clan war field id, both clan names, the defenders' coordinates and the list of CktvFightLog
 * entries.
 */
using System;
using System.Collections.Generic;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class CktvReplayData
    {
        [JsonProperty("Rev")]
        public int replayVersion;

        [JsonProperty("tTr")]
        public int totalTrophies;

        [JsonProperty("CWF")]
        public string clanWarFieldId;
        
        [JsonProperty("dc")]
        public string defenderClan;

        [JsonProperty("dsc")]
        public List<Coord> defenders;

        [JsonProperty("ac")]
        public string attackerClan;

        [JsonProperty("flog")]
        public List<CktvFightLog> fightLogs;
    }
}
