using Xunit;

// The framework keeps its state in static singletons (accessors, entity collection, logger): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
