/*
 * Presents an AI unit as the remote player's avatar in sync PvP. Awake wires the aiming component
 * to the weapon muzzle as its correction source and subscribes to damage messages; OnDestroy
 * removes the subscription. Init sets both total and current health to the given maximum and sets
 * the first aim point. AimTo passes later targets to the aiming component and keeps the last one
 * for GetAim. Fire and FireAndReload both make a straight shot and differ only in the animation
 * played.
 */
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    [RequireComponent(typeof(BaseAIUnit))]
    [RequireComponent(typeof(RemoteSyncPvPAnimator))]
    [RequireComponent(typeof(RemoteSyncPvPPlayerAiming))]
    public class RemoteSyncPvPPlayer : MonoBehaviour, Message.ISubscriber, MessageUnitDamaged.ISubscriber, IAiming, IRemoteSyncPvPPlayer
    {
        private BaseAIUnit _unit;
        private Vector3 _lastTarget;
        private IRemoteSyncPvPAnimator _modelAnimator;
        private RemoteSyncPvPPlayerAiming _aiming;

        private void Awake()
        {
            _unit = GetComponent<BaseAIUnit>();
            _modelAnimator = GetComponent<RemoteSyncPvPAnimator>();
            _aiming = GetComponent<RemoteSyncPvPPlayerAiming>();
            // The muzzle must exist when Awake runs, because the aiming corrections measure from
            // it every LateUpdate.
            _aiming.InitAimingSource(_unit.weapon.muzzle);

            GameMessenger.Get<MessageUnitDamaged>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessageUnitDamaged>().Unsubscribe(this);
        }

        public void Init(float maxHealth, Vector3 aimPoint)
        {
            _unit.destructible.totalHP = maxHealth;
            _unit.destructible.hp = maxHealth;
            _aiming.AimTo(aimPoint);
            _lastTarget = aimPoint;

            GameMessenger.Get<MessageUnitHealthChanged>().Send(_unit);
        }

        #region IAiming

        public void AimTo(Vector3 target)
        {
            _aiming.AimTo(target);
            _lastTarget = target;
        }

        public void TeleportTo(Vector3 position, Quaternion rotation)
        {
            _unit.transform.position = position;
            _unit.transform.rotation = rotation;
        }

        public Vector3 GetAim()
        {
            return _lastTarget;
        }

        #endregion

        #region IRemoteSyncPvPPlayer

        public void Fire()
        {
            _unit.weapon.MakeStraightShot(0);
            _modelAnimator.ShotAndBolt();
        }

        public void FireAndReload()
        {
            _unit.weapon.MakeStraightShot(0);
            _modelAnimator.ShotAndReload();
        }

        public void SetHealth(float amount)
        {
            _unit.destructible.hp = amount;
            GameMessenger.Get<MessageUnitHealthChanged>().Send(_unit);
        }

        public void Die()
        {
            _unit.destructible.DieApply();
        }

        #endregion

        public void OnUnitDamaged(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            // The message reaches this subscriber for any unit, so only hits on this unit play the
            // wound animation.
            if (unit == _unit)
            {
                _modelAnimator.Wound();
            }
        }
    }
}
