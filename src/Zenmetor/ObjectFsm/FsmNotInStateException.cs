/*
 * Thrown by Exit, Dispatch and GetState when the machine has no current entry.
 */
using System;

namespace Zenmetor.ObjectFsm
{
    public class FsmNotInStateException : Exception
    {
    }
}
