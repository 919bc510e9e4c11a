using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace CalsaTo.Integrations.Common
{
	public static class MultithreadingUtils
	{
        /// <summary>
        /// Provides similar behaviour to <see cref="Task.Wait(int)"/>, except it is async-aware.
        /// <para>
        /// Multiple calls to <see cref="TaskWaitAsync"/> on the same faulted <see cref="Task"/> will throw an <see cref="AggregateException"/> containing
        /// multiple <see cref="Exception"/> instances, which can potentially cause problems in non-async code.  Therefore this couldn't
        /// be implemented as an extension method on <see cref="Task"/>.
        /// </para>
        /// </summary>
        /// <param name="task">The <see cref="Task"/> to evaluate.</param>
        /// <param name="timeout">The maximum time to wait, or null to indicate no maximum.</param>
        /// <param name="userCt">A user-defined <see cref="CancellationToken"/> for the
        /// caller to cancel their <see cref="Task"/>.  This is an optional parameter, defaulting to
        /// <see cref="CancellationToken.None"/>, which means the caller cannot cancel this
        /// <see cref="Task"/>.</param>
        /// <returns>A <see cref="Task"/> which indicates whether <paramref name="task"/> has completed.</returns>
        public static async Task TaskWaitAsync(Task task, TimeSpan? timeout, CancellationToken userCt = default(CancellationToken))
        {
            // A null timeout maps to Timeout.Infinite (-1), so only user cancellation or
            // completion can end the wait. A fractional millisecond value is truncated, e.g. 1.9
            // ms becomes 1.
            var timeoutMs = (int?)timeout?.TotalMilliseconds ?? Timeout.Infinite; 

            // All three outcomes, completion, timeout and cancellation, race to set this source;
            // the first Try call wins and later ones are ignored.
            var tcs = new TaskCompletionSource<bool>();

            // Propagate user-defined <paramref name="userCt"/> cancellations to the returned
            // <see cref="Task"/>, by cancelling the appropriate <see cref="CancellationToken"/>.
            userCt.Register(delegate
            {
                tcs.TrySetCanceled();
            });

            // Ensure that if <see cref="Task"/> does not complete within the provided
            // <paramref name= "timeout" />,the returned <see cref="Task"/> will be faulted with a
            // <see cref="TimeoutException"/>.
            using (var timeoutCancellationTokenSource = new CancellationTokenSource(timeoutMs))
            {
                timeoutCancellationTokenSource.Token.Register(delegate
                {
                   var timeoutException = new TimeoutException(
                        $"'{nameof(TaskWaitAsync)}' timeout after waiting {timeoutMs} ms");
                    tcs.TrySetException(timeoutException);
                });

                // The continuation is not cancelled when the wait ends early; the original task
                // keeps running and its result is discarded.
                task.ContinueWith(t =>
                {
                    if (t.IsCanceled)
                    {
                        tcs.TrySetCanceled();
                    }
                    else if (t.IsFaulted)
                    {
                        // The task's exception is already an AggregateException, so this wraps it
                        // once more.
                        tcs.TrySetException(new AggregateException(t.Exception));
                    }
                    else
                    {
                        tcs.TrySetResult(true);
                    }
                });

                // ConfigureAwait(false) avoids resuming on the caller's context, so a blocking
                // caller on a UI thread does not deadlock.
                await tcs.Task.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// This method will run specified job in separate tasks <br></br>        
        /// and wait for all the jobs to finish (or exit run if any of jobs throw an exeption). <br></br>        
        /// The jobs will run sequentially, parallelizing execution no more than the specified parameter (<paramref name="maxAllowedParallelTasks"/>). <br></br>
        /// For example, a job queue with 2 jobs could be parllelized to maximum of 2 tasks (<paramref name="maxAllowedParallelTasks"/>). <br></br>
        /// If maximum number of parallel tasks is provided and exceeded, the runner will await some jobs to complete.
        /// </summary>
        /// <param name="args">List of arguments for each job to execute</param>
        /// <param name="funcAsync">The delegate to run for each job</param>
        /// <param name="maxAllowedParallelTasks">The maximum number jobs that can run in parallel. Must be greater than 0.</param>
        public static async Task RunParallelAsync<T>(IEnumerable<T> args, Func<T, Task> funcAsync, int maxAllowedParallelTasks)
        {
            if (maxAllowedParallelTasks < 1)
            {
                throw new ArgumentException(@"Max allowed parallel tasks should be greater than 0", nameof(maxAllowedParallelTasks));
            }

            var tasks = new List<Task>();
            // Arguments are pulled lazily, so no new job starts while the method waits for a free
            // slot.
            using (var e = args.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    var arg = e.Current;
                    // Task.Run keeps a job's synchronous start off the enumerating thread. Arg is
                    // copied per iteration so each closure sees its own value.
                    tasks.Add(Task.Run(() => funcAsync(arg)));
                    // At the cap, wait for at least one job to finish before starting another;
                    // e.g. with a cap of 2 and 5 jobs, at most 2 run at once.
                    if (tasks.Count >= maxAllowedParallelTasks)
                    {
                        await Task.WhenAny(tasks);
                        // A failure surfaces at the next check and stops new jobs from starting;
                        // jobs already running are not awaited.
                        RunParallelHandleCompletedHelper(tasks);
                    }
                }
            }

            
            // Drains the remaining jobs once all arguments have been started.
            while (tasks.Count > 0)
            {
                await Task.WhenAny(tasks);
                RunParallelHandleCompletedHelper(tasks);
            }
        }

        /// <summary>
        /// Removes every finished job, collecting faults and throwing after the scan; a cancelled
        /// job throws at once, before any collected faults.
        /// </summary>
        private static void RunParallelHandleCompletedHelper(List<Task> tasks)
        {
            List<Exception> exceptions = null;
            // Remove Completed Tasks from Active Tasks
            for (var i = 0; i < tasks.Count; i++)
            {
                var t = tasks[i];
                if (!t.IsCompleted)
                {
                    continue;
                }
                if (t.IsCanceled)
                {
                    throw new OperationCanceledException("One or more jobs cancelled");
                }
                if (t.IsFaulted)
                {
                    if (exceptions == null)
                    {
                        exceptions = new List<Exception>();
                    }
                    exceptions.Add(t.Exception);
                }
                // Step the index back after removal so the next item, now shifted into slot i, is
                // not skipped.
                tasks.RemoveAt(i--);
            }
            // Fail if one or more tasks failed
            if (exceptions != null)
            {
                throw new AggregateException("One or more tasks failed", exceptions.ToArray());
            }
        }
    }
}    
