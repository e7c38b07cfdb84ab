/*
 * Ends a synchronous PvP objective from network messages: a kill or a disconnect sets the result.
 * The enemy flag is true when the opponent is the one killed or disconnected. Each handler first
 * clears the queued final sequence, then adds PVEWin for the opponent's loss or FailByDeath for
 * the player's. The kill handler also records whether the kill was a headshot.
 */
namespace Zenmetor.ContractKiller3
{
    public class ObjectiveKillSyncOpponent : Objective,
        MessageSyncPvpPlayerKilled.ISubscriber,
        MessageSyncPvpPlayerDisconnected.ISubscriber,
        Message.ISubscriber
    {
        public ObjectiveKillSyncOpponent()
            : base()
        {
        }

        public bool isHeadshot { get; private set; }

        public void OnSyncPvpPlayerKilled( bool enemy, bool isHeadshot )
        {
            // The headshot flag is stored before the result is set, so readers of isHeadshot see
            // this kill's value.
            this.isHeadshot = isHeadshot;
            ResetFinalSequence();
            if( enemy )
            {
                AddFinalSequence( GetFinalSequence( ObjectiveFinalSequenceType.PVEWin ) );
                SetObjectiveResult( ObjectiveResult.KilledSyncOpponent );
            }
            else
            {
                AddFinalSequence( GetFinalSequence( ObjectiveFinalSequenceType.FailByDeath ) );
                SetObjectiveResult( ObjectiveResult.KilledBySyncOpponent );
            }
        }

        public void OnSyncPvpPlayerDisconnected( bool enemy )
        {
            // A disconnect is never a headshot.
            isHeadshot = false;
            ResetFinalSequence();
            if( enemy )
            {
                AddFinalSequence( GetFinalSequence( ObjectiveFinalSequenceType.PVEWin ) );
                SetObjectiveResult( ObjectiveResult.SyncOpponentDisconnected );
            }
            else
            {
                AddFinalSequence( GetFinalSequence( ObjectiveFinalSequenceType.FailByDeath ) );
                SetObjectiveResult( ObjectiveResult.SyncDisconnected );
            }
        }

        protected override void Awake()
        {
            base.Awake();
            GameMessenger.Get<MessageSyncPvpPlayerKilled>().Subscribe( this );
            GameMessenger.Get<MessageSyncPvpPlayerDisconnected>().Subscribe( this );
        }
    }
}
