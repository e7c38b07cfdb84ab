/*
 * Builds a robot's level table after loading. CacheReference collects every RobotEvolveRef whose
 * robot_id equals this robot's id and sorts them by level. It then records the last index and the
 * power of the highest level.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A robot for base defence; its levels are the RobotEvolveRef rows naming it, by level.
    /// </summary>
    public class RobotRef : EntityRef, ILocRef, IPackRef, IAlwaysAddableRef
    {
        [LocalizableField] public string lid { get; set; }
        public InternedString pack_id { get; set; }
        public string storeBannerPrefab;

        public List<RobotEvolveRef> robotEvolves = new List<RobotEvolveRef>(0);
        public int maxLevel;
        public long maxPower;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            robotEvolves = iReference.GetAll<RobotEvolveRef>().FindAll(e => e.robot_id == id);
            robotEvolves.Sort((a, b) => a.level.CompareTo(b.level));
            // maxLevel is a list index, not a level value: with three evolve rows it is 2, and
            // with none it is -1, which makes maxPower 0.
            maxLevel = robotEvolves.Count - 1;
            maxPower = maxLevel < 0 ? 0 : robotEvolves[maxLevel].power;
        }
    }
}
