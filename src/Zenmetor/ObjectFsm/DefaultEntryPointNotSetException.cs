using System;

namespace Zenmetor.ObjectFsm
{
    /// <summary>
    /// Thrown by Enter with no entry point when no default entry point was set.
    /// </summary>
    public class DefaultEntryPointNotSetException : Exception
    {
    }
}
