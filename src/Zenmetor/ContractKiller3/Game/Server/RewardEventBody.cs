/*
 * Body of a reward event: a message and the ids of the rewards it grants.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class RewardEventBody
    {
        public string message;
        public List<string> rewardIds;
    }
}
