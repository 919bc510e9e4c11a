using System;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.Logging;
using Serilog;

namespace CalsaTo.Integrations.Common.Configuration
{
    /// <summary>
    /// Creates the plug-in's logger from the LoggingOutput setting.
    /// </summary>
    public static class LoggingConfiguration
    {
        /// <summary>
        /// LoggingOutput.File writes one file a day under the template AppSettings defines in
        /// SERILOG_DEFAULT_LOG_FILE_TEMPLATE ("Log-&lt;host&gt;-.log" gains the date before ".log");
        /// anything else logs nowhere.
        /// </summary>
        public static IApplicationLoggingService CreateLoggingService(IAppSettings appSettings, IHostApplicationService hostApplicationService)
        {
            var loggerConfiguration = new LoggerConfiguration().MinimumLevel.Debug();
            if (appSettings.LoggingOutput == LoggingOutput.File)
            {
                loggerConfiguration.WriteTo.File(Environment.GetEnvironmentVariable("SERILOG_DEFAULT_LOG_FILE_TEMPLATE"),
                    rollingInterval: RollingInterval.Day);
            }

            return new ApplicationLoggingService(hostApplicationService.HostApplication, loggerConfiguration.CreateLogger());
        }
    }
}
