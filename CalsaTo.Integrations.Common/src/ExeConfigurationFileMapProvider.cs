using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace CalsaTo.Integrations.Common
{
    public class ExeConfigurationFileMapProvider : IExeConfigurationFileMapProvider
    {
        public const string DefaultSettingsFileName = "DefaultSettings.config";
        private readonly IHostApplicationService _hostApplicationService;

        public ExeConfigurationFileMapProvider(IHostApplicationService hostApplicationService)
        {
            _hostApplicationService = hostApplicationService;
        }

        /// <summary>
        /// Builds the map from a default settings file next to the assembly plus per-user files
        /// named "&lt;user&gt;-&lt;host app&gt;.config", e.g. "jsmith-Revit.config", under the
        /// Calvarix folder.
        /// </summary>
        public ExeConfigurationFileMap GetExeConfigurationFileMap()
        {
            // User and host names go straight into the file name, so two hosts for the same user
            // get separate files.
            var userConfigFileName = $"{Environment.UserName}-{_hostApplicationService.HostApplication}.config";

            // Make sure the file is in the same folder as the exe.
            var defaultMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = GetDefaultSettingsFilePath(),
                LocalUserConfigFilename = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    @"Calvarix\" + userConfigFileName),
                RoamingUserConfigFilename = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    @"Calvarix\" + userConfigFileName)
            };

            return defaultMap;
        }

        // Gets the location of the DefaultSettings.config file next to the executing assembly.
        private static string GetDefaultSettingsFilePath()
        {
            // Location is the assembly's loaded path, so the default settings must be deployed
            // beside this DLL, not beside the host exe.
            var executingAssemblyFileName = Assembly.GetExecutingAssembly().Location;
            var path = Path.GetDirectoryName(executingAssemblyFileName);

            // GetDirectoryName returns null for a root path or an empty location, which would
            // otherwise give a relative file name.
            if (path == null)
            {
                throw new ApplicationException("Unable to determine settings path");
            }

            var myDocumentsPath = Path.Combine(path, DefaultSettingsFileName);
            return myDocumentsPath;
        }
    }
}
