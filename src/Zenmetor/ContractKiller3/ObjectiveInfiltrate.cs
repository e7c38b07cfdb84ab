/*
 * Runs an infiltrate objective. The exit node becomes the only objective node, the finish node is
 * removed, and a running-man mission tag marks the exit. Starting a node change toward the exit
 * sets a waiting flag. From then on, each update checks whether the protagonist is within 2 units
 * of the exit and, if so, removes the tag and sets the LastNodeReached result. The tag pulses once
 * the player is on the frontline just before the exit or any later one.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveInfiltrate : Objective,
        Message.ISubscriber,
        MessagePlayerNodeChangeFinished.ISubscriber,
        MessagePlayerNodeChangeStarted.ISubscriber
    {
        public ObjectiveInfiltrate()
            : base()
        {
        }

        const float DISTANCE_TO_EXIT = 2f;
        /// <summary>
        /// The squared distance lets the update compare sqrMagnitude without taking a square root;
        /// 2 units gives 4.
        /// </summary>
        const float DISTANCE_TO_EXIT_SQR = DISTANCE_TO_EXIT * DISTANCE_TO_EXIT;

        PlayerNode _exitNode;

        MissionTag _tagExit;

        /// <summary>
        /// Set once the player starts moving to the exit node; the distance check runs only after
        /// that.
        /// </summary>
        bool _waitingForSetResult;

        #region Unity events

        protected override void Awake()
        {
            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe( this );
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe( this );
            MissionTag.Prefetch();


            base.Awake();
        }

        protected override void OnDestroy()
        {
            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Unsubscribe( this );
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe( this );

            _tagExit = null;
            base.OnDestroy();
        }

        #endregion

        public override bool LoopedClosetMode
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// No kill completes this objective.
        /// </summary>
        protected override bool IsObjectiveKill( Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.Hitable hitable )
        {
            return false;
        }

        #region Base initialization

        public override void ChooseObjectiveNodes()
        {
            _exitNode = GetObjectiveNode( PlayerNode.ObjectiveType.InfiltrateExit );
            RemoveAllOtherObjectiveNodes( _exitNode );
            RemoveFinishNode();

            // The tag is created at the exit position and destroyed when the result is set.
            _tagExit = MissionTag.Create( _exitNode.transform.position, MissionTag.IconType.RunningMan );
        }

        #endregion // Base initialization

        protected override void OnUpdate()
        {
            if( IsTimeToStartFinalSequence() )
            {
                MissionTag.Destroy( _tagExit );
                SetObjectiveResult( ObjectiveResult.LastNodeReached );
            }
        }

        public void OnPlayerNodeChangeStarted( PlayerNode node )
        {
            if( !IsExtractionPoint( node ) )
                return;

            _waitingForSetResult = true;
        }

        public void OnPlayerNodeChangeFinished( PlayerNode node )
        {
            //Last room
            if( node.Frontline >= _exitNode.Frontline - 1 )
                _tagExit.SetPulse( true );
        }

        bool IsExtractionPoint( PlayerNode node )
        {
            return node == _exitNode;
        }

        bool IsTimeToStartFinalSequence()
        {
            if( !_waitingForSetResult )
                return false;

            Vector3 protagonistPos = GameplayController.PlayerController.Protagonist.transform.position;
            float distSqr = ( _exitNode.transform.position - protagonistPos ).sqrMagnitude;

            return distSqr < DISTANCE_TO_EXIT_SQR;
        }
    }
}
