using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// An offer shown only to a segment of players: by owned weapons, by the parts held for a
    /// weapon recipe, by real money spent, by missions completed and by clan level. The rules
    /// read these fields; an empty field sets no condition.
    /// </summary>
    public class SegmentatedEntityRef : EntityRef, IOverridableRef
    {
        public List<string> OwnsSomeGuns;
        public List<string> OwnsAllGuns;
        public List<string> NotOwnsSomeGuns;
        public List<string> NotOwnsAllGuns;
        public List<InternedString> CraftWeaponRecipe;
        public List<long> PartsLowLimit;
        public List<long> PartsHighLimit;
        public float SpentMoneyLowLimit;
        public float SpentMoneyHighLimit;
        public string BlockingMission;
        public string RequiredMission;
        public int ClanLevelLowLimit;
        public int ClanLevelHighLimit;

        public virtual void Refresh()
        {
        }
    }
}
