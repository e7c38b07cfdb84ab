/*
 * Tests the future operations on their own. A chain starts its next step only after the step
 * before it finishes without an exception, and a failure ends the chain with that exception. Catch
 * turns exceptions of the types it handles into a result or into another exception, and lets any
 * other exception through unchanged.
 */
using System;
using Xunit;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3.PackagesExtensions.AOps;

namespace Tests.Core
{
    public class OperationsTests
    {
        // ReferenceReader chains the parse, the post-load processing and the refresh this way.
        [Fact]
        public void ChainStartsTheNextStepOnlyAfterASuccessAndEndsWithItsResult()
        {
            // Both steps finish only when the test calls Finish, so it controls the order in which
            // they end.
            var parse = new FutureOperation();
            var process = new FutureOperation();
            bool processMade = false;
            IFunc<string> chain = parse
                .Chain(op => { processMade = true; return process; })
                .WithResult((op, op2) => "reference");

            // The factory given to Chain has not run yet, because parse has not finished.
            Assert.False(processMade);
            parse.Finish();
            Assert.True(processMade);
            // The chain waits on the operation the factory returned, so it stays open until
            // process finishes.
            Assert.False(chain.isFinished);
            process.Finish();
            Assert.True(chain.isFinished);
            Assert.Null(chain.exception);
            Assert.Equal("reference", chain.result);
        }

        [Fact]
        public void AFailedStepEndsTheChainWithItsExceptionAndSkipsTheRest()
        {
            var parse = new FutureOperation();
            bool processMade = false;
            var chain = parse.Chain(op => { processMade = true; return new FutureOperation(); });
            var failure = new InvalidOperationException("broken table");

            // The failed step finishes the chain at once with the same exception object, and the
            // factory never runs.
            parse.Finish(failure);

            Assert.False(processMade);
            Assert.True(chain.isFinished);
            Assert.Same(failure, chain.exception);
        }

        // The offline reference ships as text only: asked for in its binary form, the read ends failed.
        [Fact]
        public void AMissingBinaryReferenceEndsItsReadFailed()
        {
            var read = Zenmetor.ContractKiller3.ReferenceReader.ReadDefaultOfflineBinaryOp();
            // The read is checked right after the call with no frames run, so it has already
            // finished.
            Assert.True(read.isFinished);
            Assert.IsType<System.IO.IOException>(read.exception);
        }

        [Fact]
        public void CatchHandlesTheExceptionsOfItsTypesAndPassesTheOthers()
        {
            var loading = new FutureFunc<string>();
            // A handler may return a value, which becomes the result, or an exception, which
            // becomes the new failure.
            var handled = loading.Catch()
                .On<TimeoutException>(ex => "placeholder")
                .On<ArgumentException>(ex => new InvalidOperationException("wrapped", ex))
                .Done();
            loading.Finish(new TimeoutException());
            Assert.Null(handled.exception);
            Assert.Equal("placeholder", handled.result);

            var failing = new FutureFunc<string>();
            var rethrown = failing.Catch().On<ArgumentException>(ex => new InvalidOperationException("wrapped", ex)).Done();
            var passed = new FutureFunc<string>();
            var untouched = passed.Catch().On<TimeoutException>(ex => "placeholder").Done();
            failing.Finish(new ArgumentException());
            // FormatException matches no handler, so it passes through as it is.
            passed.Finish(new FormatException());
            Assert.IsType<InvalidOperationException>(rethrown.exception);
            Assert.IsType<FormatException>(untouched.exception);
        }
    }
}
