/*
 * Body reporting a finished clan wars season and the clan's rank in it.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ClanWarsSeasonFinishedBody
    {
        public long rank;
        public string season;
    }
}
