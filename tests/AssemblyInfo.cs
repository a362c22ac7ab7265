using Xunit;

// The engine stand-in, the SDK and the cloud stand-in are process-wide: scenarios run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
