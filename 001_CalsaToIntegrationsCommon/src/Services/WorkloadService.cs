using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Interfaces;

namespace CalsaTo.Integrations.Common.Services
{
    public class WorkloadService : IWorkloadService
    {
        private const int MaxParallelWorkloads = 4;

        public Task ProcessWorkloads<T>(IList<T> workloads, Func<T, Task> process) => ProcessWorkloads(workloads, null, process);

        public async Task ProcessWorkloads<T>(IList<T> workloads, ICancellableProgress progress, Func<T, Task> process)
        {
            using var throttle = new SemaphoreSlim(MaxParallelWorkloads);
            var running = new List<Task>();
            foreach (var workload in workloads)
            {
                await throttle.WaitAsync();
                if (progress?.IsCancelled == true)
                {
                    throttle.Release();
                    break;
                }

                running.Add(Run(workload));
            }

            await Task.WhenAll(running);

            async Task Run(T workload)
            {
                try
                {
                    await process(workload);
                }
                finally
                {
                    throttle.Release();
                }
            }
        }
    }
}
