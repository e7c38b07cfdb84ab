/*
 * Singleton logger for sentry gun code; its constructor sets the logger name.
 */
namespace Zenmetor.ContractKiller3.SentryGun
{
	public class SentryGunLogger : LoggerSingleton<SentryGunLogger>
	{
		public SentryGunLogger()
		{
			SetLoggerName("AppLogger.SentryGunLogger");
		}
	}
}
