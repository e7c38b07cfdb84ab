using UnityEngine;

/// <summary>
/// A named logger, one per T. T's constructor names it with SetLoggerName; the messages go to the
/// engine's log prefixed with that name, and those below the level set by SetLevel are dropped.
/// </summary>
public class LoggerSingleton<T> where T : new()
{
	private static T _instance;
	private static bool _creating;
	private static string _loggerName = typeof(T).Name;
	private static LoggingLevel _level = LoggingLevel.info;

	public static T Instance
	{
		get
		{
			if (_instance == null && !_creating)
			{
				_creating = true;
				_instance = new T();
				_creating = false;
			}
			return _instance;
		}
	}

	public static void SetLoggerName(string name)
	{
		_loggerName = name;
	}

	public static void SetLevel(LoggingLevel level)
	{
		_level = level;
	}

	public void Info(string format, params object[] args)
	{
		Write(LoggingLevel.info, format, args);
	}

	public void Error(string format, params object[] args)
	{
		Write(LoggingLevel.error, format, args);
	}

	public static void WarnFormat(string format, params object[] args)
	{
		Write(LoggingLevel.warning, format, args);
	}

	public static void ErrorFormat(string format, params object[] args)
	{
		Write(LoggingLevel.error, format, args);
	}

	public static void FatalFormat(string format, params object[] args)
	{
		Write(LoggingLevel.fatal, format, args);
	}

	private static void Write(LoggingLevel level, string format, object[] args)
	{
		// Creating the instance first runs T's constructor, which names the logger.
		var instance = Instance;
		if (level < _level)
		{
			return;
		}

		string message = "[" + _loggerName + "] " + (args == null || args.Length == 0 ? format : string.Format(format, args));
		if (level >= LoggingLevel.error)
		{
			Debug.LogError(message);
		}
		else if (level == LoggingLevel.warning)
		{
			Debug.LogWarning(message);
		}
		else
		{
			Debug.Log(message);
		}
	}
}
