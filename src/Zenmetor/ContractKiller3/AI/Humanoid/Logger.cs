/*
 * Logger singleton for the AI humanoid code, registered under its own logger name.
 */
using System.Diagnostics;
using Debug = System.Diagnostics.Debug;
using UnityEngine;
 
namespace Zenmetor.ContractKiller3.AI.Humanoid
{    
	public class Logger : LoggerSingleton<Logger>
	{
        public Logger()
        {
            SetLoggerName( "AppLogger.AI_Humanoid" );
        }
    }
}
