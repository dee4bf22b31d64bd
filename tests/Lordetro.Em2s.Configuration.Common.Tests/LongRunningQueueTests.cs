using Microsoft.Extensions.Logging.Abstractions;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common.Tests;

public class LongRunningQueueTests
{
    [Fact]
    public void WaitReportsTheBodysProgressThenItsResult()
    {
        using var queue = new LongRunningQueue(NullLogger<LongRunningQueue>.Instance);
        using var release = new ManualResetEventSlim();
        var job = queue.Execute(context =>
        {
            context.Progress.Report(40, "Loading");
            release.Wait();
            return (object)"done";
        });

        var running = queue.Wait<string>(job.Id);
        Assert.Equal(LongRunningOperationState.Running, running.State);
        Assert.Equal(40, running.Progress.Value);
        Assert.Equal("Loading", running.Progress.Operation);

        release.Set();
        var finished = queue.Wait<string>(job.Id);
        Assert.Equal(LongRunningOperationState.Finished, finished.State);
        Assert.Equal("done", finished.Results);
        Assert.Null(finished.Error);
    }
}
