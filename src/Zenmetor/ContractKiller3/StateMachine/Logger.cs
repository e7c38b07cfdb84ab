/*
 * Logger singleton named AppLogger.AI_StateMachine for code in this namespace.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine {
    public class Logger : LoggerSingleton<Logger> {
        public Logger() {
            SetLoggerName("AppLogger.AI_StateMachine");
        }
    }
}
