/*
 * Routes gameplay messages to a fixed list of tagging strategies and turns their tag decisions
 * into plate-part messages. Start subscribes only to the gameplay-loaded and clear-after-cutscene
 * messages, and sync PVP missions set up nothing. When gameplay loads, it subscribes to the other
 * messages, builds the strategies, gives each the OnTagged and OnUntagged callbacks, and starts
 * them; Update then runs them each frame. OnTagged checks actors with VerifyActor and settles
 * conflicts between strategies by priority before sending a visible message. OnUntagged sends the
 * matching hidden message.
 */
using Zenmetor.Actor;
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class UnitTagsController : MonoBehaviour,
                                       GameplayLoadedMessage.ISubscriber,
                                       MessageEnemyShootToPlayer.ISubscriber,
                                       MessageAimingToDestructable.ISubscriber,
                                       MessageUnitHealthChanged.ISubscriber,
                                       MessageUnitDied.ISubscriber,
                                       MessageTargetExplosionOccured.ISubscriber,
                                       MessageHUDReset.ISubscriber,
                                       MessageFinalSequence.ISubscriber,
                                       MessageClearAfterCutscene.ISubscriber
    {
        /// <summary>
        /// Set only after the strategies exist; Update and OnDestroy check it so they never touch a
        /// null list.
        /// </summary>
        private bool _started;
        private MessageUnitPlatePart _message;
        private PlayerUnit _player;
        private List<TaggingStrategy> _strategies;

        #region MonoBehaviour

        void Start()
        {
            // The plate type, visibility flag and actor sent on this channel match the parameters
            // of UnitPlatesController.OnUnitPlatePartUpdated.
            _message = GameMessenger.Get<MessageUnitPlatePart>();
            if (!PrototypeGame.Mission.IsSyncPVP)
            {
                GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);
                GameMessenger.Get<MessageClearAfterCutscene>().Subscribe(this);
            }
            _started = false;
        }

        void Update()
        {
            if (_started)
            {
                UpdateStrategies();
            }
        }

        void OnDestroy()
        {
            if (_started)
            {
                FinishStrategies();
            }

            // One call is used for the subscriptions made in both Start and OnGameplayLoaded.
            GameMessenger.UnsubscribeFromAll(this);
        }

        #endregion

        #region API

        public bool WasTaggedByPointingTaggingStrategy(DestructibleActor actor)
        {
            // Called by UnitAlertedTaggingStrategy, which exists only after CreateStrategies, so
            // the list is set.
            foreach(var strategy in _strategies)
            {
                if (strategy is PointingTaggingStrategy && strategy.IsTagged(actor))
                    return true;
            }

            return false;
        }

        public TaggingStrategy GetTaggedByPointingTaggingStrategy(DestructibleActor actor)
        {
            // Returns the first matching pointing strategy in list order, which is the creation
            // order in FillStrategiesList.
            foreach (var strategy in _strategies)
            {
                if (strategy is PointingTaggingStrategy && strategy.IsTagged(actor))
                    return strategy;
            }

            return null;
        }

        #endregion

        #region GameplayLoadedMessage.ISubscriber

        public void OnGameplayLoaded()
        {
            if (PrototypeGame.Mission.IsSyncPVP)
            {
                return;
            }

            GameMessenger.Get<MessageEnemyShootToPlayer>().Subscribe(this);
            GameMessenger.Get<MessageAimingToDestructable>().Subscribe(this);
            GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);
            GameMessenger.Get<MessageUnitDied>().Subscribe(this);
            GameMessenger.Get<MessageTargetExplosionOccured>().Subscribe(this);
            GameMessenger.Get<MessageHUDReset>().Subscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);

            CreateStrategies();

            _started = true;
        }

        #endregion

        #region MessageEnemyShootToPlayer

        public void OnEnemyShootToPlayer(Unit unit)
        {
            // any unit can shoot to player while player in cover or not 
            ForEachStrategy(s => s.OnShooted(unit));
        }

        #endregion

        #region MessageAimingToDestructable.ISubscriber

        public void OnAimingToDestructable(DestructibleActor actor)
        {
            ForEachStrategy(s => s.OnAimingTo(actor));
        }

        #endregion

        #region MessageUnitHealthChanged.ISubscriber

        public void OnUnitHealthChanged(DestructibleActor actor)
        {
            ForEachStrategy(s => s.OnHealthChanged(actor));
        }
        #endregion

        #region MessageUnitDied.ISubscriber

        public void OnUnitDied(Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable)
        {
            ForEachStrategy(s => s.OnDied(unit));
        }

        #endregion

        #region MessageTargetExplosionOccured.ISubscriber

        public void OnTargetExplosionOccured(ExplosiveActor explosive)
        {
            // An explosion is handled as the death of the explosive, so a strategy holding it
            // untags it.
            ForEachStrategy(s => s.OnDied(explosive));
        }

        #endregion

        #region MessageHUDReset.ISubscriber

        public void OnHUDReset()
        {
            ForEachStrategy(s => s.OnHUDReset());
        }

        #endregion

        #region MessageFinalSequence.ISubscriber

        public void OnFinalSequence(MessageFinalSequence.Type type)
        {
            if (type == MessageFinalSequence.Type.Started)
            {
                // Only the Started state is forwarded; other states are ignored.
                ForEachStrategy(s => s.OnFinalSequence());
            }
        }

        #endregion

        #region MessageClearAfterCutscene.ISubscriber

        /// <summary>
        /// Subscribed in Start even before strategies exist, so it is ignored if sent before
        /// gameplay loads.
        /// </summary>
        public void OnClearAfterCutscene()
        {
            if (_strategies == null)
            {
                return;
            }
            ForEachStrategy(s => s.OnClearAfterCutscene());
        }

        #endregion

        #region Private

        private void ForEachStrategy(System.Action<TaggingStrategy> action)
        {
            foreach (var strategy in _strategies)
            {
                action.Invoke(strategy);
            }
        }

        private void CreateStrategies()
        {
            _strategies = new List<TaggingStrategy>();
            FillStrategiesList();
        }

        private void UpdateStrategies()
        {
            ForEachStrategy(s => s.Update());
        }

        private void FinishStrategies()
        {
            ForEachStrategy(s => s.Finish());

            _strategies.Clear();
            _strategies = null;
        }

        private void FillStrategiesList()
        {
            // Priorities settle conflicts in OnTagged: the higher one wins, and an equal priority
            // keeps the current holder. The human and sentry strategies share the Unit plate type,
            // and the explosive and boss strategies share Target.
            AddStrategy(new UnitAlertedTaggingStrategy(HUD.UnitPlate.PlateType.Alert, this, 0));
            AddStrategy(new ExplosiveTargetTaggingStrategy(HUD.UnitPlate.PlateType.Target, 0));
            AddStrategy(new RegularHumanTaggingStrategy(HUD.UnitPlate.PlateType.Unit, 1));
            AddStrategy(new SentryGunTaggingStrategy(HUD.UnitPlate.PlateType.Unit, 1));
            AddStrategy(new BossTaggingStrategy(HUD.UnitPlate.PlateType.Target, 2));
            AddStrategy(new ShieldTaggingStrategy(HUD.UnitPlate.PlateType.Shield, 3));
        }

        private void AddStrategy(TaggingStrategy strategy)
        {
            _strategies.Add(strategy);
            // Callbacks are set before Start, because a started strategy such as the alert one
            // subscribes to messages and may tag right away.
            strategy.Tag = OnTagged;
            strategy.Untag = OnUntagged;
            strategy.Start();
        }

        private bool VerifyActor(DestructibleActor actor)
        {
            // The protagonist is looked up again whenever the cached player is null.
            if (_player == null)
            {
                //It's very strange, but _player sometimes equals null.
                _player = GameplayController.PlayerController.Protagonist;
            }

            if (actor == null)
            {
                return false;
            }

            if (actor == _player)
            {
                return false;
            }

            // Support drones are accepted before the room and name checks.
            if (actor is Zenmetor.ContractKiller3.SupportDrone.SupportDrone)
                return true;

            // Units outside the player's room are rejected.
            if (actor is Unit && !(actor as Unit).roomBehaviour.InSameRoom(_player.roomBehaviour))
            {
                    return false;
            }

            BaseAIUnit ai = actor as BaseAIUnit;
            // AI units without a name localization id are rejected.
            if (ai != null && ai.NameLid == null)
                return false;

            return true;
        }

        private bool OnTagged(DestructibleActor actor, TaggingStrategy strategy)
        {
            if (!VerifyActor(actor))
            {
                return false;
            }

            // Example: the human strategy (priority 1) holds an actor and the alert strategy
            // (priority 0) tries to tag it; if the actor still qualifies for the human strategy, 1
            // >= 0 refuses the tag. If the shield strategy (priority 3) tries instead, or the
            // actor no longer qualifies for the human strategy, the old plate is hidden and the
            // new one is shown.
            TaggingStrategy wasTaggedByStrategy = GetTaggedByPointingTaggingStrategy(actor);

            if (wasTaggedByStrategy != null)
            {
                if (wasTaggedByStrategy.ShouldBeTargetted(actor))
                {
                    if (wasTaggedByStrategy.priority >= strategy.priority)
                        return false;
                }

                // This calls the old strategy's Untag callback, which sends a hidden message for
                // its plate type; the old strategy's own _targets is not changed here.
                wasTaggedByStrategy.Untag(actor, wasTaggedByStrategy);
            }

            // Returning true lets the calling strategy add the actor to its targets.
            _message.Send(strategy.plateType, true, actor);
            return true;
        }

        private void OnUntagged(DestructibleActor actor, TaggingStrategy strategy)
        {
            // Untagging an actor that fails VerifyActor sends no message.
            if (!VerifyActor(actor))
            {
                return;
            }
            _message.Send(strategy.plateType, false, actor);
        }
        #endregion
    }
}
