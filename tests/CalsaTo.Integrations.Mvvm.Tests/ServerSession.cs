using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Configuration;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.OAuth;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalvarixStub;
using Xunit;

namespace CalsaTo.Integrations.Mvvm.Tests
{
    [CollectionDefinition("Server")]
    public class ServerCollection
    {
        // The sign-in hands its code over one named pipe, so the tests run one after the other.
    }

    /// <summary>
    /// A fresh server replacement on a free loopback port, with Anna Berger (101, ADMIN of project
    /// 1001 "Riverside Clinic") signed in through the product's OAuth client, and the services
    /// built the way the bootstrapper wires them.
    /// </summary>
    public sealed class ServerSession : IDisposable
    {
        public const long ProjectId = 1001;
        public const long Anna = 101, Marco = 102, Lena = 103;
        public static readonly Guid Issue1 = Guid.Parse("9f2d1c3a-0b4e-4a5f-8c6d-1e2f3a4b5c01");
        public static readonly Guid Issue2 = Guid.Parse("9f2d1c3a-0b4e-4a5f-8c6d-1e2f3a4b5c02");
        public static readonly Guid CoordinationRound1 = Guid.Parse("3b1f6c2e-5a7d-4c11-9e2a-0f4d8a6b7c01");

        private readonly CalvarixServer _server = new CalvarixServer();

        public ServerSession(bool signIn = true, HostApplication hostApplication = HostApplication.Revit)
        {
            _server.Start();
            Host = new TestHost(hostApplication);
            AppSettings = new TestAppSettings { SelectedProjectId = ProjectId };
            AppSettings.AddNewPluginDataSource(new PluginDataSource { Name = "Local", InstanceUrl = BaseUrl });
            Logger = LoggingConfiguration.CreateLoggingService(AppSettings, Host);
            ExceptionService = new ExceptionService(Logger);
            BimApi = new BimApiService(ExceptionService, Logger);
            ProjectData = new CommonProjectDataService(BimApi, Logger);
            Permissions = new PermissionService(ProjectData);
            Analytics = new Analytics(AppSettings, Host, BimApi, Logger);
            ErrorHandling = new ErrorHandingService(Logger, ExceptionService);
            if (signIn)
            {
                SignIn().GetAwaiter().GetResult();
            }
        }

        public string BaseUrl => _server.BaseUrl;
        public TestHost Host { get; }
        public TestAppSettings AppSettings { get; }
        public IApplicationLoggingService Logger { get; }
        public ExceptionService ExceptionService { get; }
        public BimApiService BimApi { get; }
        public CommonProjectDataService ProjectData { get; }
        public PermissionService Permissions { get; }
        public Analytics Analytics { get; }
        public ErrorHandingService ErrorHandling { get; }

        public void Dispose() => _server.Stop();

        private async Task SignIn()
        {
            var parameters = new OAuthClientParameters
            {
                AuthenticationServerTargetType = AuthenticationServerTargetType.OktaAuthServer,
                ClientId = "calsato-integrations",
                UsePkce = true,
                ResourceServerUri = BaseUrl,
                EMail = Anna.ToString()
            };
            var oAuthClient = new OAuthClient(new RedirectFollowingBrowser(), AppSettings, Logger, parameters, Host);
            var authenticator = BimApi.CreateAuthenticator(oAuthClient, Logger);
            await authenticator.SignInAsync(CancellationToken.None);
            BimApi.SetupRestClientWithAuthenticator(authenticator, Host, AppSettings, Logger);
            Assert.Equal(AuthenticationResultType.Success, authenticator.AuthenticationResult);
            Assert.NotNull(await BimApi.ActivateAuthenticatedUser(CancellationToken.None));
            await ProjectData.LoadCommonProjectData(ProjectId);
        }

        /// <summary>
        /// Plays the browser and the login proxy: follows the authorization request to its
        /// redirect and hands the code over the pipe, as the proxy does.
        /// </summary>
        private sealed class RedirectFollowingBrowser : IProcessService
        {
            public void LaunchUrl(string url)
            {
                Task.Run(() =>
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.AllowAutoRedirect = false;
                    // A kept-alive connection could reach an earlier test's server on the same port.
                    request.KeepAlive = false;
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        var location = new Uri(response.Headers["Location"]);
                        var code = location.Query.TrimStart('?').Split('&')
                            .Select(p => p.Split('=')).First(p => p[0] == "code")[1];
                        OAuthClient.Server.SendAccessCode(Uri.UnescapeDataString(code));
                    }
                });
            }
        }

        public sealed class TestHost : AbstractHostApplicationService
        {
            public TestHost(HostApplication hostApplication) : base(hostApplication, "1.0")
            {
            }

            public override string HostApplicationShortName => "Test";
            public override string HostApplicationTechnicalName => "TestHost";
            public override bool HasOpenModels() => true;
        }

        public sealed class TestAppSettings : IAppSettings
        {
            private readonly List<PluginDataSource> _pluginDataSources = new List<PluginDataSource>();

            public string UserSettingsSectionPath => "test";
            public IEnumerable<KeyValuePair<string, string>> GetScpLobbySectionSettings() => Enumerable.Empty<KeyValuePair<string, string>>();
            public IEnumerable<KeyValuePair<string, string>> GetUserSectionSettings() => Enumerable.Empty<KeyValuePair<string, string>>();
            public IEnumerable<PluginDataSource> PluginDataSources => _pluginDataSources;
            public void AddNewPluginDataSource(PluginDataSource newDataSource) => _pluginDataSources.Add(newDataSource);
            public string SelectedPluginDataSourceName { get; set; } = "Local";
            public string ProxyServer => null;
            public LoggingOutput LoggingOutput => LoggingOutput.None;
            public long SelectedProjectId { get; set; }
            public bool AuthenticatedLastWithSingleSignOn { get; set; }
            public PluginUpdateDataSource PluginUpdateDataSource => new PluginUpdateDataSource();
            public HashSet<string> GetDevelopmentFeaturesEnabled() => new HashSet<string>();
        }
    }
}
