/*
 * Holds a Text string and a logger named after the class; performing it does nothing.
 */
using System;
namespace SS
{
	public class Action_Log : Action
	{
		public class Logger : LoggerSingleton<Action_Log.Logger>
		{
			public Logger()
			{
				LoggerSingleton<Action_Log.Logger>.SetLoggerName("SS.Action_Log");
			}
		}
		public string Text;
		public override void Perform()
		{
		}
	}
}
