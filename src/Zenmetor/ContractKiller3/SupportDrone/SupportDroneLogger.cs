/*
 * Singleton logger for support-drone code, registered under its own logger name when it is
 * constructed.
 */
using static Zenmetor.ContractKiller3.Message;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    public class SupportDroneLogger : LoggerSingleton<SupportDroneLogger>
    {
        public SupportDroneLogger()
        {
            SetLoggerName("AppLogger.SupportDroneLogger");
        }
    }
}
