/*
 * Base for every MDU tutorial step. Each step keeps the tutorial state it requires, blocks
 * dialogs, and can disable colliders and later restore the saved snapshot.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MDUTutorialStep : TutorialStepBase
    {
        MDUTutorialState _requiredState;
        object _savedColliders;
        
        public MDUTutorialStep(MDUTutorialState requiredState)
        {
            _requiredState = requiredState;            
        }

        public override bool CanShowDialogs() 
        {
            return false;
        }
        
        public override bool ShouldBeSkipped()
        {
            // Compares enum values, so equal states still run and only steps whose required state
            // is below the saved one are skipped.
            return Env.play.rules.gameState.MDUTutorialState > _requiredState;
        }

        protected void DisableAll()
        {
            // Each call replaces the saved snapshot, so pair each DisableAll with an EnableAll
            // before calling it again.
            _savedColliders = TutorialColliders.Disable();
        }
        
        protected void EnableAll()
        {
            TutorialColliders.Restore(_savedColliders);
        }
    }
}
