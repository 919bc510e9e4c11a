/*
 * Registers the executable as a URI scheme handler when given "install", and otherwise treats each
 * argument as a callback URL. From that URL it extracts the single "code" query value and passes
 * it to OAuthClient.Server.SendAccessCode. Arguments are handled in order, and a logger built from
 * app settings is used throughout.
 */
using CalsaTo.Integrations.Common.Configuration;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.OAuth;
using Serilog;
using System;
using System.Linq;
using System.Reflection;
using System.Web;

namespace CalsaTo.Integrations.OAuth.URIScheme
{
    class App
    {
        /// <summary>
        /// Returned when any exception escapes Main; a successful run returns 0.
        /// </summary>
        const int ExceptionReturnCode = 100;

        public static int Main(string[] args)
        {
            var logger = SetupLogger();

            try
            {
                logger.LogInformation("Calvarix Login Proxy application execution started");

                // An exception from any argument stops the loop, so later arguments are skipped
                // and the success message is not logged.
                foreach (string arg in args)
                {
                    if (arg.Equals("install", StringComparison.OrdinalIgnoreCase)) // If run with a parameter 'install', creates registry keys for this application
                    {
                        URISchemeUtils.RegisterUriScheme(GetExeFullPath(), logger);
                    }
                    else
                    {
                        ProcessUrl(arg, logger);
                    }
                }

                logger.LogInformation("Calvarix Login Proxy application executed successfully");
                return 0;
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, $"Exception thrown during execution, application returns error code {ExceptionReturnCode}");
                return ExceptionReturnCode;
            }
        }

        /// <summary>
        /// This function is designed to retrieve the full path of this exe, used by RegisterUriScheme() to setup the correct path in the registry
        /// </summary>
        /// <returns>full directory path of this executable with exe name included</returns>
        private static string GetExeFullPath()
        {
            string exePath = Assembly.GetEntryAssembly().Location;

            // The EndsWith test is ordinal and case-sensitive, so a location ending in ".EXE" or
            // ".dll" throws here.
            if (!System.IO.File.Exists(exePath) || !exePath.EndsWith(".exe"))
                throw new Exception("Internal error. Can't determine this exe file path. Invalid path determined: " + exePath);

            return exePath;
        }

        private static void ProcessUrl(string urlArg, IApplicationLoggingService logger)
        {
            logger.LogDebug("ProcessUrl: " + urlArg);
            // A relative or malformed argument makes the Uri constructor throw, which Main turns
            // into return code 100.
            Uri myUri = new Uri(urlArg);    //URLString  
            System.Collections.Specialized.NameValueCollection qsCollection = HttpUtility.ParseQueryString(myUri.Query);
            logger.LogInformation("Attempting to parse query string ..");

            // Flattens each key's values into key/value pairs, then Single demands exactly one
            // "code" value across all keys, matched case-insensitively; both "?code=a&Code=b" and
            // a query without code throw InvalidOperationException.
            var code = qsCollection.Cast<string>()
                .SelectMany(k => qsCollection.GetValues(k)?.Select(v => new { key = k, value = v }))
                .Where(kvp => kvp != null)
                .Where(kvp => kvp.key.Equals("code", StringComparison.OrdinalIgnoreCase))
                .Select(kvp => kvp.value)
                .Single();

            logger.LogDebug("code: " + code);

            try
            {
                OAuthClient.Server.SendAccessCode(code);

                logger.LogInformation("Successfully sent details to plugin");
            }
            catch (UnauthorizedAccessException ex)
            {
                logger.LogError(ex, $"Failed to send code");
            }
        }

        private static IApplicationLoggingService SetupLogger()
        {
            const
                HostApplication hostApplication = HostApplication.Server;

            // Serilog sinks and levels come entirely from the application's appSettings
            // configuration.
            var logger = new LoggerConfiguration()
                .ReadFrom.AppSettings()
                .CreateLogger();

            return new ApplicationLoggingService(hostApplication, logger);
        }
    }
}
