using Xunit;

// The device, the started activity and Forms' Application.Current are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
