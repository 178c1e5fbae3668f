using Xunit;

// The test classes share the program's static state (its notification handlers, the user's key store), so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
