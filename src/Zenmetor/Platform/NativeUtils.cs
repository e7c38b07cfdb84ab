using System;
using System.Diagnostics;

namespace Zenmetor.Platform
{
    /// <summary>
    /// What the device tells of the running game.
    /// </summary>
    public static class NativeUtils
    {
        /// <summary>
        /// The memory the game's process uses now, in bytes (at most int.MaxValue).
        /// </summary>
        public static int GetCurrentMemoryBytes()
        {
            using (var process = Process.GetCurrentProcess())
            {
                return (int)Math.Min(process.WorkingSet64, int.MaxValue);
            }
        }
    }
}
