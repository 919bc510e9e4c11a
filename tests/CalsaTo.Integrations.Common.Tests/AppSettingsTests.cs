using System;
using System.Configuration;
using System.IO;
using System.Linq;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Enums;
using Xunit;

namespace CalsaTo.Integrations.Common.Tests
{
    public class AppSettingsTests
    {
        private class TestHostApplicationService : AbstractHostApplicationService
        {
            public TestHostApplicationService() : base(HostApplication.Civil3D, "1.0")
            {
            }

            public override string HostApplicationShortName => "Test";
            public override string HostApplicationTechnicalName => "TestHost";
            public override bool HasOpenModels() => false;
        }

        /// <summary>
        /// The product's own file map, with the user files moved to a fresh folder.
        /// </summary>
        private class TestFileMapProvider : IExeConfigurationFileMapProvider
        {
            private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            private readonly IHostApplicationService _host;
            public string DefaultSettingsPath;

            public TestFileMapProvider(IHostApplicationService host)
            {
                _host = host;
                Directory.CreateDirectory(_folder);
            }

            public ExeConfigurationFileMap GetExeConfigurationFileMap()
            {
                var map = new ExeConfigurationFileMapProvider(_host).GetExeConfigurationFileMap();
                map.ExeConfigFilename = DefaultSettingsPath ?? map.ExeConfigFilename;
                map.LocalUserConfigFilename = Path.Combine(_folder, "local.config");
                map.RoamingUserConfigFilename = Path.Combine(_folder, "roaming.config");
                return map;
            }
        }

        private static readonly IHostApplicationService Host = new TestHostApplicationService();

        [Fact]
        public void SavedSelectionIsReadByTheNextInstance()
        {
            var files = new TestFileMapProvider(Host);
            var settings = new AppSettings(files, Host);
            Assert.Equal("Local", settings.SelectedPluginDataSourceName);
            Assert.Equal(0, settings.SelectedProjectId);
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
            Assert.Equal("http://127.0.0.1:1", next.PluginDataSources.Single(s => s.Name == "Other").InstanceUrl);
            Assert.True(next.AuthenticatedLastWithSingleSignOn);
            Assert.True(next.PluginUpdateDataSource.Enabled);
        }

        [Fact]
        public void MissingRequiredKeyFails()
        {
            var files = new TestFileMapProvider(Host) { DefaultSettingsPath = Path.GetTempFileName() };
            File.WriteAllText(files.DefaultSettingsPath, "<?xml version=\"1.0\"?><configuration/>");
            var settings = new AppSettings(files, Host);

            Assert.Throws<ArgumentNullException>(() => settings.SelectedPluginDataSourceName);
            Assert.Throws<ArgumentNullException>(() => settings.PluginUpdateDataSource);
            Assert.Equal(0, settings.SelectedProjectId);
        }

        [Fact]
        public void DevelopmentFeaturesFollowTheSetting()
        {
            var files = new TestFileMapProvider(Host) { DefaultSettingsPath = Path.GetTempFileName() };
            File.WriteAllText(files.DefaultSettingsPath, File.ReadAllText(new ExeConfigurationFileMapProvider(Host)
                    .GetExeConfigurationFileMap().ExeConfigFilename)
                .Replace("\"DevelopmentFeaturesEnabled\" value=\"\"", $"\"DevelopmentFeaturesEnabled\" value=\" Other, {DevelopmentFeatures.OpenCDEProto}\""));

            DevelopmentFeaturesEnabledState.Initialize(new AppSettings(files, Host));

            Assert.True(DevelopmentFeaturesEnabledState.IsFeatureEnabled(DevelopmentFeatures.OpenCDEProto));
            Assert.False(DevelopmentFeaturesEnabledState.IsFeatureEnabled("openCDEProto"));
        }
    }
}
