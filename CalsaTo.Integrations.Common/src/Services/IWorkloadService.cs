using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Interfaces;

namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// Runs one piece of asynchronous work per item, several at a time.
    /// </summary>
    public interface IWorkloadService
    {
        Task ProcessWorkloads<T>(IList<T> workloads, Func<T, Task> process);

        /// <summary>
        /// No further item is started once the progress reports a cancellation.
        /// </summary>
        Task ProcessWorkloads<T>(IList<T> workloads, ICancellableProgress progress, Func<T, Task> process);
    }
}
