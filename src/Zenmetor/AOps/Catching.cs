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

        public static IOperationCatch Catch(this IOperation operation)
        {
            return new OperationCatch(operation);
        }

        private delegate bool Handler<TResult>(Exception exception, out TResult result, out Exception rethrown);

        private static SettableFunc<TResult> Handle<TResult>(IOperation operation, Func<TResult> result, List<KeyValuePair<Type, Handler<TResult>>> handlers)
        {
            var handled = new SettableFunc<TResult>();
            Transformation.WhenFinished(operation, () =>
            {
                Exception exception = operation.exception;
                if (exception == null)
                {
                    handled.Succeed(result());
                    return;
                }
                foreach (var handler in handlers)
                {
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
                    return;
                }
                handled.Fail(exception);
            });
            return handled;
        }

        private class FuncCatch<TResult> : IFuncCatch<TResult>
        {
            private readonly IFunc<TResult> _func;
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
                return Handle(_func, () => _func.result, _handlers);
            }
        }

        private class OperationCatch : IOperationCatch
        {
            private readonly IOperation _operation;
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
                return Handle<object>(_operation, () => null, _handlers);
            }
        }
    }
}
