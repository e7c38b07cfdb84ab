/*
 * Runs the stealth objective. ChooseObjectiveNodes keeps only the stealth objective node as the
 * exit, removes the finish node and marks the exit with a tag. An alerting shout fails the
 * objective at once. Finishing a move onto the exit while no result is set removes the tag and
 * wins, with either the intel sequence or the stealth-win sequence.
 */
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Goal met when the player reaches the stealth exit node unseen; the first alerting shout
    /// (the detection bar filled) fails the mission.
    /// </summary>
    public class ObjectiveStealthSneak : Objective,
        Message.ISubscriber,
        MessageAllertingShout.ISubscriber,
        MessagePlayerNodeChangeFinished.ISubscriber
    {
        PlayerNode _exitNode;

        MissionTag _tagExit;

        public ObjectiveStealthSneak()
            : base()
        {
        }

        #region Unity events

        protected override void Awake()
        {
            GameMessenger.Get<MessageAllertingShout>().Subscribe( this );
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe( this );
            MissionTag.Prefetch();

            base.Awake();
        }

        protected override void OnDestroy()
        {
            GameMessenger.Get<MessageAllertingShout>().Unsubscribe( this );
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe( this );

            _tagExit = null;
            base.OnDestroy();
        }

        #endregion

        protected override bool IsObjectiveKill( Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.Hitable hitable )
        {
            // Kills never count toward this objective.
            return false;
        }

        public override void ChooseObjectiveNodes()
        {
            _exitNode = GetObjectiveNode( PlayerNode.ObjectiveType.Stealth );
            RemoveAllOtherObjectiveNodes( _exitNode );
            RemoveFinishNode();

            // With no stealth node no tag is created, and then no arrival can match the exit.
            if( _exitNode != null )
                _tagExit = MissionTag.Create( _exitNode.transform.position, MissionTag.IconType.RunningMan );
        }

        #region Messages handling

        /// <summary>
        /// Recorded as PlayerDied, so IsVictory treats being detected as a loss.
        /// </summary>
        public void OnAlertingShout()
        {
            // The player was detected.
            Fail( ObjectiveResult.PlayerDied, ObjectiveFinalSequenceType.StealthFail );
        }

        public void OnPlayerNodeChangeFinished( PlayerNode node )
        {
            // The result check keeps a late arrival from replacing a fail or win already set.
            if( node != _exitNode || Result != ObjectiveResult.None )
                return;

            MissionTag.Destroy( _tagExit );
            ResetFinalSequence();
            // The intel sequence takes the place of the ordinary stealth win whenever
            // CanStartIntelCutscene allows it.
            AddFinalSequence( GetFinalSequence( CanStartIntelCutscene() ? ObjectiveFinalSequenceType.Intel : ObjectiveFinalSequenceType.StealthWin ) );
            SetObjectiveResult( ObjectiveResult.LastNodeReached );
        }

        #endregion // Messages handling
    }
}
