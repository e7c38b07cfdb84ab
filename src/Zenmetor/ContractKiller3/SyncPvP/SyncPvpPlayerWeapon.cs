/*
 * Models a clip-fed weapon purely from shot timestamps. A shot needs a loaded round and a full
 * bolt interval since the last shot, and an empty clip refills once the reload time has passed
 * after the last shot. Reload is applied lazily inside Fire and GetAmmo, so callers must pass
 * non-decreasing times.
 */
using System;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public class SyncPvpPlayerWeapon : ISyncPvpPlayerWeaponReactions, ISyncPvpPlayerWeapon
    {
        private readonly int _clipSize;
        private readonly float _damage;
        private readonly float _reloadTime;
        private readonly float _boltTime;

        private int _ammo;
        private double _lastFireTime;

        public SyncPvpPlayerWeapon(int clipSize, float damage, float reloadTime, float boltTime)
        {
            _clipSize = clipSize;
            _ammo = clipSize;
            _damage = damage;
            // Reload and bolt times are stored 0.1 s shorter, so each check passes 0.1 s before
            // the nominal time; with a bolt time of 1.0, shots 0.9 s apart are allowed.
            _reloadTime = reloadTime - 0.1f;
            _boltTime = boltTime - 0.1f;
        }

        #region ISyncPvpPlayerWeaponReactions

        public int clipSize { get { return _clipSize; } }
        public float damage { get { return _damage; } }

        #endregion

        public bool Fire(double time)
        {
            if (time < _lastFireTime)
            {
                return false;
            }

            ProcessReload(time);

            if (_ammo == 0)
            {
                return false;
            }

            // Because _lastFireTime starts at 0, the first shot also needs a time of at least the
            // adjusted bolt time.
            if (_lastFireTime + _boltTime > time)
            {
                return false;
            }

            _ammo--;
            _lastFireTime = time;
            return true;
        }

        public int GetAmmo(double time)
        {
            if (time < _lastFireTime)
            {
                throw new InvalidOperationException();
            }

            ProcessReload(time);
            return _ammo;
        }

        private void ProcessReload(double time)
        {
            if (_ammo == 0 && _lastFireTime + _reloadTime <= time)
            {
                _ammo = clipSize;
            }
        }
    }
}
