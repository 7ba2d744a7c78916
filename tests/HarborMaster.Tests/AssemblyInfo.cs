using Xunit;

// The engine stand-in is one static world, as the engine is: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
