using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A unit's special ability in a fight: its kind, parameter values and effect prefabs.
    /// </summary>
    public class AbilityRef : EntityRef, ILocRef
    {
        public AbilityType type;
        public List<float> values = new List<float>(0);
        public string prefab;
        public string affectedPrefab;
        [LocalizableField] public string lid { get; set; }
    }
}
