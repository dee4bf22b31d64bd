/*
 * Checks LongRunningQueue: Execute runs a body and gives a job, and Wait<T> polls that job's Id
 * for its state, last progress, result or error text. An unknown or expired id gives Fault with
 * the operation "Job not found". A disposed queue throws on both calls.
 */
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging.Abstractions;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common.Tests;

public class LongRunningQueueTests
{
    [Fact]
    public void WaitReportsTheBodysProgressThenItsResult()
    {
        using var queue = new LongRunningQueue(NullLogger<LongRunningQueue>.Instance);
        // The event holds the body in Running until Set, so the first Wait finds it unfinished
        // with its reported progress.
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

        var watch = System.Diagnostics.Stopwatch.StartNew();
        // A Wait on a job already seen finished must answer Finished again within five seconds.
        Assert.Equal(LongRunningOperationState.Finished, queue.Wait<string>(job.Id).State);
        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5));

        // The results also survive DataContractSerializer, keeping the last progress, 40 and
        // Loading, beside the result.
        var contract = new DataContractSerializer(typeof(LongRunningJobResults<string>));
        using var stream = new MemoryStream();
        contract.WriteObject(stream, finished);
        stream.Position = 0;
        var sent = (LongRunningJobResults<string>)contract.ReadObject(stream);
        Assert.Equal((40m, "Loading", "done"), (sent.Progress.Value, sent.Progress.Operation, sent.Results));
    }

    [Fact]
    public void AFailingActionGivesFaultWithTheExceptionText()
    {
        using var queue = new LongRunningQueue(NullLogger<LongRunningQueue>.Instance);
        // The body throws, so Wait reports Fault with the exception's text in Error.
        void Fail(ILongRunningOperationContext context) => throw new InvalidOperationException("Broken model");
        var job = queue.Execute(Fail);

        var results = WaitUntilDone<object>(queue, job.Id);

        Assert.Equal(LongRunningOperationState.Fault, results.State);
        Assert.Contains("Broken model", results.Error);
    }

    [Fact]
    public void AnUnknownIdGivesJobNotFound()
    {
        using var queue = new LongRunningQueue(NullLogger<LongRunningQueue>.Instance);

        // A fresh Guid was never executed, so the queue has no job for it.
        var results = queue.Wait<object>(Guid.NewGuid());

        Assert.Equal(LongRunningOperationState.Fault, results.State);
        Assert.Equal("Job not found", results.Progress.Operation);
    }

    [Fact]
    public void AFinishedJobIsDroppedTaskTTLAfterTheWaitThatSawItFinish()
    {
        // The TTL is 200 ms; after a sleep ten times as long, the finished job is gone and Wait
        // answers Job not found.
        using var queue = new LongRunningQueue(NullLogger<LongRunningQueue>.Instance, TimeSpan.FromMilliseconds(200));
        var job = queue.Execute(context => (object)7);

        Assert.Equal(7, WaitUntilDone<int>(queue, job.Id).Results);

        Thread.Sleep(2000);
        Assert.Equal("Job not found", queue.Wait<int>(job.Id).Progress.Operation);
    }

    [Fact]
    public void ADisposedQueueThrows()
    {
        var queue = new LongRunningQueue(NullLogger<LongRunningQueue>.Instance);
        queue.Dispose();

        Assert.Throws<ObjectDisposedException>(() => queue.Execute(context => null));
        Assert.Throws<ObjectDisposedException>(() => queue.Wait<object>(Guid.NewGuid()));
    }

    /// <summary>
    /// Polls until the state leaves Running, ending on Finished or Fault. It has no timeout, so a
    /// body that never returns hangs the test.
    /// </summary>
    private static LongRunningJobResults<T> WaitUntilDone<T>(LongRunningQueue queue, Guid id)
    {
        var results = queue.Wait<T>(id);
        while (results.State == LongRunningOperationState.Running)
        {
            results = queue.Wait<T>(id);
        }

        return results;
    }
}
