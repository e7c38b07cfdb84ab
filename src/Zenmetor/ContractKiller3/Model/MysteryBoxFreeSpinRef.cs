using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A free spin of the mystery boxes listed in mystery_box_id.
    /// </summary>
    public class MysteryBoxFreeSpinRef : EntityRef, ICountableRef
    {
        public List<string> mystery_box_id = new List<string>(0);
    }
}
