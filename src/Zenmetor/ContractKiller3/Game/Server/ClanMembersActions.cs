/*
 * Clan member event bodies: one carries a member's player info after a nickname change, and the
 * other carries the new trap levels keyed by string.
 */
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ChangedClanMemberNicknameBody
    {
        public PlayerInfo playerInfo;
    }
    
    
    [Serializable]
    public class TrapLevelsChangedBody
    {
        public Dictionary<string, int> newTrapLevels;       
    }
}
