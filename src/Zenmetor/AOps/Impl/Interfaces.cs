/*
 * Exposes the parts of a composed operation: the two operations of a combined one, or the array of
 * joined operations.
 */
namespace Zenmetor.AOps.Impl
{
    public interface ICombinedOperationInternal<TFirstOperation, TSecondOperation>
      :
      IOperation
      where
      TFirstOperation : IOperation
      where
      TSecondOperation : IOperation
    {
        TFirstOperation firstOperation { get; }
        TSecondOperation secondOperation { get; }
    }

    public interface IJoinedOperationInternal<TOperation> : IOperation
    {
        TOperation[] operations { get; }
    }
}
