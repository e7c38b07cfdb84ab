using System;

namespace Zenmetor.AOps
{
    /// <summary>
    /// Operations made from values and delegates that are finished when they are made.
    /// </summary>
    public static class Operation
    {
        /// <summary>
        /// A finished operation: a success when exception is null, else a failure with it.
        /// </summary>
        public static IOperation ConstantOperation(Exception exception)
        {
            return ConstantFunc<object>(null, exception);
        }

        public static IFunc<TResult> ConstantFunc<TResult>(TResult result)
        {
            return ConstantFunc(result, null);
        }

        public static IFunc<TResult> ConstantFunc<TResult>(TResult result, Exception exception)
        {
            var func = new SettableFunc<TResult>();
            if (exception != null)
            {
                func.Fail(exception);
            }
            else
            {
                func.Succeed(result);
            }
            return func;
        }

        /// <summary>
        /// Runs the action now; the operation ends with the exception it threw, if any.
        /// </summary>
        public static IOperation FromAction(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                return ConstantOperation(e);
            }
            return ConstantOperation(null);
        }
    }
}
