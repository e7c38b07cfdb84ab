/*
 * Combo level data for an endless mode; caching links each combo into the combo list of the
 * endless mode named by endlessModeId.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    public class ComboRef : EntityRef, ILocRef
    {
        public string endlessModeId;
        public int comboLevel;
        public float timeToIncrease;
        public float timeToDecrease;

        [LocalizableField]
        public string lid { get; set; }

        public override void CacheReference( IReference iReference )
        {
            base.CacheReference( iReference );

            EndlessModeRef e = iReference.Get<EndlessModeRef>((InternedString) endlessModeId);
            // AddCombo re-sorts by comboLevel, so the order combos are cached in does not matter.
            e.AddCombo(this);
        }
    }
}
