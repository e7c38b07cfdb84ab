/*
 * Builds a handled copy of an operation whose failure is mapped by exception type. Each On call
 * appends a handler to a list, and Done passes the source operation and that list to Handle.
 * Through Transformation.WhenFinished, Handle completes a SettableFunc with one of three things:
 * the source's result, a handler's mapped result or rethrown exception, or the original exception.
 * The progress variant also lets a handler replace the progress the handled func reports.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.AOps
{
    /// <summary>
    /// Handles an operation's failure by the type of its exception: On maps an exception to a
    /// result (the operation then succeeds) or to another exception; Done gives the handled
    /// operation. The first On whose type matches is used; an exception that none matches passes
    /// through.
    /// </summary>
    public static class Catching
    {
        public static IFuncCatch<TResult> Catch<TResult>(this IFunc<TResult> func)
        {
            return new FuncCatch<TResult>(func);
        }

        public static IFuncCatch<TProgress, TResult> Catch<TProgress, TResult>(this IFunc<TProgress, TResult> func)
        {
            return new ProgressFuncCatch<TProgress, TResult>(func);
        }

        public static IOperationCatch Catch(this IOperation operation)
        {
            return new OperationCatch(operation);
        }

        /// <summary>
        /// True means result holds a replacement value; false means rethrown holds the exception to
        /// fail with.
        /// </summary>
        private delegate bool Handler<TResult>(Exception exception, out TResult result, out Exception rethrown);

        private static SettableFunc<TResult> Handle<TResult>(IOperation operation, Func<TResult> result, List<KeyValuePair<Type, Handler<TResult>>> handlers)
        {
            return Handle(operation, result, handlers, new SettableFunc<TResult>());
        }

        private static SettableFunc<TResult> Handle<TResult>(IOperation operation, Func<TResult> result, List<KeyValuePair<Type, Handler<TResult>>> handlers, SettableFunc<TResult> handled)
        {
            Transformation.WhenFinished(operation, () =>
            {
                Exception exception = operation.exception;
                if (exception == null)
                {
                    // result() is read only here, in the callback, not when Done is called.
                    handled.Succeed(result());
                    return;
                }
                foreach (var handler in handlers)
                {
                    // IsInstanceOfType also matches derived types, and the first match wins. With
                    // On<IOException> registered before On<FileNotFoundException>, a
                    // FileNotFoundException goes to the IOException handler.
                    if (!handler.Key.IsInstanceOfType(exception))
                    {
                        continue;
                    }
                    TResult mapped;
                    Exception rethrown;
                    if (handler.Value(exception, out mapped, out rethrown))
                    {
                        handled.Succeed(mapped);
                    }
                    else
                    {
                        handled.Fail(rethrown);
                    }
                    // Only one handler runs for an exception.
                    return;
                }
                // No handler matched, so the original exception passes through unchanged.
                handled.Fail(exception);
            });
            return handled;
        }

        private class FuncCatch<TResult> : IFuncCatch<TResult>
        {
            private readonly IFunc<TResult> _func;
            /// <summary>
            /// Handlers are kept in registration order and shared by reference with Handle.
            /// </summary>
            private readonly List<KeyValuePair<Type, Handler<TResult>>> _handlers = new List<KeyValuePair<Type, Handler<TResult>>>();

            public FuncCatch(IFunc<TResult> func)
            {
                _func = func;
            }

            public IFuncCatch<TResult> On<TException>(Func<TException, TResult> resultFunc) where TException : Exception
            {
                _handlers.Add(new KeyValuePair<Type, Handler<TResult>>(typeof(TException),
                    (Exception e, out TResult result, out Exception rethrown) => { result = resultFunc((TException)e); rethrown = null; return true; }));
                return this;
            }

            public IFuncCatch<TResult> On<TException>(Func<TException, Exception> rethrow) where TException : Exception
            {
                _handlers.Add(new KeyValuePair<Type, Handler<TResult>>(typeof(TException),
                    (Exception e, out TResult result, out Exception rethrown) => { result = default(TResult); rethrown = rethrow((TException)e); return false; }));
                return this;
            }

            public IFunc<TResult> Done()
            {
                // Each Done call makes a new handled func over the same handler list.
                return Handle(_func, () => _func.result, _handlers);
            }
        }

        /// <summary>
        /// The handled func reports the func's progress, and once an exception is mapped, the
        /// progress it was mapped to.
        /// </summary>
        private class ProgressFuncCatch<TProgress, TResult> : IFuncCatch<TProgress, TResult>
        {
            private readonly IFunc<TProgress, TResult> _func;
            private readonly List<KeyValuePair<Type, Handler<TResult>>> _handlers = new List<KeyValuePair<Type, Handler<TResult>>>();
            /// <summary>
            /// Made up front so the handlers can set its progress before Handle completes it.
            /// </summary>
            private readonly SettableProgressFunc<TProgress, TResult> _handled;

            public ProgressFuncCatch(IFunc<TProgress, TResult> func)
            {
                _func = func;
                _handled = new SettableProgressFunc<TProgress, TResult>(func);
            }

            public IFuncCatch<TProgress, TResult> On<TException>(Func<TException, TProgress> progressFunc, Func<TException, TResult> resultFunc) where TException : Exception
            {
                _handlers.Add(new KeyValuePair<Type, Handler<TResult>>(typeof(TException),
                    (Exception e, out TResult result, out Exception rethrown) => { _handled.SetProgress(progressFunc((TException)e)); result = resultFunc((TException)e); rethrown = null; return true; }));
                return this;
            }

            public IFuncCatch<TProgress, TResult> On<TException>(Func<TException, Exception> rethrow) where TException : Exception
            {
                _handlers.Add(new KeyValuePair<Type, Handler<TResult>>(typeof(TException),
                    (Exception e, out TResult result, out Exception rethrown) => { result = default(TResult); rethrown = rethrow((TException)e); return false; }));
                return this;
            }

            public IFunc<TProgress, TResult> Done()
            {
                // Completes the SettableProgressFunc made in the constructor instead of a new one,
                // so every Done call returns the same object.
                Handle(_func, () => _func.result, _handlers, _handled);
                return _handled;
            }
        }

        private class SettableProgressFunc<TProgress, TResult> : SettableFunc<TResult>, IFunc<TProgress, TResult>
        {
            /// <summary>
            /// The source whose progress is reported until a handler overrides it.
            /// </summary>
            private readonly IProgress<TProgress> _source;
            private bool _progressSet;
            private TProgress _progress;

            public SettableProgressFunc(IProgress<TProgress> source)
            {
                _source = source;
            }

            public void SetProgress(TProgress progress)
            {
                _progress = progress;
                _progressSet = true;
            }

            public TProgress progress
            {
                // Once set, the mapped progress is reported from then on; before that, the
                // source's progress is read live.
                get { return _progressSet ? _progress : _source.progress; }
            }
        }

        private class OperationCatch : IOperationCatch
        {
            private readonly IOperation _operation;
            /// <summary>
            /// An operation has no result, so handlers use object and always set it to null.
            /// </summary>
            private readonly List<KeyValuePair<Type, Handler<object>>> _handlers = new List<KeyValuePair<Type, Handler<object>>>();

            public OperationCatch(IOperation operation)
            {
                _operation = operation;
            }

            public IOperationCatch On<TException>() where TException : Exception
            {
                _handlers.Add(new KeyValuePair<Type, Handler<object>>(typeof(TException),
                    (Exception e, out object result, out Exception rethrown) => { result = null; rethrown = null; return true; }));
                return this;
            }

            public IOperationCatch On<TException>(Func<TException, Exception> rethrow) where TException : Exception
            {
                _handlers.Add(new KeyValuePair<Type, Handler<object>>(typeof(TException),
                    (Exception e, out object result, out Exception rethrown) => { result = null; rethrown = rethrow((TException)e); return false; }));
                return this;
            }

            public IOperation Done()
            {
                // The result function returns null because an IOperation has no result.
                return Handle<object>(_operation, () => null, _handlers);
            }
        }
    }
}
