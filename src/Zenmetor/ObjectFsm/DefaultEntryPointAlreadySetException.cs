using System;

namespace Zenmetor.ObjectFsm
{
    /// <summary>
    /// Thrown when a default entry point is set a second time.
    /// </summary>
    public class DefaultEntryPointAlreadySetException : Exception
    {
    }
}
