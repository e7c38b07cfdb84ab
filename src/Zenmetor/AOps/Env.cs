using Zenmetor.AOps.Coroutines;
using Zenmetor.AOps.MainThreadCallbackPump;

namespace Zenmetor.AOps
{
    /// <summary>
    /// What the operations that work off the main thread need: a coroutine starter and the pump
    /// that brings their callbacks back to the main thread. The program sets both when it starts.
    /// </summary>
    public static class Env
    {
        public static CoroutineStarter coroutineStarter;
        public static IMainThreadCallbackPump callbackPump;
    }
}
