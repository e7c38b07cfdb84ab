/*
 * Variant of the boss objective that accepts a boss kill only as a headshot. A boss death that
 * reaches the non-objective path without a headshot fails the mission with the FailByTime ending
 * and the WrongWayKilled result.
 */
namespace Zenmetor.ContractKiller3
{
    public class ObjectiveKillBossWithHeadshot : ObjectiveKillBoss
    {
        public ObjectiveKillBossWithHeadshot()
            : base()
        {
        }

        protected override void OnNonObjectiveUnitReadyToDie( Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable, System.Action onDeath )
        {
            base.OnNonObjectiveUnitReadyToDie( unit, weapon, hitable, onDeath );

            if( unit.IsBoss && !IsHeadshot( hitable, weapon ) )
            {
                ResetFinalSequence();
                AddFinalSequence( GetFinalSequence( ObjectiveFinalSequenceType.FailByTime ) );
                SetObjectiveResult( ObjectiveResult.WrongWayKilled );
            }
        }

        protected override bool IsObjectiveKill( Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable )
        {
            return base.IsObjectiveKill( unit, weapon, hitable ) && IsHeadshot( hitable, weapon );
        }

        /// <summary>
        /// A support drone weapon always counts as a headshot. A player weapon counts only when the
        /// hit part is the AIDestructible's head hitable, and any other weapon never counts.
        /// </summary>
        private bool IsHeadshot( Destructible.Hitable hitable, Destructible.IWeapon weapon )
        {
            return ( weapon is ISupportDroneWeapon ) ||
                ( weapon is PlayerWeapon && ( ( hitable.destructible as AIDestructible ).HeadHitable == hitable ) );
        }
    }
}
