namespace Zenmetor.ContractKiller3
{
    // Step 13: Complete stage.
    public class MDUTStep130_Complete : MDUTutorialStep
    {
        public MDUTStep130_Complete(Model.MDUTutorialState requiredState) : base(requiredState) {}
        
        /// <summary>
        /// Reaching Completed makes IsMDUTutorialCompleted true, and the start condition then stops
        /// the tutorial from ever running again.
        /// </summary>
        protected override void OnFinish()
        {
            base.OnFinish();
            
            // Final MDU Tutorial state, flagged as complete. From now on we do not have to revisit anymore.
            Env.play.SetMDUTutorialState(Model.MDUTutorialState.Completed);
        }
    }
}
