using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3.StateMachine.Events
{
    /// <summary>
    /// The unit arrived at a firing node with cover and took the given pose behind it.
    /// </summary>
    public class FirePointWithCoverReached
    {
        public CoveredPoses coverPoseTaken { get; private set; }

        public FirePointWithCoverReached(CoveredPoses coverPoseTaken)
        {
            this.coverPoseTaken = coverPoseTaken;
        }
    }
}
