/*
 * Body announcing a clan's changed war scheduling slots, as int values, together with the time of
 * the change.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ClanSchedulingWarSlotsChangedBody
    {
        public List<int> schedulingWarSlots;
        public DateTime lastChangeTime;
    }
}
