using System;
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A trap set in the base: its evolution steps (evolves, one a level), its chance to fire at
    /// each level and the gameplay effects it applies.
    /// </summary>
    public class TrapRef : EntityRef, IPackRef, IAlwaysAddableRef
    {
        public InternedString pack_id { get; set; }
        public string storeBannerPrefab;
        public int trapSlotId;
        public List<string> evolves = new List<string>(0);
        public List<float> chanceByLevel = new List<float>(0);
        public List<InternedString> gameplayEffects = new List<InternedString>(0);
        [LocalizableField] public string lid_description;
        [LocalizableField] public string lid_description_for_enemy;

        private List<GameplayEffectRef> _effects = new List<GameplayEffectRef>(0);

        /// <summary>
        /// The gameplay effects that gameplayEffects names, looked up when the reference is cached.
        /// </summary>
        public List<GameplayEffectRef> effects
        {
            get { return _effects; }
        }

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            _effects = gameplayEffects.ConvertAll(effectId => iReference.Get<GameplayEffectRef>(effectId));
        }

        /// <summary>
        /// Chance to fire at a level; levels outside the table use its first or last entry.
        /// </summary>
        public float GetChance(int level)
        {
            int index = Math.Min(Math.Max(level, 1), chanceByLevel.Count) - 1;
            return chanceByLevel[index];
        }
    }
}
