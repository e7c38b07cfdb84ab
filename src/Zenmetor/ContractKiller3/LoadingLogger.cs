/*
 * Loading logger singleton. A nested Logger sets the logger name App.Loading, and the static Info
 * and Warn methods each read the real time since startup and format it into a prefix string.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class LoadingLogger : LoggerSingleton<LoadingLogger> {
		private class Logger : LoggerSingleton<LoadingLogger> {
			public Logger() {
				SetLoggerName("App.Loading");
			}
		}

		public static void Info( string text ) {
			float t = Time.realtimeSinceStartup;
			string realTimeString = "(***) Time since startup: "+t.ToString() + " ";
		}

		public static void Warn( string text ) {
			float t = Time.realtimeSinceStartup;
			string realTimeString = "(***) Time since startup: "+t.ToString() + " ";
		}
	}
}
