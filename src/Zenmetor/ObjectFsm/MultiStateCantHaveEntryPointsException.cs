/*
 * Thrown by MultiState.Enter when given a non-null entry point.
 */
using System;

namespace Zenmetor.ObjectFsm
{
        public class MultiStateCantHaveEntryPointsException : Exception
        {
        }
}
