using System;

namespace CalsaTo.Integrations.Common.Interfaces
{
    /// <summary>
    /// Progress sink that also tells the worker whether the user has cancelled.
    /// </summary>
    public interface ICancellableProgress : IProgress<IProgressMessage>
    {
        bool IsCancelled { get; }
    }
}
