using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Reward of endless mode for reaching a score: its store entries and a drop group.
    /// </summary>
    public class ScoreRewardRef : EntityRef
    {
        public long score;
        public string drop_group;
        public List<InternedString> storeItems = new List<InternedString>(0);
    }
}
