/*
 * Test session contract: an instruction with sub-instructions, logging, and Finish with an integer
 * error code.
 */
using System.Collections.Generic;

namespace Zenmetor.TestingAutomation {
    public interface ITestingAutomationSession {
        string Instruction { get; }
        List<string> SubInstructions { get; }
        void Log(string str);
        void Finish(int errorCode);
    }
}
