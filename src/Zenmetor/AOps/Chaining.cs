/*
 * Runs a second operation, made from the first, once the first has succeeded. ChainCore owns the
 * two operations and finishes with the first failure or with the second's outcome.
 * ChainedOperation is a view that finishes with the core and, when given result or progress
 * functions, computes them from both operations. WithProgress and WithResult make further views
 * over the same core, so all views share one chain and cancelling any view cancels it.
 */
using System;

namespace Zenmetor.AOps
{
    /// <summary>
    /// Runs operations one after another: the next one is made from the first once the first has
    /// succeeded, and the chain ends with the next one. A failure of either ends the chain with
    /// that exception.
    /// </summary>
    public static class Chaining
    {
        public static IChainedOperation<TFirstOperation, TSecondOperation> Chain<TFirstOperation, TSecondOperation>(
            this TFirstOperation first, Func<TFirstOperation, TSecondOperation> next)
            where TFirstOperation : IOperation
            where TSecondOperation : IOperation
        {
            // With no progress or result functions, progress reads default and result stays
            // default.
            return new ChainedOperation<object, object, TFirstOperation, TSecondOperation>(new ChainCore<TFirstOperation, TSecondOperation>(first, next), null, null);
        }

        /// <summary>
        /// A chain whose result is the result of the func that the next step makes.
        /// </summary>
        public static IChainedFunc<TResult, TFirstOperation, IFunc<TResult>> ChainWithResult<TResult, TFirstOperation>(
            this TFirstOperation first, Func<TFirstOperation, IFunc<TResult>> next)
            where TFirstOperation : IOperation
        {
            // The result is copied from the second func once the core finishes without an
            // exception.
            return new ChainedOperation<object, TResult, TFirstOperation, IFunc<TResult>>(new ChainCore<TFirstOperation, IFunc<TResult>>(first, next), null, (a, b) => b.result);
        }

        public static IChainedFunc<TResult, TFirstOperation, IFunc<TProgress, TResult>> ChainWithResult<TProgress, TResult, TFirstOperation>(
            this TFirstOperation first, Func<TFirstOperation, IFunc<TProgress, TResult>> next)
            where TFirstOperation : IOperation
        {
            return new ChainedOperation<object, TResult, TFirstOperation, IFunc<TProgress, TResult>>(new ChainCore<TFirstOperation, IFunc<TProgress, TResult>>(first, next), null, (a, b) => b.result);
        }
    }

    /// <summary>
    /// The two operations of a chain: the second is made from the first once the first has
    /// succeeded.
    /// </summary>
    internal class ChainCore<TFirstOperation, TSecondOperation> : OperationBase
        where TFirstOperation : IOperation
        where TSecondOperation : IOperation
    {
        public readonly TFirstOperation first;
        /// <summary>
        /// Stays default until next has returned, so progress functions and CancelImplementation
        /// must allow for that.
        /// </summary>
        public TSecondOperation second;

        public ChainCore(TFirstOperation first, Func<TFirstOperation, TSecondOperation> next)
        {
            this.first = first;
            Transformation.WhenFinished(first, () =>
            {
                // A failed first ends the chain with its exception, and next is never called.
                if (first.exception != null)
                {
                    FinishOperation(first.exception);
                    return;
                }
                try
                {
                    second = next(first);
                }
                catch (Exception e)
                {
                    // An exception from next ends the chain, and second stays unset.
                    FinishOperation(e);
                    return;
                }
                // second.exception is null on success, so the chain then finishes cleanly.
                Transformation.WhenFinished(second, () => FinishOperation(second.exception));
            });
        }

        protected override void CancelImplementation()
        {
            // Cancels whichever operation is current: the second once it exists, otherwise the
            // first.
            if (second != null)
            {
                second.Cancel();
            }
            else
            {
                first.Cancel();
            }
            // FinishOperation keeps only the first finish. If the inner cancel has already
            // finished the chain, its exception stays and this OperationCanceledException is
            // dropped.
            base.CancelImplementation();
        }
    }

