/*
 * Performs one rocket attack from the current firing node as a chain of callbacks. Activate takes
 * a random shooting pose aimed at the player's last cover position. When the pose is ready, that
 * position is read again, aiming is announced, and a random aiming time is awaited. The rocket
 * then goes to the stored position at full damage, and ShootingSequenceFinished follows half a
 * second later. Deactivate stops pending waits, sends a matching aiming-finished message if aiming
 * was cut short, and returns the ticket once.
 */
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    public class War_RocketeerShootingSequence : BaseSubstate, IStateImplementation
    {
        private AIRpgWeapon _weapon;
        private ITicket _ticket;
        private Vector3 _lastPlayerCoverPosition;
        private bool _aiming;

        public War_RocketeerShootingSequence(IAIControllable me, ITicket ticket) : base(me)
        {
            // Throws unless the weapon is an AIRpgWeapon; a null weapon is reported as "<null>".
            if (!(me.weapon is AIRpgWeapon))
                throw new System.ArgumentException(string.Format("Weapon must be a {0} but it is a {1}.", typeof(AIRpgWeapon).Name, me.weapon == null ? "<null>" : me.weapon.GetType().Name));
            _weapon = me.weapon as AIRpgWeapon;
            _ticket = ticket;
        }

        public void Activate()
        {
            // The targeter lambda reads this field, so refreshing it in OnTookShootingPose also
            // moves the aim point.
            _lastPlayerCoverPosition = me.lastPlayerCoverPosition;
            me.model.ToShooting(SelectRandomShootingPose(), () => _lastPlayerCoverPosition, OnTookShootingPose);
        }

        private void OnTookShootingPose(IHumanoidShootingModel obj)
        {
            _lastPlayerCoverPosition = me.lastPlayerCoverPosition;
            GameMessenger.Get<MessageRocketeerAimingStarted>().Send(me, _lastPlayerCoverPosition, _weapon.modified);
            // Set so that Deactivate knows whether an aiming-started message still needs its
            // finished counterpart.
            _aiming = true;
            me.runner.StartCoroutine(CoroutineUtils.WaitFor(Random.Range(me.settings.shooting_session_min_aiming_time, me.settings.shooting_session_max_aiming_time), OnAimingComplete));
        }

        private void OnAimingComplete()
        {
            GameMessenger.Get<MessageRocketeerAimingFinished>().Send(me, _weapon.modified);
            _aiming = false;
            // Fires at the position stored when aiming began, not at the player's current
            // position.
            _weapon.MakeShotToTarget(_lastPlayerCoverPosition, 1f);
            me.runner.StartCoroutine(CoroutineUtils.WaitFor(0.5f, WeAreDoneHere));
        }

        private void WeAreDoneHere()
        {
            me.messaging.TriggerEvent(ShootingSequenceFinished.Instance);
        }

        public void Deactivate()
        {
            me.runner.StopAllCoroutines();
            if(_aiming)
            {
                GameMessenger.Get<MessageRocketeerAimingFinished>().Send(me, _weapon.modified);
            }
            if (_ticket != null)
            {
                _ticket.Return();
                // Cleared so that a second Deactivate does not return the same ticket again.
                _ticket = null;
            }
        }

        private ShootingPoses SelectRandomShootingPose()
        {
            // Assumes the current node is an EnemyFiringNode with at least one supported shooting
            // pose.
            var supportedPoses = (me.placingBehaviour.CurrentNode as EnemyFiringNode).ShootingPosesSupported;
            var selectedPose = supportedPoses[Random.Range(0, supportedPoses.Length)];
            return selectedPose;
        }
    }
}
