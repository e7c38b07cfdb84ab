/*
 * Runs a unit that mirrors another player from received sync events. SyncingState builds one
 * substate, Syncing_Default, and no transitions. On activation the substate puts the model into a
 * standing shooting pose whose aim comes from the last SyncAimEvent. Fire, health and reload
 * events then drive the weapon and health directly. Deactivate stops every coroutine on the
 * runner, including a pending reload finish.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.AI.Humanoid;
using SyncAimEvent = Zenmetor.ContractKiller3.SyncPvP.SyncAimEvent;
using SyncFireEvent = Zenmetor.ContractKiller3.SyncPvP.SyncFireEvent;
using SyncHealthEvent = Zenmetor.ContractKiller3.SyncPvP.SyncHealthEvent;
using SyncReloadEvent = Zenmetor.ContractKiller3.SyncPvP.SyncReloadEvent;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    public class Syncing_Default : BaseSubstate, IStateImplementation
    {
        private Vector3 _lastSyncedAiming;

        public Syncing_Default(IAIControllable me) : base(me)
        {
        }

        public void Activate()
        {
            if (me.model != null)
            {
                // Seeds the aim along the model's current direction, so the pose has a target
                // before any aim event arrives; a null model skips both the seed and the pose.
                _lastSyncedAiming = me.model.position + me.model.direction;
                BeginTargeting();
            }
        }

        private void BeginTargeting()
        {
            // SyncTargeting goes in as a delegate, so each call reads the current
            // _lastSyncedAiming rather than the value held at activation.
            me.model.ToShooting(ShootingPoses.OpenSpaceStanding, SyncTargeting, idleModel => {});
        }

        private Vector3 SyncTargeting()
        {
            return _lastSyncedAiming;
        }

        public override void OnEvent(object evt)
        {
            base.OnEvent(evt);
            
            if (evt is SyncAimEvent)
            {
                _lastSyncedAiming = (evt as SyncAimEvent).target;
            }
            if (evt is SyncFireEvent)
            {
                me.weapon.MakeStraightShot(0);
            }
            if (evt is SyncHealthEvent)
            {
                me.destructible.hp = (evt as SyncHealthEvent).hp;
                GameMessenger.Get<MessageUnitHealthChanged>().Send(me.unit);
            }
            if (evt is SyncReloadEvent)
            {
                me.weapon.StartReloading();
                // The reload finishes 2 seconds later on a coroutine of the runner, and Deactivate
                // cancels it.
                me.runner.StartCoroutine(CoroutineUtils.WaitFor(2.0f, () => me.weapon.FinishReloading()));
           }
        }

        public void Deactivate()
        {
            me.runner.StopAllCoroutines();
        }
    }

    internal class SyncingState : BaseState
    {
        private IStateHandle _defaultState;
        private IStateHandle _moveState;

        public SyncingState(IAIControllable me) : base(me)
        {
        }

        public override IStateHandle ConstructStatesAndReturnInitial(Func<IStateImplementation, IStateHandle> statesCreator)
        {
            _defaultState = statesCreator(new Syncing_Default(me));
            return _defaultState;
        }

        public override IEnumerable<ITransition> ConstructTransitions()
        {
            yield break;
        }
    }
}
