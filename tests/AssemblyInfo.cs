using Xunit;

// The engine stand-in is one process-wide world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
