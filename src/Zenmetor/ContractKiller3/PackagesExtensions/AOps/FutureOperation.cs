using System;
using Zenmetor.AOps;

namespace Zenmetor.ContractKiller3.PackagesExtensions.AOps
{
    /// <summary>
    /// An operation that whoever holds it finishes, when what it waits for has happened.
    /// </summary>
    public class FutureOperation : OperationBase
    {
        public void Finish()
        {
            FinishOperation(null);
        }

        public void Finish(Exception exception)
        {
            FinishOperation(exception);
        }
    }
}
