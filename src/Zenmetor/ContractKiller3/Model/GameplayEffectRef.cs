using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// An effect on gameplay (from a trap or a clan perk), with its value at each level.
    /// </summary>
    public class GameplayEffectRef : EntityRef, ILocRef
    {
        public GameplayEffectType type;
        public List<float> valuesByLevel = new List<float>(0);
        public bool relative;
        public string prefab;
        [LocalizableField] public string lid { get; set; }
        [LocalizableField] public string lid_parameter;
        [LocalizableField] public string lid_hint;
    }
}
