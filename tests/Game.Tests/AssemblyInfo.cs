// The tests share one console and one disk; each runs its engine world alone.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
