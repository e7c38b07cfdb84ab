/*
 * Runs the bomb-planting objective. Player messages say when the bomb at the current bomber node
 * may be activated, when planting starts and when it is interrupted, and the handlers set or clear
 * the bomb being planted. OnUpdate adds time for that bomb and reports progress from 0 to 1. When
 * progress is complete it marks the bomb activated and counts it. Once the count reaches the
 * mission's total, it sets the bomb-win sequence and the AllBombsPlanted result. Only one bomb is
 * planted at a time.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Goal met when the mission's number of bombs is planted. A bomb is planted by holding still
    /// at a bomber node for bomb_activation_time seconds after tapping it; an interruption starts
    /// that bomb over.
    /// </summary>
    public class ObjectivePlantBomb : Objective,
        Message.ISubscriber,
        MessagePlayerCanActivateBomb.ISubscriber,
        MessageBombPlantingStarted.ISubscriber,
        MessageBombPlantingInterrupted.ISubscriber
    {
        public ObjectivePlantBomb()
            : base()
        {
        }

        public int BombsPlanted { get; private set; }

        public int BombsTotalCount { get; private set; }

        /// <summary>
        /// Seconds needed to plant one bomb, read from the rules reference in Awake.
        /// </summary>
        float _activationTimeTotal;

        /// <summary>
        /// Seconds spent so far on the current bomb; set back to 0 on every start and interruption.
        /// </summary>
        float _plantingTime;

        /// <summary>
        /// The bomb being planted, or null when no planting is under way; OnUpdate does nothing
        /// while it is null.
        /// </summary>
        Bomb _plantingBomb;

        #region Unity events

        protected override void Awake()
        {
            base.Awake();

            GameMessenger.Get<MessagePlayerCanActivateBomb>().Subscribe( this );
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe( this );
            GameMessenger.Get<MessageBombPlantingInterrupted>().Subscribe( this );

            _activationTimeTotal = RefUtils.GetFloat( Env.play.rules.reference, "bomb_activation_time" );
        }

        protected override void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll( this );
            base.OnDestroy();
        }

        #endregion // Unity events

        public override void Init( MissionRef missionRef )
        {
            // A missing parameter means one bomb, and "3" means three plantings; text that is not
            // a number makes int.Parse throw.
            BombsTotalCount = !string.IsNullOrEmpty( missionRef.objective_parameter ) ? int.Parse( missionRef.objective_parameter ) : 1;
        }

        protected override bool IsObjectiveKill( Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.Hitable hitable )
        {
            // No kill ever counts toward this objective.
            return false;
        }

        protected override void OnUpdate()
        {
            if( _plantingBomb == null )
                return;

            _plantingTime += Time.deltaTime;
            // With a total of 4 s, 1 s in gives progress 0.25; a total of zero or less completes
            // on the first frame.
            float progress = _activationTimeTotal > 0f ? Mathf.Clamp01( _plantingTime / _activationTimeTotal ) : 1f;
            GameMessenger.Get<MessageBombPlantingProgress>().Send( progress );
            if( progress < 1f )
                return;

            // Once Activated is set, both handlers ignore this bomb, so it cannot be planted
            // twice.
            _plantingBomb.Activated = true;
            _plantingBomb.CanBeActivated = false;
            _plantingBomb = null;
            // The count is raised before the check, so with a total of 2 the second completed bomb
            // wins.
            ++BombsPlanted;
            GameMessenger.Get<MessageBombPlanted>().Send();

            if( BombsPlanted >= BombsTotalCount )
            {
                // The reset comes before the add, so the bomb win is the only sequence this step
                // adds.
                ResetFinalSequence();
                AddFinalSequence( GetFinalSequence( ObjectiveFinalSequenceType.BombWin ) );
                SetObjectiveResult( ObjectiveResult.AllBombsPlanted );
            }
        }

        /// <summary>
        /// The bomb of the player's current bomber node, or null away from one.
        /// </summary>
        Bomb CurrentNodeBomb()
        {
            PlayerNode node = Protagonist.travelingBehaviour.CurrentNode as PlayerNode;
            // Only objective nodes of the bomber-plant kind carry a bomb.
            if( node == null || node.Type != PlayerNode.NodeType.Objective || node.NodeObjectiveType != PlayerNode.ObjectiveType.BomberPlant )
                return null;
            // Inactive children are searched too, because OnPlayerCanActivateBomb may have hidden
            // the bomb.
            return node.gameObject.GetComponentInChildren<Bomb>( true );
        }

        #region Messages handling

        public void OnPlayerCanActivateBomb( bool canActivate, bool buttonVisible )
        {
            Bomb bomb = CurrentNodeBomb();
            if( bomb == null || bomb.Activated )
                return;

            // The bomb's visibility follows the button, and its activatable state follows
            // canActivate.
            bomb.gameObject.SetActive( buttonVisible );
            bomb.CanBeActivated = canActivate;
        }

        public void OnBombPlantingStarted()
        {
            Bomb bomb = CurrentNodeBomb();
            if( bomb == null || bomb.Activated )
                return;

            // Starting again, even on the same bomb, drops any earlier progress.
            _plantingBomb = bomb;
            _plantingTime = 0f;
        }

        public void OnBombPlantingInterrupted()
        {
            // Clears the bomb and the timer, so the next start begins again from zero.
            _plantingBomb = null;
            _plantingTime = 0f;
        }

        #endregion // Messages handling
    }
}
