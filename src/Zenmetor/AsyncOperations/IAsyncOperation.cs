/*
 * An asynchronous operation contract that exposes an IEnumerator for stepping it, along with a
 * finished flag, cancellation and an exception. Derived interfaces add progress, a result, or
 * both.
 */
using System;
using System.Collections;

namespace Zenmetor.AsyncOperations
{
    public interface IAsyncOperation
    {
        bool isFinished { get; }
        void Cancel();

        IEnumerator GetEnumerator();
        Exception exception { get;}
    }

    public interface IAsyncAction<OperationProgress>
        : IAsyncOperation
    {
        OperationProgress progress { get; }
    }

    public interface IAsyncFunc<OperationResult>
        : IAsyncOperation
    {
        OperationResult result { get; }
    }

    public interface IAsyncFunc<OperationProgress, OperationResult>
        : IAsyncOperation
    {
        OperationProgress progress { get; }
        OperationResult result { get; }
    }
}
