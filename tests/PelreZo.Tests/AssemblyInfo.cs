using Xunit;

// The engine's managers and the stand-in pads are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
