/*
 * Runs caller-supplied work in the background and lets clients poll it by Guid. Execute wraps the
 * body in a LongRunningOperationTask, which starts it at once on a long-running task, and stores
 * it in the tasks dictionary under a new id. Wait looks up the id, blocks until progress is
 * reported, the job ends or 15 seconds pass, and returns a Running, Fault or Finished snapshot.
 * Once a poll sees a job ended, a delayed cleanup task removes and disposes it after the TTL.
 * Dispose sets tasks to null, and later calls treat that as disposed.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Principal;
using Microsoft.Extensions.Logging;
using RallavikSystems.Em2s;

namespace Lordetro.Em2s.Configuration.Common;

public sealed class LongRunningQueue : IDisposable
{
    /// <summary>
    /// Upper bound on how long one Wait call blocks before it answers Running.
    /// </summary>
    private readonly TimeSpan timeout = TimeSpan.FromSeconds(15);
    private readonly ILogger<LongRunningQueue> logger;

    /// <summary>
    /// Holds one delayed-removal task per job id; Wait checks it before scheduling, so later polls
    /// of the same ended job add no further removals.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, Task> cleanupTasks = new();
    /// <summary>
    /// How long an ended job stays queryable after a poll first sees it ended; defaults to one
    /// minute and is replaced when the constructor gets a value.
    /// </summary>
    private readonly TimeSpan taskTTL = TimeSpan.FromMinutes(1);

    /// <summary>
    /// Not readonly because Dispose sets it to null, the marker that CheckObjectState tests.
    /// </summary>
    private ConcurrentDictionary<Guid, LongRunningOperationTask> tasks = new();

    public LongRunningQueue(ILogger<LongRunningQueue> logger, TimeSpan? taskTTL = null)
    {
        if (taskTTL != null)
        {
            this.taskTTL = taskTTL.Value;
        }

        this.logger = logger;
    }

    /// <summary>
    /// The body is already running when the job is returned, because the LongRunningOperationTask
    /// constructor starts it; the id is a fresh Guid, so TryAdd is not expected to collide.
    /// </summary>
    public LongRunningJob Execute(Func<ILongRunningOperationContext, object> body)
    {
        ArgumentValidation.IsNotNull(body, nameof(body));
        this.CheckObjectState();

        var operationTask = new LongRunningOperationTask(this, body);
        this.tasks.TryAdd(operationTask.Operation.Id, operationTask);
        return operationTask.Operation;
    }

    /// <summary>
    /// Adapts the action to a Func that returns null, so a finished action job yields a null
    /// result; the disposed check happens in the Func overload.
    /// </summary>
    public LongRunningJob Execute(Action<ILongRunningOperationContext> body)
    {
        ArgumentValidation.IsNotNull(body, nameof(body));

        return this.Execute(ActionToFunc.Create(body));
    }

    /// <summary>
    /// Reports through the returned snapshot instead of throwing for unknown ids. The state is
    /// Fault with "Job not found" when the id is absent (never added, or already removed by
    /// cleanup), and Running when the job has not ended within the wait. Otherwise it is Fault with
    /// the job's exception or Finished with its result cast to T. An empty Guid throws
    /// ArgumentException.
    /// </summary>
    public LongRunningJobResults<T> Wait<T>(Guid id)
    {
        ArgumentValidation.IsValidId(id, nameof(id));
        this.CheckObjectState();

        if (!this.tasks.TryGetValue(id, out var ltask))
        {
            return new LongRunningJobResults<T>(LongRunningOperationState.Fault, default(T), null, new LongRunningJobProgress(0, "Job not found"));
        }

        // Returns false early when progress was reported, so a poll can answer Running with fresh
        // progress before the 15 seconds pass.
        if (!ltask.Wait(this.timeout))
        {
            return new LongRunningJobResults<T>(LongRunningOperationState.Running, default(T), null, new LongRunningJobProgress(ltask.ProgressValue, ltask.ProgressOperation));
        }

        // Scheduled for faulted jobs as well. Example with the default TTL: a job first seen ended
        // at t can be polled for the same answer until about t+60 s; after that Wait answers "Job
        // not found".
        if (!cleanupTasks.ContainsKey(id))
        {

            cleanupTasks.TryAdd(id, Task.Run(
                        async () =>
                        {
                            await Task.Delay(taskTTL);  // Wait some time to client may make several queries
                            // The null-conditional covers a queue disposed during the delay, when
                            // tasks is null and Dispose has already disposed the job.
                            if (this.tasks?.TryRemove(id, out var task) == true)
                            {
                                task.Dispose();
                            }
                            cleanupTasks.TryRemove(id, out var _);
                        }
            ));
        }

        // Exception is the inner exception of the faulted task, so the body's own exception is
        // logged and its text is returned in Error.
        if (ltask.Exception != null)
        {
            logger.LogError(ltask.Exception, ltask.Exception.ToString());
            return new LongRunningJobResults<T>(LongRunningOperationState.Fault, default(T), ltask.Exception, new LongRunningJobProgress(ltask.ProgressValue, ltask.ProgressOperation));
        }

        // The cast needs T to match what the body returned; an action job's result is null.
        return new LongRunningJobResults<T>(LongRunningOperationState.Finished, (T)ltask.Result, null, new LongRunningJobProgress(ltask.ProgressValue, ltask.ProgressOperation));
    }

    /// <summary>
    /// Each task's Dispose waits for its job to end, so this call blocks until every running body
    /// finishes; a second call finds tasks null and does nothing.
    /// </summary>
    public void Dispose()
    {
        if (this.tasks != null)
        {
            foreach (var task in this.tasks.Values)
            {
                task.Dispose();
            }

            this.tasks.Clear();
            this.tasks = null;
        }
    }

    private void CheckObjectState()
    {
        if (this.tasks == null)
        {
            throw new ObjectDisposedException(this.GetType().FullName);
        }
    }

    /// <summary>
    /// Owns one job: the worker task, its completion continuation, the stored result and the signal
    /// that wakes polling callers.
    /// </summary>
    private sealed class LongRunningOperationTask : IDisposable
    {
        private readonly LongRunningJob operation;
        private readonly LongRunningJobContext context;
        private readonly Func<LongRunningJobContext, object> body;
        private readonly LongRunningQueue manager;
        private readonly CultureInfo culture;
        private readonly CultureInfo uiCulture;
        private readonly IPrincipal principalContext;
        private readonly ReportProgress reportProgress;

        private Task task;
        private Task endOfTask;
        private object result;
        /// <summary>
        /// Set by progress reports and by job completion; Wait blocks on it and resets it when it
        /// consumes a change.
        /// </summary>
        private System.Threading.AutoResetEvent progressEvent;
        private DateTime lastProgressEventChanges; // Time for last change on progressEvent
        private DateTime lastWaitQuery; // time of last closed query for wait task

        /// <summary>
        /// Captures the caller's principal and cultures so Execute can apply them on the worker
        /// thread. The progress event, reportProgress and context are built before the task starts
        /// because Execute and the body use them.
        /// </summary>
        public LongRunningOperationTask(LongRunningQueue manager, Func<LongRunningJobContext, object> body)
        {
            ArgumentValidation.IsNotNull(manager, nameof(manager));
            ArgumentValidation.IsNotNull(body, nameof(body));

            this.manager = manager;
            this.body = body;
            this.progressEvent = new System.Threading.AutoResetEvent(false);
            this.lastProgressEventChanges = DateTime.Now;
            this.lastWaitQuery = lastProgressEventChanges;

            this.reportProgress = new ReportProgress(this);
            this.context = new LongRunningJobContext(this.reportProgress);

            this.principalContext = System.Threading.Thread.CurrentPrincipal;
            this.culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.uiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;

            this.task = Task.Factory.StartNew(this.Execute, TaskCreationOptions.LongRunning);
            // The continuation runs whether the body succeeds or throws, so a blocked poll is
            // woken when the job ends.
            this.endOfTask = this.task.ContinueWith(this.OnEndTask);
            this.operation = new LongRunningJob(Guid.NewGuid());
        }

        public LongRunningJob Operation => this.operation;

        public object Result => this.result;

        /// <summary>
        /// A faulted task wraps the thrown exception in an AggregateException, and its inner
        /// exception is exposed here; null means no failure or not yet ended.
        /// </summary>
        public Exception Exception => this.task?.Exception?.InnerException;

        public decimal ProgressValue => this.reportProgress.Value;

        public string ProgressOperation => this.reportProgress.Operation;

        public bool Wait(TimeSpan timeout)
        {
            // A change since the last poll is answered at once without blocking, and Reset clears
            // the pending signal so the next poll waits again. Example: a poll at t=2 s and a
            // report at t=5 s make the next poll return immediately and record t=5 s.
            if (this.lastProgressEventChanges > this.lastWaitQuery)
            {
                this.lastWaitQuery = this.lastProgressEventChanges;
                this.progressEvent.Reset();
            }
            else if (this.task?.IsCompleted == false)
            {
                // Blocks until progress is reported, the task ends, or the timeout passes; a job
                // that has already ended returns at once.
                this.progressEvent.WaitOne(timeout);
                this.lastWaitQuery = DateTime.Now;
            }

            // A disposed task, which is null here, counts as completed.
            return this.task?.IsCompleted ?? true;
        }

        public void Dispose()
        {
            // Waiting on the continuation first ensures the worker task has ended, since a Task
            // that is still running cannot be disposed.
            this.endOfTask?.Wait();
            if (this.task != null)
            {
                this.task.Dispose();
                this.task = null;
            }

            if (this.progressEvent != null)
            {
                this.progressEvent.Dispose();
                this.progressEvent = null;
            }

            if (this.endOfTask != null)
            {
                this.endOfTask.Dispose();
                this.endOfTask = null;
            }
        }

        private void Execute()
        {
            System.Threading.Thread.CurrentPrincipal = this.principalContext;
            System.Threading.Thread.CurrentThread.CurrentUICulture = this.uiCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = this.culture;
            // The body's return value is stored for Result; an exception thrown here faults the
            // task and surfaces through Exception.
            this.result = this.body(this.context);
        }

        private void OnEndTask(Task task)
        {
            ArgumentValidation.IsNotNull(task, nameof(task));

            this.progressEvent.Set();
        }

        /// <summary>
        /// After the base update, stamps the change time and sets progressEvent so that a blocked
        /// Wait returns with fresh progress.
        /// </summary>
        private sealed class ReportProgress : Progress
        {
            private readonly LongRunningOperationTask task;

            public ReportProgress(LongRunningOperationTask task)
            {
                ArgumentValidation.IsNotNull(task, nameof(task));
                this.task = task;
            }

            public override void Report(decimal? value, string operation)
            {
                base.Report(value, operation);

                task.lastProgressEventChanges = DateTime.Now;
                task.progressEvent.Set();
            }
        }
    }

    /// <summary>
    /// Turns an Action into a Func&lt;ILongRunningOperationContext, object&gt; by binding an
    /// instance method that runs the action and returns null.
    /// </summary>
    private sealed class ActionToFunc
    {
        private readonly Action<ILongRunningOperationContext> body;

        private ActionToFunc(Action<ILongRunningOperationContext> body)
        {
            ArgumentValidation.IsNotNull(body, nameof(body));
            this.body = body;
        }

        public static Func<ILongRunningOperationContext, object> Create(Action<ILongRunningOperationContext> body)
        {
            ArgumentValidation.IsNotNull(body, nameof(body));

            return new ActionToFunc(body).Body;
        }

        private object Body(ILongRunningOperationContext context)
        {
            ArgumentValidation.IsNotNull(context, nameof(context));
            this.body(context);
            return null;
        }
    }
}
