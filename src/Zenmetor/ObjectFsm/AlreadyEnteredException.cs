using System;

namespace Zenmetor.ObjectFsm
{
    /// <summary>
    /// Thrown by Enter when the machine is already in a state; Exit it first.
    /// </summary>
    public class AlreadyEnteredException : Exception
    {
    }
}
