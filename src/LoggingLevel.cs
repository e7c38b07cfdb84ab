/// <summary>
/// Levels of LoggerSingleton's messages, lowest first.
/// </summary>
public enum LoggingLevel
{
	verbose,
	info,
	warning,
	error,
	fatal
}
