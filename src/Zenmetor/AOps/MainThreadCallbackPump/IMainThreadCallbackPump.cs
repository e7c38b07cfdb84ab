/*
 * Contract that takes a callback to be run on the main thread.
 */
using System;

namespace Zenmetor.AOps.MainThreadCallbackPump
{
    public interface IMainThreadCallbackPump
    {
        void CallOnMainThread(Action callback);
    }
}
