/*
 * Variant of the boss objective in which killing any non-boss unit fails the mission with the
 * FailByTime ending and the WrongTargetKilled result. Boss deaths still count down through the
 * base class.
 */
namespace Zenmetor.ContractKiller3
{
    public class ObjectiveKillBossOnly : ObjectiveKillBoss
    {
        public ObjectiveKillBossOnly()
            : base()
        {
        }

        protected override void OnNonObjectiveUnitReadyToDie( Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable, System.Action onDeath )
        {
            base.OnNonObjectiveUnitReadyToDie( unit, weapon, hitable, onDeath );

            if( !unit.IsBoss )
            {
                ResetFinalSequence();
                AddFinalSequence( GetFinalSequence( ObjectiveFinalSequenceType.FailByTime ) );
                SetObjectiveResult( ObjectiveResult.WrongTargetKilled );
            }
        }
    }
}
