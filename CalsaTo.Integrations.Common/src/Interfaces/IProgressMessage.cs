using System;

namespace CalsaTo.Integrations.Common.Interfaces
{
    /// <summary>
    /// One progress report: how many items are done and, when known, the estimated time left.
    /// </summary>
    public interface IProgressMessage
    {
        int Current { get; }
        TimeSpan? RemainingTime { get; }
    }
}
