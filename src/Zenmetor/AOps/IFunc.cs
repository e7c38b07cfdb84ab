namespace Zenmetor.AOps
{
    /// <summary>
    /// An operation that ends with a result; read result once isFinished is set and exception is
    /// null.
    /// </summary>
    public interface IFunc<TResult> : IOperation, IResult<TResult>
    {
    }

    public interface IFunc<TProgress, TResult> : IAction<TProgress>, IFunc<TResult>
    {
    }
}
