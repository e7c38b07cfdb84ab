using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// One level of a robot: the guard it fights as, its power and how many copies the next
    /// level takes.
    /// </summary>
    public class RobotEvolveRef : EntityRef
    {
        public InternedString robot_id;
        public InternedString guard_id;
        public int level;
        public long power;
        public int itemsToEvolveCount;

        public RobotRef robot;
        public GuardRef guardRef;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            robot = iReference.Find<RobotRef>(robot_id);
            guardRef = iReference.Find<GuardRef>(guard_id);
        }
    }
}
