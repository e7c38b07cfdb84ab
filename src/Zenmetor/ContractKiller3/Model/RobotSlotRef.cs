using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A slot of the base for a robot, opened by completing reqMisId (none: open from the start).
    /// </summary>
    public class RobotSlotRef : EntityRef
    {
        public string name;
        public InternedString reqMisId;

        public MissionRef requiredMission;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            requiredMission = InternedString.IsNullOrEmpty(reqMisId) ? null : iReference.Find<MissionRef>(reqMisId);
        }
    }
}
