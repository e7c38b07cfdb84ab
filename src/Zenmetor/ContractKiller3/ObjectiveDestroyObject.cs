/*
 * Tracks a destroy-objects objective in which the player must blow up explosives. The target is
 * either a count or, when the mission parameter starts with '$', a total price. Messenger events
 * drive the objective. Health changes add price in proportion to damage. Each objective explosion
 * adds one to the count and its full price, then explodes the actor. The condition check builds
 * the final sequence and sets the result once the target is reached. FindAndMarkNextExplosive
 * stores the lowest frontline of the remaining objective explosives in the current room, and
 * CanChangeFrontline uses it to hold the player back until those are destroyed.
 */
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveDestroyObject : Objective,
        Message.ISubscriber,
        MessageLastUnitDied.ISubscriber,
        MessageTargetExplosionOccured.ISubscriber,
        MessageUnitHealthChanged.ISubscriber
    {
        /// <summary>
        /// Marks that no remaining objective explosive limits how far the player can advance.
        /// </summary>
        const int UNEXISTING_FRONTLINE = -1;

        /// <summary>
        /// Sum of the full prices of objective explosives that have actually exploded; it acts as a
        /// floor for the damage-based price.
        /// </summary>
        int _accurateDestroyedPrice;

        //Special explosion
        System.Collections.Generic.List<string> _availableExplosions = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Lowest frontline of a remaining objective explosive in the current room, recomputed by
        /// FindAndMarkNextExplosive.
        /// </summary>
        int _nextExplosiveFrontline = UNEXISTING_FRONTLINE;

        public ObjectiveDestroyObject()
            : base()
        {
        }

        /// <summary>
        /// True when the target is a price; ObjectsTotalCount then holds the price threshold rather
        /// than a count.
        /// </summary>
        public bool NeedCalculatePrice { get; private set; }

        public int ObjectsTotalCount { get; private set; }

        public int ObjectsDestroyed { get; private set; }

        /// <summary>
        /// Grows with damage dealt to objective explosives and is compared against
        /// ObjectsTotalCount in price mode.
        /// </summary>
        public float ObjectsDestroyedPrice { get; private set; }

        /// <summary>
        /// A parameter is a price when its first character is '$'; null or empty is not a price.
        /// </summary>
        public static bool IsPrice( string param )
        {
            return !string.IsNullOrEmpty( param ) && param[0] == '$';
        }

        /// <summary>
        /// Drops the first character and parses the rest, so "$1500" gives 1500; if the rest is not
        /// an integer, TryParse leaves 0. It expects a non-empty string, so call it after IsPrice.
        /// </summary>
        public static int ParcePrice( string param )
        {
            param = param.Substring( 1 );

            int result;
            bool trash = int.TryParse( param, out result );

            return result;
        }

        /// <summary>
        /// Formats a price with "n0", so "$1500" becomes 1,500 using the current culture's group
        /// separator; a non-price parameter gives an empty string.
        /// </summary>
        public static string GetSeparatedPrice( string param )
        {
            if( IsPrice( param ) )
                return ParcePrice( param ).ToString( "n0" );

            return string.Empty;
        }

        #region Unity events

        protected override void Awake()
        {
            base.Awake();

            GameMessenger.Get<MessageUnitHealthChanged>().Subscribe( this );
            GameMessenger.Get<MessageTargetExplosionOccured>().Subscribe( this );
            GameMessenger.Get<MessageLastUnitDied>().Subscribe( this );
        }

        protected override void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll( this );
            base.OnDestroy();
        }

        #endregion // Unity events

        /// <summary>
        /// The player may advance when no objective explosive remains, or while the current node is
        /// in front of the nearest one. With the next explosive on frontline 3, a node on frontline
        /// 2 allows a change and a node on frontline 3 does not.
        /// </summary>
        public override bool CanChangeFrontline
        {
            get
            {
                return _nextExplosiveFrontline == UNEXISTING_FRONTLINE ||
                    Protagonist.travelingBehaviour.CurrentNode.Frontline < _nextExplosiveFrontline;
            }
        }

        #region Base initialization

        public override void ChooseObjectiveNodes()
        {
            FindAndMarkNextExplosive();
        }

        public override void Init( MissionRef missionRef )
        {
            string param = missionRef.objective_parameter;

            // Example: "$2000" makes a price target of 2000 and "5" makes a count target of 5;
            // text that is not a number gives a target of 0.
            NeedCalculatePrice = IsPrice( param );
            // Without a '$' parameter the count target is the parameter read as a plain number.
            int count;
            int.TryParse( param, out count );
            ObjectsTotalCount = NeedCalculatePrice ? ParcePrice( param ) : count;

            _availableExplosions = new System.Collections.Generic.List<string>();

            // Types are split on commas without trimming, so each entry must match actor.Type
            // exactly, spaces included.
            if( !string.IsNullOrEmpty( missionRef.objective_parameter2 ) )
            {
                string[] exp = missionRef.objective_parameter2.Split( new char[] { ',' } );
                _availableExplosions.AddRange( exp );
            }
        }

        /// <summary>
        /// No unit kill can finish this objective; only explosions do.
        /// </summary>
        protected override bool IsObjectiveKill( Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.Hitable hitable )
        {
            return false;
        }

        #endregion // Base initialization

        #region Messages handling

        /// <summary>
        /// Runs only in price mode. Adds the explosive's price scaled by the share of max HP lost
        /// in the last hit: a price of 500 with lastDeltaHP 25 and maxHP 100 adds 125. The
        /// objective can complete here, before the explosive blows up.
        /// </summary>
        public void OnUnitHealthChanged( DestructibleActor actor )
        {
            if( !NeedCalculatePrice ) return;

            ExplosiveActor explosive = actor as ExplosiveActor;
            // A non-explosive actor casts to null, and IsObjectiveExplosive rejects it.
            if( !IsObjectiveExplosive( explosive ) ) return;

            float deltaHP = explosive.destructible.lastDeltaHP;
            float maxHP = explosive.destructible.maxHP;

            ObjectsDestroyedPrice += explosive.Price * ( deltaHP / maxHP );
            CheckObjectiveCondition( actor.destructible.lastHitPoint, explosive.MakeExplosion, explosive.killedWithPlayerBullet );
        }

        /// <summary>
        /// When the last unit dies while an objective explosive still blocks the next frontline,
        /// shows a HUD hint telling the player to destroy objects.
        /// </summary>
        public void OnLastUnitDied()
        {
            if( !CanChangeFrontline )
            {
                GUIMessage.Message message = new GUIMessage.Message();
                message.message = Localization.Strings.GetString( "LID_DESTROY_OBJECTS_TO_MOVE_FORWARD" );
                message.lifeTime = RefUtils.GetFloat(Env.play.reference, "objective_destroy_message_lifetime");
                message.priority = 3;
                // The hint stays relevant only while gameplay is present and the player is still
                // blocked.
                message.isActual = () => GameplayController.Present && !CanChangeFrontline;
                GameMessenger.Get<MessageShowHUDMessage>().Send( message );
            }
        }

        #endregion // Messages handling

        /// <summary>
        /// The actor's MakeExplosion is called from here, in one of three ways: directly, through
        /// the completion path, or through a bullet camera.
        /// </summary>
        public void OnTargetExplosionOccured( ExplosiveActor actor )
        {
            if( IsObjectiveExplosive( actor ) )
            {
                ObjectsDestroyed += 1;

                // The full price is added on explosion, and the next lines raise the total to this
                // sum if damage-based accrual fell short. Example: damage added 300 for a 500
                // explosive, so the total is lifted to 500.
                _accurateDestroyedPrice += actor.Price;

                if(ObjectsDestroyedPrice < _accurateDestroyedPrice)
                {
                    ObjectsDestroyedPrice = _accurateDestroyedPrice;
                }

                // If the target is not yet reached, the blocking frontline is recomputed before
                // the explosion runs. If it is reached, CheckObjectiveCondition has already
                // arranged for MakeExplosion to run.
                if( !CheckObjectiveCondition( actor.destructible.lastHitPoint, actor.MakeExplosion, actor.killedWithPlayerBullet ) )
                {
                    FindAndMarkNextExplosive();
                    actor.MakeExplosion();
                }
            }
            else
            {
                // Explosives that do not count still explode but change no counters.
                actor.MakeExplosion();
            }
        }

        /// <summary>
        /// Null is never an objective explosive. With no configured types any explosive counts;
        /// otherwise only listed types count.
        /// </summary>
        public bool IsObjectiveExplosive( ExplosiveActor actor )
        {
            if( actor == null ) return false;
            if( _availableExplosions.Count == 0 ) return true;

            return _availableExplosions.Contains( actor.Type );
        }

        /// <summary>
        /// Scans the current room's explosives, skips null, exploded and non-objective ones, and
        /// keeps the lowest frontline. Explosives on frontlines 4, 2 and 5 give 2; finding none
        /// leaves UNEXISTING_FRONTLINE.
        /// </summary>
        void FindAndMarkNextExplosive()
        {
            _nextExplosiveFrontline = UNEXISTING_FRONTLINE;

            System.Collections.Generic.List<ExplosiveActor> ExplosivesList = Protagonist.roomBehaviour.CurrentRoom.UnitController.Explosives;
            foreach( ExplosiveActor actor in ExplosivesList )
            {

                if( actor == null || actor.Exploded || !IsObjectiveExplosive( actor ) )
                    continue;

                if( _nextExplosiveFrontline == UNEXISTING_FRONTLINE)
                    _nextExplosiveFrontline = actor.Frontline;

                if( _nextExplosiveFrontline > actor.Frontline )
                    _nextExplosiveFrontline = actor.Frontline;
            }
        }

        //Если условие выполнено - возвращает true, иначе false
        bool CheckObjectiveCondition( Vector3 hitPoint, System.Action destroyAction, bool lastBulletFromPlayer )
        {
            // In price mode ObjectsTotalCount holds the price threshold, so 1800 accrued against
            // "$2000" does not complete the objective.
            if( NeedCalculatePrice )
            {
                if(ObjectsDestroyedPrice >= ObjectsTotalCount)
                {
                    // Clears any queued final sequence so the ending is built fresh in this order:
                    // the optional bullet camera, then Intel or PVEWin.
                    ResetFinalSequence();

                    // After a player shot the explosion is handed to the bullet camera to run;
                    // otherwise it runs immediately when an action is given.
                    if( lastBulletFromPlayer )
                        CreateBulletCamera( hitPoint, destroyAction );
                    else
                    if( destroyAction != null )
                        destroyAction();

                    if( CanStartIntelCutscene() )
                        AddFinalSequence( GetFinalSequence( ObjectiveFinalSequenceType.Intel ) );
                    else
                        AddFinalSequence( GetFinalSequence( ObjectiveFinalSequenceType.PVEWin ) );

                    SetObjectiveResult( ObjectiveResult.ObjectsDestroyedWithTotalPrice );
                    return true;
                }
            }
            else
            {
                // In count mode each objective explosion counts once, so a target of 5 completes
                // on the fifth explosion.
                if(ObjectsDestroyed >= ObjectsTotalCount)
                {
                    ResetFinalSequence();

                    if( lastBulletFromPlayer )
                            CreateBulletCamera( hitPoint, destroyAction );
                    else
                    if( destroyAction != null )
                            destroyAction();

                    if( CanStartIntelCutscene() )
                        AddFinalSequence( GetFinalSequence( ObjectiveFinalSequenceType.Intel ) );
                    else
                        AddFinalSequence( GetFinalSequence( ObjectiveFinalSequenceType.PVEWin ) );

                    SetObjectiveResult( ObjectiveResult.AllObjectsDestroyed );
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates a new GameObject with a Hitable at the hit point to serve as the bullet camera's
        /// end target. The destroy action is passed to the camera before the camera is queued.
        /// </summary>
        void CreateBulletCamera( Vector3 hitPoint, System.Action destroyAction )
        {
            Destructible.Hitable camHitable = new GameObject( "bullet_cam_end_hit" ).AddComponent<Destructible.Hitable>();
            camHitable.transform.position = hitPoint;

            BulletCamera bullet = GetFinalSequence( ObjectiveFinalSequenceType.BulletCamera ) as BulletCamera;
            bullet.Init( camHitable, destroyAction );
            AddFinalSequence( bullet );
        }
    }
}
