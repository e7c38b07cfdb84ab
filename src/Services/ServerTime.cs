/*
 * Tracks server-based UTC time. UpdateServerTime takes a server timestamp and marks it valid.
 * UtcNow advances by each frame's real-time delta. ApproximatelyUtcNow extrapolates from the local
 * clock elapsed since the last stamp. When the offline proxy flag is set, device time is returned.
 */
using System;
using Zenmetor.ContractKiller3;
using UnityEngine;


namespace Services
{
    public class ServerTime : Service
    {
        /// <summary>
        /// Holds default(DateTime) until the first UpdateServerTime call; after that, Update moves
        /// it forward.
        /// </summary>
        private DateTime _utcNow;
        /// <summary>
        /// Seeded with device time, so before any server update the approximation is simply device
        /// UTC.
        /// </summary>
        private DateTime _lastResponsedUTCNow = DateTime.UtcNow;
        private DateTime _lastResponsedLocalTime = DateTime.Now;


        public DateTime UtcNow
        {
            get
            {
                if (Env.flags.Has(EnvFlags.UsesOfflineProxy))
                {
                    return DateTime.UtcNow;
                }
                return _utcNow;
            }
        }

        public DateTime ApproximatelyUtcNow
        {
            get
            {
                if (Env.flags.Has(EnvFlags.UsesOfflineProxy))
                {
                    return DateTime.UtcNow;
                }

                return _lastResponsedUTCNow + (DateTime.Now - _lastResponsedLocalTime);
            }
        }

        /// <summary>
        /// Falls back to local device time until a valid server time has been received.
        /// </summary>
        public DateTime UnreliableNow
        {
            get
            {
                if (Env.flags.Has(EnvFlags.UsesOfflineProxy) || !HasValidServerTime)
                {
                    return DateTime.Now;
                }
                return (_lastResponsedUTCNow + (DateTime.Now - _lastResponsedLocalTime)).ToLocalTime();
            }
        }

        public bool HasValidServerTime
        {
            get
            {
                return Env.flags.Has(EnvFlags.HasValidServerTime);
            }
        }


        public void UpdateServerTime(DateTime serverTime)
        {
            _utcNow = serverTime;
            _lastResponsedUTCNow = serverTime;
            _lastResponsedLocalTime = DateTime.Now;
            Env.flags.Set(EnvFlags.HasValidServerTime);
        }

        public override void Update()
        {
            base.Update();
            // Frame delta applied at tick precision.
            long ticks = (long)Math.Round((double)Env.realTime.Delta * TimeSpan.TicksPerSecond);
            // Example: a Delta of 0.016 seconds adds 160,000 ticks.
            _utcNow = _utcNow.AddTicks(ticks);
        }
    }
}
