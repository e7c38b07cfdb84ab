/*
 * Feeds the kill-info HUD from damage and death messages. A critical hit from any attacker queues
 * the critical text. A kill by a player-owned weapon can queue a headshot text, when a player
 * weapon hit the head hitable, and a multi-kill text, when kills cluster in time. Multi-kill
 * detection keeps the times of the latest kills in a small queue and compares the oldest with the
 * newest.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public class HUDKillInfo : HUDInfo<HUDKillInfoMessage>,
        MessageUnitReadyToDie.ISubscriber, MessageUnitDamaged.ISubscriber
    {
        private const float MULTIPLE_MULTI_KILLS_MINIMUM_INTERVAL = 0.5f;

        private int _multikillEnemiesCount;
        private float _multikillTimeInterval;
        private float _lastMultiKillTime;
        private readonly Queue<float> _killTimeQueue = new Queue<float>(8);

        #region MessageUnitDamaged.ISubscriber

        public void OnUnitDamaged(Unit unit, Destructible.IWeapon weapon, Destructible.DamageDescription damage,
            Destructible.Hitable hitable)
        {
            if (damage.critical) AddMessage(Localization.Strings.GetString("LID_CRITICAL"));
        }

        #endregion

        #region MessageUnitReadyToDie.ISubscriber

        public void OnUnitReadyToDie(Unit unit, Destructible.IWeapon weapon, Destructible.DamageDescription damage,
            Destructible.Hitable hitable)
        {
            if (!(weapon.owner is PlayerUnit)) return;
            if (IsHeadshot(hitable, weapon)) AddMessage(Localization.Strings.GetString("LID_HEADSHOT"));
            if (CheckMultiKill(Time.time)) AddMessage(Localization.Strings.GetString("LID_MULTI_KILL"));
        }

        #endregion

        #region private methods

        private bool IsHeadshot(Destructible.Hitable hitable, Destructible.IWeapon weapon)
        {
            // A hit counts as a headshot only if the hit part is exactly the AI's HeadHitable.
            // Hits on any other kind of destructible never count.
            if (hitable == null || !(hitable.destructible is AIDestructible)) return false;

            return weapon is PlayerWeapon && (hitable.destructible as AIDestructible).HeadHitable == hitable;
        }

        private bool CheckMultiKill(float time)
        {
            // Within 0.5 s of a reported multi-kill, kills are not recorded at all, so one burst
            // cannot report twice.
            if (time - _lastMultiKillTime < MULTIPLE_MULTI_KILLS_MINIMUM_INTERVAL)
                return false;

            _killTimeQueue.Enqueue(time);
            // The queue keeps only the latest _multikillEnemiesCount kill times.
            while (_killTimeQueue.Count > _multikillEnemiesCount)
                _killTimeQueue.Dequeue();

            // Take the values set in Awake, 2 kills within 0.1 s. Kills at 3.00 and 3.08 report,
            // because 3.08 - 3.00 < 0.1. A further kill at 3.12 is then skipped by the 0.5 s rule.
            // Kills at 3.00 and 3.15 do not report.
            if (_killTimeQueue.Count == _multikillEnemiesCount &&
                time - _killTimeQueue.Peek() < _multikillTimeInterval)
            {
                _lastMultiKillTime = time;
                return true;
            }

            return false;
        }

        #endregion

        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();

            // These thresholds are fixed in code, and the fields are private and not serialized.
            _multikillEnemiesCount = 2;
            _multikillTimeInterval = 0.1f;

            GameMessenger.Get<MessageUnitReadyToDie>().Subscribe(this);
            GameMessenger.Get<MessageUnitDamaged>().Subscribe(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            GameMessenger.UnsubscribeFromAll(this);
        }

        #endregion
    }
}
