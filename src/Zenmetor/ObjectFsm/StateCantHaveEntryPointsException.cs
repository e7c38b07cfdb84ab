/*
 * Thrown when a plain state is entered with an entry point; its OnEnter has already run.
 */
using System;

namespace Zenmetor.ObjectFsm
{
        public class StateCantHaveEntryPointsException : Exception
        {
        }
}
