namespace Zenmetor.ObjectFsm
{
    /// <summary>
    /// Typed machine, both configurable and runnable.
    /// </summary>
    public interface IFsm<TState> : IFsmControl<TState>, IFsmFluid<TState>
    {
    }
}
