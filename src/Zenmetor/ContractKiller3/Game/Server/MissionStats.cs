/*
 * Counts enemy kills by class during a mission. OnDied routes an enemy class string to one of nine
 * counters, TotalKilledAmount adds them all, and Clear zeroes them so the object can be reused.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class MissionStats
    {
        public int armored = 0;
        public int mercs = 0;
        public int recruits = 0;
        public int juggers = 0;
        public int snipers = 0;
        public int rocketeers = 0;
        public int sentry_guns = 0;
		public int bosses = 0;
        public int drones = 0;

        public void OnDied(InternedString enemyClass)
        {
            // Matches the interned string's raw value. Unlisted classes fall through uncounted.
            // The two sentry gun variants share one counter, and so do the two armored variants.
            switch (enemyClass._value)
            {
                case "sentry_gun":
                case "sentry_gun_rt":
                    ++sentry_guns;
                    break;

				case "boss":
					++bosses;
					break;
					
                case "recruit":
                    ++recruits;
                    break;

                case "armored_sg":
                case "armored_mg":
                    ++armored;
                    break;

                case "mercenary":
                    ++mercs;
                    break;

                case "sniper":
                    ++snipers;
                    break;

                case "rocket_elite":
                    ++rocketeers;
                    break;

                case "juggernaut":
                    ++juggers;
                    break;

                case "drone":
                    ++drones;
                    break;
            }
        }

		public int TotalKilledAmount()
		{
			// Equals the number of recognised OnDied calls since the last Clear, provided the
			// fields were not written directly.
			return armored + mercs + recruits + juggers + snipers + rocketeers + sentry_guns + drones + bosses;
		}

        public void Clear()
        {
            armored = 0;
            mercs = 0;
            recruits = 0;
            juggers = 0;
            snipers = 0;
            rocketeers = 0;
            sentry_guns = 0;
			bosses = 0;
            drones = 0;
        }
    }
}
