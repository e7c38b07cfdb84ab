namespace Zenmetor.SystemUtils
{
    /// <summary>
    /// Handed to a coroutine when it starts; setting cancelled tells it to end without acting.
    /// </summary>
    public class CoroutineCancelGuard
    {
        public bool cancelled;
    }
}
