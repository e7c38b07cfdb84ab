/*
 * Counts elapsed milliseconds and reports once per period when polled.
 */
namespace Zenmetor.ContractKiller3
{
    public class Timer
    {
        public Timer(float periodMs)
        {
            this.periodMs = periodMs;
        }

        public void Tick(float deltaTimeMs)
        {
            timer += deltaTimeMs;
        }

        /// <summary>
        /// Resets to zero rather than subtracting one period. With a period of 100, ticks of 60 and
        /// 60 report once and drop the extra 20.
        /// </summary>
        public bool Check()
        {
            if (timer >= periodMs)
            {
                timer = 0;
                return true;
            }
            return false;
        }

        //Data
        private float periodMs;
        private float timer;
    }
}
