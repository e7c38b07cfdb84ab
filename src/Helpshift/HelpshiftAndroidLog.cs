/*
 * Routes Android-style log levels to Unity's Debug.Log, prefixing each message with the level name
 * and tag joined by "::". For example, i("HS", "ready") logs "Info::HS::ready". Every level,
 * including w and e, uses Debug.Log, and each call returns 0.
 */
using System;

namespace Helpshift
{
    public class HelpshiftAndroidLog
    {
        /// <summary>
        /// The private constructor leaves the static methods as the only way to use the class.
        /// </summary>
        private HelpshiftAndroidLog()
        {
        }

        public static int v(String tag, String log)
        {
            UnityEngine.Debug.Log("Verbose" + "::" + tag + "::" + log);
            return 0;
        }

        public static int d(String tag, String log)
        {
            UnityEngine.Debug.Log("Debug" + "::" + tag + "::" + log);
            return 0;
        }

        public static int i(String tag, String log)
        {
            UnityEngine.Debug.Log("Info" + "::" + tag + "::" + log);
            return 0;
        }

        public static int w(String tag, String log)
        {
            UnityEngine.Debug.Log("Warn" + "::" + tag + "::" + log);
            return 0;
        }

        public static int e(String tag, String log)
        {
            UnityEngine.Debug.Log("Error" + "::" + tag + "::" + log);
            return 0;
        }
    }
}
