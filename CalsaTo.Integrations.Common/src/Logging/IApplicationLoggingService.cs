/*
 * Logging contract with one method per level; errors take an exception and, optionally, a message.
 */
using System;

namespace CalsaTo.Integrations.Common.Logging
{
    public interface IApplicationLoggingService
    {
        void LogVerbose(string message);
        void LogDebug(string message);
        void LogInformation(string message);
        void LogWarning(string message);
        void LogError(Exception exception);
        void LogError(Exception exception, string message);
    }
}
