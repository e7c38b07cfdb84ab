/*
 * Keeps the host's record of one player in a sync PvP duel: health, a time-based weapon and a
 * scene tracer. Fire asks the weapon whether a shot is allowed at the given time. If it is, Fire
 * raises fired with the shot origin, the unit direction and whether the clip is now empty.
 * ProcessShot traces an opponent's shot through the scene and applies damage on a hit. It raises
 * opponentFired whether or not the shot hit. Every health write raises healthChanged.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public class HostSyncPvPPlayer : IHostSyncPvPPlayerHealthReaction, IHostSyncPvPPlayerReaction, IHostSyncPvPPlayer
    {
        private readonly ISyncPvpPlayerWeapon _weapon;
        private readonly ISyncPvpSceneTracer _sceneTracer;

        public HostSyncPvPPlayer(float initialHealth, ISyncPvpPlayerWeapon weapon, ISyncPvpSceneTracer sceneTracer)
        {
            _health = initialHealth;
            _weapon = weapon;
            _sceneTracer = sceneTracer;
        }

        #region IHostSyncPvPPlayerHealthReaction

        public event Action healthChanged = delegate { };
        public event Action<bool> died = delegate { };

        #endregion

        #region IHostSyncPvPPlayerReaction

        public event SyncPvpPlayerFiredAction fired = delegate { };
        public event Action opponentFired = delegate { };

        #endregion

        #region IHostSyncPvPPlayer

        private float _health;

        public float health
        {
            get { return _health; }
            set
            {
                _health = value;
                healthChanged();
            }
        }

        public ISyncPvpPlayerWeaponReactions weapon { get { return _weapon; } }

        public void Fire(Vector3 position, Vector3 aimPoint, double time)
        {
            if (_weapon.Fire(time))
            {
                // GetAmmo runs after the shot is counted, so the flag is true when this shot spent
                // the last round.
                fired(position, (aimPoint - position).normalized, _weapon.GetAmmo(time) == 0);
            }
        }

        #endregion

        public void ProcessShot(Vector3 position, Vector3 direction, ISyncPvpPlayerWeaponReactions weapon)
        {
            var shotResult = _sceneTracer.Trace(position, direction);
            if (shotResult != null)
            {
                InflictDamage(weapon.damage, shotResult.isHeadshot);
            }

            opponentFired();
        }

        private void InflictDamage(float weaponDamage, bool isHeadshot)
        {
            // Headshots deal double damage. With damage 30, a headshot at 50 health gives -10,
            // which is clamped to 0 and raises died(true) after healthChanged.
            var damage = isHeadshot ? 2.0f * weaponDamage : weaponDamage;
            var newHealthValue = health - damage;
            if (newHealthValue <= 0)
            {
                health = 0;
                died(isHeadshot);
            }
            else
            {
                health = newHealthValue;
            }
        }

        private class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("Gameplay.SyncPvp.HostSyncPvPPlayer");
            }
        }
    }
}
