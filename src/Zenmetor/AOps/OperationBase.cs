/*
 * Keeps the finish state that operations share. Finishing happens once, storing the exception
 * (null for success) and raising finished. Cancel routes to an overridable cancellation that by
 * default finishes with OperationCanceledException.
 */
using System;

namespace Zenmetor.AOps
{
    /// <summary>
    /// Common state of an operation: it finishes once, with or without an exception, and raises
    /// finished then. Subclasses finish it and say how they cancel.
    /// </summary>
    public abstract class OperationBase : IOperation
    {
        private Action _finished;
        private bool _isFinished;
        private Exception _exception;

        public event Action finished
        {
            add { _finished += value; }
            remove { _finished -= value; }
        }

        public bool isFinished
        {
            get { return _isFinished; }
        }

        public Exception exception
        {
            get { return _exception; }
        }

        public void Cancel()
        {
            // Cancelling a finished operation does nothing.
            if (!_isFinished)
            {
                CancelImplementation();
            }
        }

        protected virtual void CancelImplementation()
        {
            FinishWithException(new OperationCanceledException());
        }

        protected void FinishWithException(Exception exception)
        {
            FinishOperation(exception);
        }

        protected void FinishOperation(Exception exception)
        {
            // Later finishes are ignored, so the first exception or result stays.
            if (_isFinished)
            {
                return;
            }
            _isFinished = true;
            _exception = exception;
            var handler = _finished;
            // Handlers are cleared before they run, so each runs at most once and is released.
            // finished is raised only here, so code that subscribes later must check isFinished
            // first.
            _finished = null;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// An operation that ends with a result.
        /// </summary>
        public abstract class FuncBase<TResult> : OperationBase, IFunc<TResult>
        {
            private TResult _result;

            public TResult result
            {
                get { return _result; }
            }

            protected void FinishWithResult(TResult result)
            {
                if (isFinished)
                {
                    return;
                }
                // The result is set before FinishOperation raises finished, so handlers can read
                // it. After a failure it stays default.
                _result = result;
                FinishOperation(null);
            }
        }
    }
}
