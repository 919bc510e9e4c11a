using System;
using System.Threading;
using CalsaTo.Integrations.Common.Interfaces;

namespace CalsaTo.Integrations.Common.UI.Services
{
    /// <summary>
    /// Forwards each report to a callback and tells the worker when the token has been cancelled.
    /// </summary>
    public class CancellableProgress : ICancellableProgress
    {
        private readonly CancellationToken _cancellationToken;
        private readonly Action<IProgressMessage> _onReport;

        public CancellableProgress(CancellationToken cancellationToken, Action<IProgressMessage> onReport)
        {
            _cancellationToken = cancellationToken;
            _onReport = onReport;
        }

        public bool IsCancelled => _cancellationToken.IsCancellationRequested;

        public void Report(IProgressMessage value)
        {
            _onReport(value);
        }
    }
}
