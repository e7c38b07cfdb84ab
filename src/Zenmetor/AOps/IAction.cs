namespace Zenmetor.AOps
{
    /// <summary>
    /// An operation that reports progress while it runs.
    /// </summary>
    public interface IAction<TProgress> : IOperation, IProgress<TProgress>
    {
    }
}
