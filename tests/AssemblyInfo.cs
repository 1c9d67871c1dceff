// The tests share one stand-in host (CUPS queues, printer agent) and the per-user folder setting.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
