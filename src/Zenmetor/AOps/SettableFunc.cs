using System;

namespace Zenmetor.AOps
{
    /// <summary>
    /// A func that the code which made it finishes, with a result or an exception.
    /// </summary>
    internal class SettableFunc<TResult> : OperationBase.FuncBase<TResult>
    {
        public void Succeed(TResult result)
        {
            FinishWithResult(result);
        }

        public void Fail(Exception exception)
        {
            FinishWithException(exception);
        }
    }
}
