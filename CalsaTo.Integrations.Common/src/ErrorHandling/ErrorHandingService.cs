using System;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;

namespace CalsaTo.Integrations.Common.ErrorHandling
{
    /// <summary>
    /// Logs an error and passes it to the plug-in's global error handler, which tells the user.
    /// </summary>
    public class ErrorHandingService
    {
        private readonly IApplicationLoggingService _logger;
        private readonly ExceptionService _exceptionService;

        public ErrorHandingService(IApplicationLoggingService logger, ExceptionService exceptionService)
        {
            _logger = logger;
            _exceptionService = exceptionService;
        }

        public void HandleError(Exception ex)
        {
            _logger?.LogError(ex, ex?.Message);
            _exceptionService?.GlobalHandleError?.Invoke(ex);
        }
    }
}
