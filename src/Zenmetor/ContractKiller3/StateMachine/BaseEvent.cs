namespace Zenmetor.ContractKiller3.StateMachine
{
    /// <summary>
    /// An event that carries nothing: one shared instance of it is triggered each time.
    /// </summary>
    public class BaseEvent<T> where T : new()
    {
        public static readonly T Instance = new T();
    }
}
