using System;
using Zenmetor.AOps;

namespace Zenmetor.ContractKiller3.PackagesExtensions.AOps
{
    /// <summary>
    /// A func that whoever holds it finishes, with the result or the exception that came.
    /// </summary>
    public class FutureFunc<TResult> : OperationBase.FuncBase<TResult>
    {
        public void Finish(TResult result)
        {
            FinishWithResult(result);
        }

        public void Finish(Exception exception)
        {
            FinishWithException(exception);
        }
    }
}
