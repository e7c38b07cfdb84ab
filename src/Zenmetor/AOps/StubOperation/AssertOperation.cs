using System;

namespace Zenmetor.AOps.StubOperation
{
    /// <summary>
    /// Checks as operations, for the start of a chain: each is finished when made, failing with an
    /// InvalidOperationException when its condition does not hold.
    /// </summary>
    public static class AssertOperation
    {
        public static IOperation Check(bool condition, string message)
        {
            return Operation.ConstantOperation(condition ? null : new InvalidOperationException(message));
        }

        public static IOperation CheckEqual<T>(T expected, T actual)
        {
            return Check(Equals(expected, actual), string.Format("Expected {0} but was {1}", expected, actual));
        }

        /// <summary>
        /// When the values differ, the operation that fix makes is run in place of the check.
        /// </summary>
        public static IOperation CheckEqualAndFix<T>(T expected, T actual, Func<IOperation> fix)
        {
            return Equals(expected, actual) ? Operation.ConstantOperation(null) : fix();
        }
    }
}
