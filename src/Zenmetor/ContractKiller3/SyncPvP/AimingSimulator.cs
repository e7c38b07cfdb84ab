using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    /// <summary>
    /// Moves a bot's aim from where it points now to a point over a time, one step each Update,
    /// and reports the arrival. A new AimTo replaces the aim in progress.
    /// </summary>
    public class AimingSimulator
    {
        private readonly IAiming _aiming;
        private Vector3 _from;
        private Vector3 _to;
        private float _time;
        private float _elapsed;
        private System.Action _onDone;
        private bool _moving;

        public AimingSimulator(IAiming aiming)
        {
            _aiming = aiming;
        }

        public void AimTo(Vector3 point, AimByTime mode, System.Action onDone)
        {
            _from = _aiming.GetAim();
            _to = point;
            _time = mode.time;
            _elapsed = 0;
            _onDone = onDone;
            _moving = true;
        }

        public void Update(float deltaTime)
        {
            if (!_moving)
                return;

            _elapsed += deltaTime;
            var t = _time > 0 ? Mathf.Clamp01(_elapsed / _time) : 1f;
            _aiming.AimTo(Vector3.Lerp(_from, _to, t));
            if (t < 1f)
                return;

            // Cleared first: the handler may start the next aim.
            _moving = false;
            var onDone = _onDone;
            _onDone = null;
            if (onDone != null) onDone();
        }
    }
}
