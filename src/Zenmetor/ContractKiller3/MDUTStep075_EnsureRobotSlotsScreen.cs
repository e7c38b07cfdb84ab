using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.UIAnimation;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
    // Step 7.5: Ensure the robot slots screen is opened
    public class MDUTStep075_EnsureRobotSlotsScreen : MDUTutorialStep_BaseScreen<RobotSlotsScreen>
    {
        /// <summary>
        /// Reopens the slots screen when a resumed session starts at RobotEquipped somewhere else,
        /// because the next step routes back from it.
        /// </summary>
        public MDUTStep075_EnsureRobotSlotsScreen(MDUTutorialState requiredState) : base(requiredState) {}
    }
}
