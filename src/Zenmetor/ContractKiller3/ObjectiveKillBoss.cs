/*
 * Runs a boss-kill objective that needs one or more bosses killed. It counts down with each boss
 * death that is not the objective kill.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveKillBoss : Objective
    {
        /// <summary>
        /// Bosses still to be killed, including the final one.
        /// </summary>
        private int _targetsCount;

        public ObjectiveKillBoss()
            : base()
        {
        }

        public override void Init( Model.MissionRef missionRef )
        {
            // Defaults to 1 when the parameter is empty; int.Parse throws on text that is not an
            // integer.
            _targetsCount = !string.IsNullOrEmpty( missionRef.objective_parameter ) ? int.Parse( missionRef.objective_parameter ) : 1;
        }

        protected override void OnObjectiveUnitReadyToDie( Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable, System.Action onDeath )
        {
            base.OnObjectiveUnitReadyToDie( unit, weapon, hitable, onDeath );
            SetObjectiveResult( ObjectiveResult.BossKilled );
        }

        /// <summary>
        /// Each earlier boss death lowers the count. With 3 targets, the first two deaths take it
        /// from 3 to 2 to 1, and the third is the objective kill.
        /// </summary>
        protected override void OnNonObjectiveUnitReadyToDie( Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable, System.Action onDeath )
        {
            base.OnNonObjectiveUnitReadyToDie( unit, weapon, hitable, onDeath );
            if( unit.IsBoss )
                _targetsCount--;
        }

        protected override bool IsObjectiveKill( Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable )
        {
            return unit.IsBoss && _targetsCount == 1;
        }

        /// <summary>
        /// Gives each newly born boss a target plate.
        /// </summary>
        public override void OnUnitBorn( Unit unit, bool isWarState )
        {
            if( unit.IsBoss )
            {
                GameMessenger.Get<MessageUnitPlatePart>().Send( UnitPlate.PlateType.Target, false, unit );
            }
        }
    }
}
