using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{   
    /// <summary>
    /// Reffers to description of support drone weapon slot
    /// </summary>
    public class SupportDroneWeaponSlotRef : EntityRef
    {
        public int slot_number;

        public DroneWeaponType weapon_type;

        [LocalizableField]
        public string lid;

        /// <summary>
        /// Only stores the reference. The slot resolves no other definitions.
        /// </summary>
        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
        }
    }
}
