// The engine stand-in keeps one scene for the whole process, so tests that make objects in it
// must not run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
