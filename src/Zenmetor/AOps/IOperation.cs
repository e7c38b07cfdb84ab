/*
 * Defines the asynchronous operation contracts: a base operation that can finish, report an
 * exception and be cancelled; progress and result views; and fluent builders for operations
 * combined from two, chained from two or joined from many. The builders narrow the type step by
 * step. WithProgress on a combined or chained operation gives an action, and WithResult on that
 * gives an IFunc with both progress and result. Starting with WithResult and then adding
 * WithProgress reaches the same IFunc type. The catch interfaces register handlers per exception
 * type with On, and Done returns the resulting operation.
 */
using System;
using Zenmetor.AOps.RefCounter;
using System.Collections.Generic;
using Zenmetor.AOps.Coroutines;

namespace Zenmetor.AOps
{
   /// <summary>
   /// Completion can be observed two ways: by subscribing to finished or by polling isFinished.
   /// </summary>
   public interface IOperation
    {
        event Action finished;
        bool isFinished { get;}

        Exception exception { get; }

        void Cancel();
    }

    public interface IProgress<TProgress>
    {
        TProgress progress { get; }
    }

    public interface IResult<TResult>
    {
        TResult result { get; }
    }

    /// <summary>
    /// Both factories receive the first and second operations, typed by the generic parameters, so
    /// progress or result can be computed from each operation's own state.
    /// </summary>
    public interface ICombinedOperation <
        TFirstOperation,
        TSecondOperation>
        :
        IOperation
        where
        TFirstOperation : IOperation
        where
        TSecondOperation : IOperation
    {
        ICombinedAction<TProgress, TFirstOperation, TSecondOperation> WithProgress<TProgress>(
            Func<TFirstOperation, TSecondOperation, TProgress> calculateProgress);

        ICombinedFunc<TResult, TFirstOperation, TSecondOperation> WithResult<TResult>(
            Func<TFirstOperation, TSecondOperation, TResult> resultFactory);
    }

    /// <summary>
    /// Same shape as the combined operation but a separate type, so combined and chained builders
    /// cannot be mixed.
    /// </summary>
    public interface IChainedOperation <
        TFirstOperation,
        TSecondOperation>
        :
        IOperation
        where
        TFirstOperation : IOperation
        where
        TSecondOperation : IOperation
    {
        IChainedAction<TProgress, TFirstOperation, TSecondOperation> WithProgress<TProgress>(
            Func<TFirstOperation, TSecondOperation, TProgress> progressFactory);

        IChainedFunc<TResult, TFirstOperation, TSecondOperation> WithResult<TResult>(
            Func<TFirstOperation, TSecondOperation, TResult> resultFactory);
    }

    public interface ICombinedAction <
        TProgress,
        TFirstOperation,
        TSecondOperation>
        :
        IOperation,
        IAction<TProgress>
        where
        TFirstOperation : IOperation
        where
        TSecondOperation : IOperation
    {
        IFunc<TProgress, TResult> WithResult<TResult>(
            Func<TFirstOperation, TSecondOperation, TResult> resultFactory);
    }

    public interface ICombinedFunc <
        TResult,
        TFirstOperation,
        TSecondOperation>        
        :
        IOperation,
        IFunc<TResult>
        where
        TFirstOperation : IOperation
        where
        TSecondOperation : IOperation
    {
        IFunc<TProgress, TResult> WithProgress<TProgress>(
            Func<TFirstOperation, TSecondOperation, TProgress> calcProgress);
    }

    public interface IChainedAction <
        TProgress,
        TFirstOperation,
        TSecondOperation>
        :
        IOperation,
        IAction<TProgress>
        where
        TFirstOperation : IOperation
        where
        TSecondOperation : IOperation
    {
        IFunc<TProgress, TResult> WithResult<TResult>(
            Func<TFirstOperation, TSecondOperation, TResult> resultFactory);
    }

    public interface IChainedFunc <
        TResult,
        TFirstOperation,
        TSecondOperation>
        :
        IOperation,
        IFunc<TResult>
        where
        TFirstOperation : IOperation
        where
        TSecondOperation : IOperation
    {
        IFunc<TProgress, TResult> WithProgress<TProgress>(
            Func<TFirstOperation, TSecondOperation, TProgress> progressFactory);
    }

    /// <summary>
    /// The progress and result functions receive all joined operations as one IEnumerable rather
    /// than a fixed pair.
    /// </summary>
    public interface IJoinedOperation
        <
         TOperation
        >
        : 
        IOperation
    where
        TOperation
        : IOperation
    {
        IJoinedAction<TProgress, TOperation> WithProgress < TProgress>(Func<IEnumerable<TOperation>, TProgress> progressFunc);
        IJoinedFunc<TResult, TOperation> WithResult<TResult>(Func<IEnumerable<TOperation>, TResult> resultFunc);
    }

    public interface IJoinedAction <TProgress, TOperation>
        :
        IOperation,
        IAction<TProgress>
        where TOperation : IOperation
    {
        IFunc<TProgress, TResult> WithResult<TResult>(Func<IEnumerable<TOperation>, TResult> resultFunc);
    }

    public interface IJoinedFunc <TResult, TOperation>
        :
        IOperation,
        IFunc<TResult>
        where TOperation : IOperation
    {
        IFunc<TProgress, TResult> WithProgress<TProgress>(Func<IEnumerable<TOperation>, TProgress> progressFunc);
    }

    /// <summary>
    /// On returns the same catch interface so handlers can be chained. One overload turns an
    /// exception into progress, the other into a replacement exception, and Done ends the chain
    /// with an action.
    /// </summary>
    public interface IActionCatch<TProgress>
    {
        IActionCatch<TProgress> On<TException>(Func<TException, TProgress> progressFunc)
            where TException : Exception;

        IActionCatch<TProgress> On<TException>(Func<TException, Exception> rethrow)
            where TException : Exception;

        IAction<TProgress> Done();
    }

    /// <summary>
    /// Like the action catch, but a handler can turn a matched exception into a result value.
    /// </summary>
    public interface IFuncCatch<TResult>
    {
        IFuncCatch<TResult> On<TException>(Func<TException, TResult> resultFunc)
            where TException : Exception;

        IFuncCatch<TResult> On<TException>(Func<TException, Exception> rethrow)
            where TException : Exception;

        IFunc<TResult> Done();
    }

    /// <summary>
    /// Each handler must supply both the progress and the result for the matched exception type.
    /// </summary>
    public interface IFuncCatch<TProgress, TResult>
    {
        IFuncCatch<TProgress, TResult> On<TException>(Func<TException, TProgress> progressFunc, Func<TException, TResult> resultFunc)
            where TException : Exception;

        IFuncCatch<TProgress, TResult> On<TException>(Func<TException, Exception> rethrow)
            where TException : Exception;

        IFunc<TProgress, TResult> Done();
    }

    /// <summary>
    /// The parameterless On lists an exception type with no mapping function, while the other
    /// overload maps it to a new exception; Done returns a plain IOperation.
    /// </summary>
    public interface IOperationCatch
    {
        IOperationCatch On<TException>()
            where TException : Exception;

        IOperationCatch On<TException>(Func<TException, Exception> rethrow)
            where TException : Exception;

        IOperation Done();
    }
}
