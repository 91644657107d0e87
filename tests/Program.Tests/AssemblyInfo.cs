using Xunit;

// The engine stand-in keeps one frame loop and one scene: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
