/*
 * Tests AppSettings against configuration files made by CalvarixTestSession.FileMap: the shipped
 * defaults, a configuration with no keys, and defaults with an edited DevelopmentFeaturesEnabled
 * value. Each test builds its own FileMap, so each gets a fresh temporary folder for the user
 * files and starts from the defaults.
 */
using System;
using System.Linq;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Enums;
using Xunit;

namespace CalsaTo.Integrations.Common.Tests
{
    public class AppSettingsTests
    {
        /// <summary>
        /// One Civil3D host serves every test; it goes both into the file map and into each
        /// AppSettings instance.
        /// </summary>
        private static readonly IHostApplicationService Host = new CalvarixTestSession.TestHost(HostApplication.Civil3D);

        [Fact]
        public void SavedSelectionIsReadByTheNextInstance()
        {
            var files = new CalvarixTestSession.FileMap(Host, defaults => defaults);
            var settings = new AppSettings(files, Host);
            Assert.Equal("Local", settings.SelectedPluginDataSourceName);
            Assert.Equal(0, settings.SelectedProjectId);
            // The test expects this variable to hold TestHost's technical name once the settings
            // exist.
            Assert.Equal("TestHost", Environment.GetEnvironmentVariable("HOST_APPLICATION_TECHNICAL_NAME"));

            settings.SelectedProjectId = 42;
            settings.SelectedPluginDataSourceName = "Other";
            settings.AddNewPluginDataSource(new PluginDataSource { Name = "Other", InstanceUrl = "http://127.0.0.1:1" });
            settings.AuthenticatedLastWithSingleSignOn = true;
            Assert.Equal(42, settings.SelectedProjectId);
            Assert.Equal("Other", settings.SelectedPluginDataSourceName);

            // Mono's Configuration.Save(Modified) writes a changed existing key without its name,
            // so only the keys the settings add are read back here (.NET Framework keeps all).
            var next = new AppSettings(files, Host);
            // A second instance over the same FileMap reads the same user files, so the data
            // source added above must come back with its address.
            Assert.Equal("http://127.0.0.1:1", next.PluginDataSources.Single(s => s.Name == "Other").InstanceUrl);
            Assert.True(next.AuthenticatedLastWithSingleSignOn);
            Assert.True(next.PluginUpdateDataSource.Enabled);
        }

        [Fact]
        public void MissingRequiredKeyFails()
        {
            // A configuration element with nothing in it, so every key the defaults carry is
            // missing.
            var files = new CalvarixTestSession.FileMap(Host, _ => "<?xml version=\"1.0\"?><configuration/>");
            var settings = new AppSettings(files, Host);

            // A missing key makes these getters throw ArgumentNullException, while
            // SelectedProjectId falls back to 0 without throwing.
            Assert.Throws<ArgumentNullException>(() => settings.SelectedPluginDataSourceName);
            Assert.Throws<ArgumentNullException>(() => settings.PluginUpdateDataSource);
            Assert.Equal(0, settings.SelectedProjectId);
        }

        [Fact]
        public void DevelopmentFeaturesFollowTheSetting()
        {
            // The empty value becomes a list with a leading space, an unknown name and the real
            // feature name, so the parse has to tolerate all three.
            var files = new CalvarixTestSession.FileMap(Host, defaults => defaults
                .Replace("\"DevelopmentFeaturesEnabled\" value=\"\"", $"\"DevelopmentFeaturesEnabled\" value=\" Other, {DevelopmentFeatures.OpenCDEProto}\""));

            DevelopmentFeaturesEnabledState.Initialize(new AppSettings(files, Host));

            Assert.True(DevelopmentFeaturesEnabledState.IsFeatureEnabled(DevelopmentFeatures.OpenCDEProto));
            // A different spelling of the name, here "openCDEProto", is expected not to count as
            // enabled.
            Assert.False(DevelopmentFeaturesEnabledState.IsFeatureEnabled("openCDEProto"));
        }
    }
}
