using Xunit;

// Para 类是共享状态，测试不并行
[assembly: CollectionBehavior(DisableTestParallelization = true)]
