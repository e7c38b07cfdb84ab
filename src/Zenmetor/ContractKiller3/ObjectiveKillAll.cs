/*
 * Completes a kill-all objective only when three conditions hold: a script message has allowed it,
 * the killed unit is in the level's last room, and that room holds exactly one significant unit. A
 * room change withdraws the allowance, so the script must allow it again afterwards. Separately,
 * every unit death message raises EnemiesKilled, with no filtering.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveKillAll : Objective,
        Message.ISubscriber,
        MessagePlayerChangedRoom.ISubscriber,
        MessageUnitDied.ISubscriber,
        MessageScript.ISubscriber
    {
        public ObjectiveKillAll()
            : base()
        {
        }

        /// <summary>
        /// Set by the AllowKillAllObjective script message and cleared on every room change.
        /// </summary>
        bool _allowObjective;

        public int EnemiesKilled { get; private set; }

        #region Unity events

        protected override void Awake()
        {
            base.Awake();

            _allowObjective = false;

            GameMessenger.Get<MessageScript>().Subscribe( this );
            GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe( this );
            GameMessenger.Get<MessageUnitDied>().Subscribe( this );

            EnemiesKilled = 0;
        }

        protected override void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll( this );
            base.OnDestroy();
        }

        #endregion

        /// <summary>
        /// Once the objective kill is confirmed, the base handling runs first and then the
        /// AllEnemiesKilled result is set.
        /// </summary>
        protected override void OnObjectiveUnitReadyToDie( Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.Hitable hitable, System.Action onDeath )
        {
            base.OnObjectiveUnitReadyToDie( unit, weapon, hitable, onDeath );
            SetObjectiveResult( ObjectiveResult.AllEnemiesKilled );
        }

        protected override bool IsObjectiveKill( Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable )
        {
            if( _allowObjective )
            {
                Room room = unit.roomBehaviour.CurrentRoom;
                if( IsLastSigificantUnit( room ) && Level.Instance.IsLastRoom( room ) )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Counts the units in the room, with a sentry gun counting only once it is alerted, and
        /// stops at two. Returns true only when exactly one unit counts. Example: one soldier and
        /// an unalerted sentry gun give 1, while two soldiers give 2.
        /// </summary>
        bool IsLastSigificantUnit(Room room)
        {
            int etalon = 0;
            foreach( Unit unit in room.UnitController.Units )
            {
                if( unit is SentryGun.SentryGun )
                {
                    if( ( unit as SentryGun.SentryGun ).WasAlerted )
                        etalon++;
                }
                else
                    etalon++;
                if( etalon > 1 ) break;
            }
            return etalon == 1;
        }

        #region Messages handling

        public void OnScriptMessage( MessageScript.Type messageType )
        {
            switch( messageType )
            {
                case MessageScript.Type.AllowKillAllObjective:
                    _allowObjective = true;
                    UnityEngine.Debug.Log("Trololo");
                    break;
            }
        }

        public void OnPlayerChangedRoom( Room newRoom )
        {
            _allowObjective = false;
        }

        /// <summary>
        /// Counts every death message, not only kills in the last room.
        /// </summary>
        public void OnUnitDied( Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable )
        {
            ++EnemiesKilled;
        }
        #endregion // Messages handling
    }
}
