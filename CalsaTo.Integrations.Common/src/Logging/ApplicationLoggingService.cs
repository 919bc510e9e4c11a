/*
 * Passes each log level to a Serilog logger that the constructor tags once with a HostApplication
 * property, so every event carries the host.
 */
using System;
using CalsaTo.Integrations.Common.Enums;
using Serilog;

namespace CalsaTo.Integrations.Common.Logging
{
    /// <summary>
    /// Writes the integration's log through Serilog, each event tagged with the host application.
    /// </summary>
    public class ApplicationLoggingService : IApplicationLoggingService
    {
        private readonly ILogger _logger;

        public ApplicationLoggingService(HostApplication hostApplication, ILogger logger)
        {
            _logger = logger.ForContext("HostApplication", hostApplication);
        }

        public void LogVerbose(string message) => _logger.Verbose(message);

        public void LogDebug(string message) => _logger.Debug(message);

        public void LogInformation(string message) => _logger.Information(message);

        public void LogWarning(string message) => _logger.Warning(message);

        /// <summary>
        /// The exception's own message becomes the log text, or an empty text when the exception is
        /// null.
        /// </summary>
        public void LogError(Exception exception) => _logger.Error(exception, exception?.Message ?? string.Empty);

        /// <summary>
        /// A null message falls back to the exception's message, then to an empty string.
        /// </summary>
        public void LogError(Exception exception, string message) => _logger.Error(exception, message ?? exception?.Message ?? string.Empty);
    }
}
