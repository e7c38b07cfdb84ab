/*
 * Lists the MDU tutorial steps in the order they run, each with the state it requires. Steps whose
 * required state is below the saved state report ShouldBeSkipped. Steps 070, 100 and 120 save
 * RobotEquipped, GaveRoboToken and MysteryBoxSpun, so a restart resumes at the matching group.
 * Step 130 saves Completed.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class MDUTutorialSteps : TutorialStepsAbstract
    {
        public MDUTutorialSteps(ITutorialHUDProvider hudProvider) : base(hudProvider)
        {
            // Each group after the first starts with an Ensure step (075 and 110) that reopens the
            // screen the following steps expect, so resuming after a restart lands on the right
            // screen.
            _steps = new Queue<TutorialStepBase>(new MDUTutorialStep[]
            {
                new MDUTStep000_Init (MDUTutorialState.NotStarted),
                new MDUTStep010_ShowIntro (MDUTutorialState.NotStarted),
                new MDUTStep020_BaseCategoriesScreen(MDUTutorialState.NotStarted),
                new MDUTStep030_RobotSlotsScreen(MDUTutorialState.NotStarted),
                new MDUTStep040_Warehouse(MDUTutorialState.NotStarted),
                new MDUTStep050_DescribeStats(MDUTutorialState.NotStarted),
                new MDUTStep060_BackToSlots(MDUTutorialState.NotStarted),
                new MDUTStep070_EquipRobot(MDUTutorialState.NotStarted),
                new MDUTStep075_EnsureRobotSlotsScreen(MDUTutorialState.RobotEquipped), 
                new MDUTStep080_BackToBaseDefense(MDUTutorialState.RobotEquipped),
                new MDUTStep090_Store(MDUTutorialState.RobotEquipped),
                new MDUTStep100_Deals(MDUTutorialState.RobotEquipped),
                new MDUTStep110_EnsureStoreScreen(MDUTutorialState.GaveRoboToken),
                new MDUTStep120_SpinMBox(MDUTutorialState.GaveRoboToken),
                new MDUTStep130_Complete(MDUTutorialState.MysteryBoxSpun)
            });
        }
    }
}
