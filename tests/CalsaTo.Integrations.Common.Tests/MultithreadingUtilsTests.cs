/*
 * Tests MultithreadingUtils.RunParallelAsync: its limit on concurrent jobs, how it wraps a job's
 * failure, and how it stops after a cancelled job.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace CalsaTo.Integrations.Common.Tests
{
    public class MultithreadingUtilsTests
    {
        [Fact]
        public async Task RunParallelRunsAtMostTheGivenNumberOfJobsAtOnce()
        {
            // Running counts the jobs in flight, mostRunning keeps the peak of that count and
            // finished counts completed jobs.
            int running = 0, mostRunning = 0, finished = 0;

            await MultithreadingUtils.RunParallelAsync(Enumerable.Range(0, 10), async _ =>
            {
                var now = Interlocked.Increment(ref running);
                // Reading and then raising the peak is two steps, so it is done under a lock.
                lock (this) mostRunning = Math.Max(mostRunning, now);
                // The delay keeps jobs overlapping, so ten jobs under a limit of 3 reach a peak of
                // exactly 3.
                await Task.Delay(30);
                Interlocked.Decrement(ref running);
                Interlocked.Increment(ref finished);
            }, 3);

            Assert.Equal(10, finished);
            Assert.Equal(3, mostRunning);
        }

        [Fact]
        public async Task RunParallelCollectsFaultsAndStopsOnCancellation()
        {
            var faulted = await Assert.ThrowsAsync<AggregateException>(() => MultithreadingUtils.RunParallelAsync(
                new[] { 1 }, i => Task.FromException(new InvalidOperationException("job " + i)), 2));
            Assert.StartsWith("One or more tasks failed", faulted.Message);
            // The job's exception sits one level down: the aggregate holds one wrapper, and the
            // wrapper's inner exception is the job's.
            Assert.Equal("job 1", faulted.InnerExceptions.Single().InnerException.Message);

            var started = 0;
            await Assert.ThrowsAsync<OperationCanceledException>(() => MultithreadingUtils.RunParallelAsync(
                Enumerable.Range(0, 10), _ =>
                {
                    Interlocked.Increment(ref started);
                    return Task.FromCanceled(new CancellationToken(true));
                }, 1));
            // With a limit of 1 the first job's cancellation stops the run before a second job
            // starts, and it surfaces as OperationCanceledException, not an aggregate.
            Assert.Equal(1, started);
        }
    }
}
