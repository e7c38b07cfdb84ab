namespace Zenmetor.ContractKiller3.TestingAutomation
{
	/// <summary>
	/// Singleton for logging the automation process.
	/// </summary>
	public class BotLogger : LoggerSingleton<BotLogger>
	{
		/// <summary>
		/// Sets the name that labels every message this logger records.
		/// </summary>
		public BotLogger()
		{
			SetLoggerName("BotLogger");
		}
	}
}
