/*
 * Runs a process over each workload, with a parallel limit of four passed to
 * MultithreadingUtils.RunParallelAsync, and stops taking new workloads once the optional progress
 * reports cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Interfaces;

namespace CalsaTo.Integrations.Common.Services
{
    public class WorkloadService : IWorkloadService
    {
        private const int MaxParallelWorkloads = 4;

        public Task ProcessWorkloads<T>(IList<T> workloads, Func<T, Task> process) => ProcessWorkloads(workloads, null, process);

        public Task ProcessWorkloads<T>(IList<T> workloads, ICancellableProgress progress, Func<T, Task> process)
        {
            // With null progress the test is null != true, so every workload is taken; TakeWhile
            // checks it lazily, as each workload is drawn.
            return MultithreadingUtils.RunParallelAsync(workloads.TakeWhile(_ => progress?.IsCancelled != true), process, MaxParallelWorkloads);
        }
    }
}
