/*
 * Snapshot of one side in a replay fight: skin, nickname, power, tier, drone power and rank. Only
 * skinId, nick and dPower carry explicit JSON keys.
 */
using System;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class CktvReplayMemberState
    {
        [JsonProperty("skinId")]
        public string skinId;

        [JsonProperty("nick")]
        public string nickName;

        public long power;
        public float tier;
        
        [JsonProperty("dPower")]
        public long dronePower;
        
        public int rank;
    }
}
