using System;

namespace Zenmetor.AOps
{
    /// <summary>
    /// Work hung on an operation's end. Do runs only after a success, Finally after any end; both
    /// run at once on an operation that has already finished, and hand the operation back.
    /// </summary>
    public static class Transformation
    {
        public static TOperation Do<TOperation>(this TOperation operation, Action<TOperation> action)
            where TOperation : IOperation
        {
            WhenFinished(operation, () =>
            {
                if (operation.exception == null)
                {
                    action(operation);
                }
            });
            return operation;
        }

        public static TOperation Finally<TOperation>(this TOperation operation, Action<TOperation> action)
            where TOperation : IOperation
        {
            WhenFinished(operation, () => action(operation));
            return operation;
        }

        /// <summary>
        /// A func that ends with the operation: with its exception, or with the result that
        /// resultFunc makes from it.
        /// </summary>
        public static IFunc<TResult> ToFunc<TResult, TOperation>(this TOperation operation, Func<TOperation, TResult> resultFunc)
            where TOperation : IOperation
        {
            var func = new SettableFunc<TResult>();
            WhenFinished(operation, () =>
            {
                if (operation.exception != null)
                {
                    func.Fail(operation.exception);
                    return;
                }
                TResult result;
                try
                {
                    result = resultFunc(operation);
                }
                catch (Exception e)
                {
                    func.Fail(e);
                    return;
                }
                func.Succeed(result);
            });
            return func;
        }

        internal static void WhenFinished(IOperation operation, Action action)
        {
            if (operation.isFinished)
            {
                action();
            }
            else
            {
                operation.finished += action;
            }
        }
    }
}
