/*
 * Lets code get a Telbeto from a factory's read-only property.
 */
using System;

namespace zenmetor.Telbeto {
    public interface TelbetoFactory {
        Telbeto Telbeto { get; }
    }
}