    /// <summary>
    /// A view of a chain that ends with it and computes a progress or a result from both of its
    /// operations; WithProgress and WithResult give further views of the same chain.
    /// </summary>
    internal class ChainedOperation<TProgress, TResult, TFirstOperation, TSecondOperation>
        : OperationBase,
        IChainedOperation<TFirstOperation, TSecondOperation>,
        IChainedAction<TProgress, TFirstOperation, TSecondOperation>,
        IChainedFunc<TResult, TFirstOperation, TSecondOperation>,
        IFunc<TProgress, TResult>
        where TFirstOperation : IOperation
        where TSecondOperation : IOperation
    {
        private readonly ChainCore<TFirstOperation, TSecondOperation> _core;
        private readonly Func<TFirstOperation, TSecondOperation, TProgress> _progressFunc;
        private readonly Func<TFirstOperation, TSecondOperation, TResult> _resultFunc;
        private TResult _result;

        public ChainedOperation(ChainCore<TFirstOperation, TSecondOperation> core,
            Func<TFirstOperation, TSecondOperation, TProgress> progressFunc,
            Func<TFirstOperation, TSecondOperation, TResult> resultFunc)
        {
            _core = core;
            _progressFunc = progressFunc;
            _resultFunc = resultFunc;
            Transformation.WhenFinished(core, () =>
            {
                Exception exception = core.exception;
                // The result function runs only after a successful core. If it throws, this view
                // fails with that exception, while the core and other views are unaffected.
                if (exception == null && _resultFunc != null)
                {
                    try
                    {
                        _result = _resultFunc(core.first, core.second);
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }
                }
                FinishOperation(exception);
            });
        }

        public TProgress progress
        {
            // Computed on every read from the live operations, so it can change while the chain
            // runs, and second may still be unset.
            get { return _progressFunc == null ? default(TProgress) : _progressFunc(_core.first, _core.second); }
        }

        public TResult result
        {
            // Default until this view finishes, and stays default when it fails.
            get { return _result; }
        }

        protected override void CancelImplementation()
        {
            // Cancels the shared core, and so every view of it. This view then finishes through
            // its callback on the core rather than through the base.
            _core.Cancel();
        }

        IChainedAction<TNewProgress, TFirstOperation, TSecondOperation> IChainedOperation<TFirstOperation, TSecondOperation>.WithProgress<TNewProgress>(
            Func<TFirstOperation, TSecondOperation, TNewProgress> progressFactory)
        {
            // The new view drops any result function; the IChainedAction WithResult adds one while
            // keeping progress.
            return new ChainedOperation<TNewProgress, object, TFirstOperation, TSecondOperation>(_core, progressFactory, null);
        }

        IChainedFunc<TNewResult, TFirstOperation, TSecondOperation> IChainedOperation<TFirstOperation, TSecondOperation>.WithResult<TNewResult>(
            Func<TFirstOperation, TSecondOperation, TNewResult> resultFactory)
        {
            return new ChainedOperation<object, TNewResult, TFirstOperation, TSecondOperation>(_core, null, resultFactory);
        }

        IFunc<TProgress, TNewResult> IChainedAction<TProgress, TFirstOperation, TSecondOperation>.WithResult<TNewResult>(
            Func<TFirstOperation, TSecondOperation, TNewResult> resultFactory)
        {
            // Keeps this view's progress function and adds the result one.
            return new ChainedOperation<TProgress, TNewResult, TFirstOperation, TSecondOperation>(_core, _progressFunc, resultFactory);
        }

        IFunc<TNewProgress, TResult> IChainedFunc<TResult, TFirstOperation, TSecondOperation>.WithProgress<TNewProgress>(
            Func<TFirstOperation, TSecondOperation, TNewProgress> progressFactory)
        {
            // Keeps this view's result function and swaps in the new progress one.
            return new ChainedOperation<TNewProgress, TResult, TFirstOperation, TSecondOperation>(_core, progressFactory, _resultFunc);
        }
    }
}
