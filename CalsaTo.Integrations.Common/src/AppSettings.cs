/*
 * Reads and writes per-user CalsaTo settings kept in a mapped executable configuration file. The
 * constructor first publishes two process environment variables and then opens the configuration.
 * It makes sure the user settings group and section exist in memory, and picks up the optional
 * lobby section. Every getter reads through GetValue, which expands %VAR% tokens, so stored values
 * can refer to the variables published here. Every setter changes the section and then calls Save
 * at once, so each assignment is written to disk on its own.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Enums;

namespace CalsaTo.Integrations.Common
{
    public class AppSettings : IAppSettings
    {
        private const string CALSATO_USER_SETTINGS_GROUP = "CalsaToUserSettingsSectionGroup";
        private const string CALSATO_USER_SETTINGS_SECTION = "CalsaToUserSettingsSection";
        private const string SCP_LOBBY_SETTINGS_SECTION = "ScpLobbySettingsSection";
        private const string PLUGIN_DATA_SOURCE_PREFIX = "PluginDataSource_";
        private readonly System.Configuration.Configuration _configuration;
        private readonly AppSettingsSection _userSettings;
        private readonly AppSettingsSection _scpLobbySettings;
        public string UserSettingsSectionPath => $"{CALSATO_USER_SETTINGS_GROUP}/{CALSATO_USER_SETTINGS_SECTION}";

        /// <summary>
        /// Opening the configuration has side effects: it sets process-wide environment variables,
        /// and it may create a logging folder on disk.
        /// </summary>
        public AppSettings(IExeConfigurationFileMapProvider exeConfigurationFileMapProvider, IHostApplicationService hostApplicationService)
        {
            // This must run before any value is read, so that tokens such as
            // %HOST_APPLICATION_TECHNICAL_NAME% in stored values expand to real text.
            DefineEnvironmentVariables(hostApplicationService);
            ExeConfigurationFileMap map = exeConfigurationFileMapProvider.GetExeConfigurationFileMap();
            // PerUserRoamingAndLocal merges the machine, roaming-user and local-user files, and
            // Save writes user-level changes back into the user files.
            _configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.PerUserRoamingAndLocal);

            var userSettingsGroup = _configuration.GetSectionGroup(CALSATO_USER_SETTINGS_GROUP);
            if (userSettingsGroup == null)
            {
                // A missing group is added only to the in-memory configuration. It reaches disk on
                // the next Save, together with the section created below.
                userSettingsGroup = new UserSettingsGroup();
                _configuration.SectionGroups.Add(CALSATO_USER_SETTINGS_GROUP, userSettingsGroup);
            }

            _userSettings = (AppSettingsSection)userSettingsGroup.Sections.Get(CALSATO_USER_SETTINGS_SECTION);
            if (_userSettings == null)
            {
                // MachineToLocalUser allows the section to be defined in the per-user files, which
                // Save needs in order to write user-level values.
                _userSettings = new AppSettingsSection
                {
                    SectionInformation =
                    {
                        AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser,
                    }
                };
                userSettingsGroup.Sections.Add(CALSATO_USER_SETTINGS_SECTION, _userSettings);
            }

            // The lobby section is never created, so this field may stay null. GetSectionSettings
            // turns null into an empty sequence.
            _scpLobbySettings = (AppSettingsSection)userSettingsGroup.Sections.Get(SCP_LOBBY_SETTINGS_SECTION);
        }

        /// <summary>
        /// This is a lazy iterator, so values are read and expanded each time the result is
        /// enumerated, not when the method is called. It throws if any element is missing, because
        /// GetValue is called with the default throwOnNull.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> GetSectionSettings(AppSettingsSection settingsSection)
        {
            if (settingsSection == null)
            {
                yield break;
            }

            foreach (var key in settingsSection.Settings.AllKeys)
            {
                var element = settingsSection.Settings[key];
                yield return new KeyValuePair<string, string>(key, GetValue(element));
            }
        }

        public IEnumerable<KeyValuePair<string, string>> GetScpLobbySectionSettings()
        {
            return GetSectionSettings(_scpLobbySettings);
        }

        public IEnumerable<KeyValuePair<string, string>> GetUserSectionSettings()
        {
            return GetSectionSettings(_userSettings);
        }

        private void Save()
        {
            // Modified mode writes only the sections that changed.
            _configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(CALSATO_USER_SETTINGS_SECTION);
        }

        /// <summary>
        /// Each access builds a new list from keys that carry the prefix, and the prefix is removed
        /// to form Name. For example, the key "PluginDataSource_Prod" gives Name "Prod". Replace
        /// removes every occurrence of the prefix, not only the leading one.
        /// </summary>
        public IEnumerable<PluginDataSource> PluginDataSources => _userSettings.Settings.AllKeys
            .Where(x => x.StartsWith(PLUGIN_DATA_SOURCE_PREFIX))
            .Select(x => new PluginDataSource
            {
                Name = _userSettings.Settings[x].Key.Replace(PLUGIN_DATA_SOURCE_PREFIX, ""),
                InstanceUrl = GetValue(_userSettings.Settings[x])
            }).ToList();

        public void AddNewPluginDataSource(PluginDataSource newDataSource)
        {
            _userSettings.Settings.Add(PLUGIN_DATA_SOURCE_PREFIX + newDataSource.Name, newDataSource.InstanceUrl);
            Save();
        }

        public string SelectedPluginDataSourceName
        {
            // The stored value carries the prefix and the getter removes it, so setting "Prod"
            // stores "PluginDataSource_Prod" and reading returns "Prod". Reading throws
            // ArgumentNullException if the key is absent. Writing needs the key to exist already,
            // because the indexer returns no element for a missing key.
            get => GetValue(_userSettings.Settings["SelectedPluginDataSourceName"]).Replace(PLUGIN_DATA_SOURCE_PREFIX, "");
            set
            {
                _userSettings.Settings["SelectedPluginDataSourceName"].Value =
                    PLUGIN_DATA_SOURCE_PREFIX + value;
                Save();
            }
        }

        /// <summary>
        /// Returns null when the key is absent, instead of throwing.
        /// </summary>
        public string ProxyServer => GetValue(_userSettings.Settings["Proxy"], false);

        public LoggingOutput LoggingOutput
        {
            get
            {
                var value = GetValue(_userSettings.Settings["LoggingOutput"], false);
                // A missing key or unparsable text gives None. The parse is case-sensitive and
                // also accepts numeric strings.
                return Enum.TryParse(value, out LoggingOutput result) ? result : LoggingOutput.None;
            }
        }

        public long SelectedProjectId
        {
            get
            {
                var value = GetValue(_userSettings.Settings["SelectedProjectId"], false);

                // A missing key or non-numeric text reads as 0.
                return long.TryParse(value, out var result) ? result : 0;
            }

            set
            {
                _userSettings.Settings["SelectedProjectId"].Value = value.ToString();
                Save();
            }
        }

        public bool AuthenticatedLastWithSingleSignOn
        {
            // This is true only for "SSO", compared case-insensitively. A missing key or any other
            // text reads as false.
            get => string.Equals(GetValue(_userSettings.Settings["AuthenticationMethodUsed"], false), "SSO",
                    StringComparison.OrdinalIgnoreCase);
            set
            {
                // The indexer gives no element for an absent key, so the key is added the first
                // time instead of assigned.
                if (_userSettings.Settings.AllKeys.Contains("AuthenticationMethodUsed"))
                {
                    _userSettings.Settings["AuthenticationMethodUsed"].Value = value ? "SSO" : "OAUTH";
                }
                else
                {
                    _userSettings.Settings.Add("AuthenticationMethodUsed", value ? "SSO" : "OAUTH");
                }

                Save();
            }
        }

        public PluginUpdateDataSource PluginUpdateDataSource
        {
            get
            {
                // Both keys must exist, or GetValue throws. Convert.ToBoolean accepts "true" or
                // "false" in any case and throws FormatException for other text.
                var pluginUpdateDataSource = new PluginUpdateDataSource
                {
                    Url = GetValue(_userSettings.Settings["PluginUpdateSource"]),
                    Enabled = Convert.ToBoolean(GetValue(_userSettings.Settings["PluginUpdateEnabled"]))
                };

                // The source type is optional. When present it is parsed ignoring case, and a name
                // that is not in UrlSourceType throws ArgumentException.
                var settingsVal = GetValue(_userSettings.Settings["PluginUpdateSourceType"], false);
                if (settingsVal != null)
                {
                    pluginUpdateDataSource.UrlSourceType = (UrlSourceType)Enum.Parse(typeof(UrlSourceType), settingsVal, true);
                }

                return pluginUpdateDataSource;
            }
        }

        public HashSet<string> GetDevelopmentFeaturesEnabled()
        {
            string stringValue = GetValue(_userSettings.Settings["DevelopmentFeaturesEnabled"], false);
            // A missing or empty value returns null, not an empty set, so callers must check for
            // null. For example, "A, B,A" gives {"A","B"}.
            if (string.IsNullOrEmpty(stringValue))
            {
                return null;
            }

            return stringValue.Split(',').Select(i => i.Trim()).ToHashSet();
        }

        private static string ExpandValue(string value)
        {
            // %NAME% tokens are replaced with the values of environment variables, and tokens for
            // undefined variables are left as they are.
            return Environment.ExpandEnvironmentVariables(value);
        }

        /// <summary>
        /// With throwOnNull set to false, a missing key becomes null. Any value that is found
        /// always goes through environment-variable expansion.
        /// </summary>
        private string GetValue(KeyValueConfigurationElement configElement, bool throwOnNull = true)
        {
            if (configElement == null)
            {
                if (throwOnNull)
                {
                    throw new ArgumentNullException(nameof(configElement));
                }

                return null;
            }

            return ExpandValue(configElement.Value);
        }

        private void DefineEnvironmentVariables(IHostApplicationService hostApplicationService)
        {
            Environment.SetEnvironmentVariable("HOST_APPLICATION_TECHNICAL_NAME", hostApplicationService.HostApplicationTechnicalName);

            // Builds a path such as <logging folder>\Log-<HostApplication>-.log and publishes it,
            // so configuration values can refer to it as %SERILOG_DEFAULT_LOG_FILE_TEMPLATE%.
            var defaultLogFileTemplate = Path.Combine(GetDefaultLoggingFolder(hostApplicationService), $"Log-{hostApplicationService.HostApplication}-.log");
            Environment.SetEnvironmentVariable("SERILOG_DEFAULT_LOG_FILE_TEMPLATE", defaultLogFileTemplate);
        }

        private static string GetDefaultLoggingFolder(IHostApplicationService hostApplicationService)
        {
            // SpecialFolderOption.Create makes the local application data folder if it is absent.
            // A subfolder named after the HostApplication value sits under a fixed relative path.
            var loggingFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                    Environment.SpecialFolderOption.Create),
                @"Oracle\Calsato for Model Coordination\" + hostApplicationService.HostApplication.ToString());

            if (!Directory.Exists(loggingFolder))
            {
                Directory.CreateDirectory(loggingFolder);
            }

            return loggingFolder;
        }
    }
}
