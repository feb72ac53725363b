using Xunit;

// SiriusConfiguration.Instance is shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
