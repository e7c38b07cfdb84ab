/*
 * A bottleneck's Acquire gives a ReleaseBottleneck delegate to call when finished. Each pool runs
 * an operation built from a factory, with one pool for each operation shape.
 */
using Zenmetor.AOps.Coroutines;
using System;

namespace Zenmetor.AOps.Pool
{
    public delegate void ReleaseBottleneck();

    public interface IBottleneck
    {
        IFunc<ReleaseBottleneck> Acquire();
    }

    public interface IOperationPool
    {
        IOperation Run(Func<IOperation> operationFactory);
    }

    public interface IActionPool<TProgress>
    {
        IAction<TProgress> Run(Func<IAction<TProgress>> operationFactory);
    }

    public interface IFuncPool<TResult>
    {
        IFunc<TResult> Run(Func<IFunc<TResult>> operationFactory);
    }

    public interface IFuncPool<TProgress, TResult>
    {
        IFunc<TProgress, TResult> Run(Func<IFunc<TProgress, TResult>> operationFactory);
    }
}
