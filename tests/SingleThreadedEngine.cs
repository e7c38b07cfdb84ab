// The engine stand-in, like the engine, runs on one thread: test classes take turns rather than
// running side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
