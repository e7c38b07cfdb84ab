/*
 * Plain data holder for a clan invitation, keeping its id, the clan name and clan state; ToString
 * prints the id and name.
 */
using System;

namespace Zenmetor.ContractKiller3
{
    using Model;

    public class ClanInviteRequest
    {
        public string id;
        public string clanName;
        public ClanState clanState;

        public ClanInviteRequest() { }

        public override string ToString()
        {
            return String.Format("[ClanInviteRequest], id = {0}, clanName = {1}", id, clanName);
        }
    }
}
