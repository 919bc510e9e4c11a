using System;
using System.IO;
using CalsaTo.Integrations.Common.Logging;
using Microsoft.Win32;

namespace CalsaTo.Integrations.Common.OAuth
{
    /// <summary>
    /// Registers the login URI scheme for the current user, so the browser hands the authorization
    /// server's redirect to the Calvarix Login Proxy.
    /// </summary>
    public static class URISchemeUtils
    {
        public const string UriScheme = "calvarix-login";
        public const string LoginProxyExecutableName = "CalsaTo.Integrations.OAuth.URIScheme.exe";
        private const string SchemeKeyPath = @"Software\Classes\" + UriScheme;
        private const string CommandKeyPath = SchemeKeyPath + @"\shell\open\command";

        public static void RegisterUriScheme(string exePath, IApplicationLoggingService logger)
        {
            using (var schemeKey = Registry.CurrentUser.CreateSubKey(SchemeKeyPath))
            {
                schemeKey.SetValue(string.Empty, "URL:Calvarix Login Proxy");
                schemeKey.SetValue("URL Protocol", string.Empty);
            }

            using (var commandKey = Registry.CurrentUser.CreateSubKey(CommandKeyPath))
            {
                commandKey.SetValue(string.Empty, $"\"{exePath}\" \"%1\"");
            }

            logger?.LogInformation($"URI scheme '{UriScheme}' registered to '{exePath}'");
        }

        /// <summary>
        /// The executable the registered command starts, or null when the scheme is not registered.
        /// </summary>
        public static string GetRegisteredUriSchemeApplicationPath(IApplicationLoggingService logger)
        {
            using (var commandKey = Registry.CurrentUser.OpenSubKey(CommandKeyPath))
            {
                var command = commandKey?.GetValue(string.Empty) as string;
                if (string.IsNullOrWhiteSpace(command))
                {
                    logger?.LogWarning($"URI scheme '{UriScheme}' is not registered");
                    return null;
                }

                // The command reads "exe" "%1"; the executable is the first quoted part.
                command = command.Trim();
                return command.StartsWith("\"")
                    ? command.Substring(1, command.IndexOf('"', 1) - 1)
                    : command.Split(' ')[0];
            }
        }

        /// <summary>
        /// Where the installer puts the login proxy: beside the plug-in's own assemblies.
        /// </summary>
        public static string GetDefaultUriSchemeApplicationPath()
        {
            var pluginFolder = Path.GetDirectoryName(typeof(URISchemeUtils).Assembly.Location) ?? string.Empty;
            return Path.Combine(pluginFolder, LoginProxyExecutableName);
        }
    }
}
