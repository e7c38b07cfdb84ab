/*
 * Thrown when Fsm is configured after its first runtime call.
 */
using System;

namespace Zenmetor.ObjectFsm
{
    public class FsmAlreadyRunningException : Exception
    {
    }
}
