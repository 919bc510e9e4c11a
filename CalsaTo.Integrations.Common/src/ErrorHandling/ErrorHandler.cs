using System;
using CalsaTo.Integrations.Common.Logging;

namespace CalsaTo.Integrations.Common.ErrorHandling
{
    /// <summary>
    /// Handles an exception a command could not handle itself by logging it.
    /// </summary>
    public class ErrorHandler
    {
        private readonly IApplicationLoggingService _applicationLoggingService;

        public ErrorHandler(IApplicationLoggingService applicationLoggingService)
        {
            _applicationLoggingService = applicationLoggingService;
        }

        public void HandleError(Exception exception)
        {
            _applicationLoggingService.LogError(exception, exception.Message);
        }
    }
}
