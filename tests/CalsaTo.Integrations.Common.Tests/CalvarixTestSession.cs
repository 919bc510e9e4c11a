using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using CalsaTo.Integrations.Common.Configuration;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.OAuth;
using CalsaTo.Integrations.Common.Services;
using CalvarixStub;
using Xunit;

// The sign-ins share one named pipe for the login proxy's hand-over, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalsaTo.Integrations.Common.Tests
{
    /// <summary>
    /// The Calvarix stand-in on a free loopback port, the plug-in's settings pointing at it (the
    /// product's DefaultSettings.config with the server's address) and the API service; signs in
    /// as the plug-in's sign-in manager does.
    /// </summary>
    internal sealed class CalvarixTestSession : IDisposable
    {
        public const string Anna = "anna.berger@berger-arch.example";
        public const string Tom = "tom.walsh@walsh-build.example";
        public const long Riverside = 1001;

        public CalvarixTestSession(HostApplication hostApplication = HostApplication.Revit)
        {
            Server = new CalvarixServer();
            Server.Start();
            Host = new TestHost(hostApplication);
            AppSettings = new AppSettings(new FileMap(Host, defaults => defaults.Replace("http://127.0.0.1:5055", Server.BaseUrl)), Host);
            Logger = LoggingConfiguration.CreateLoggingService(AppSettings, Host);
            Api = new BimApiService(new ExceptionService(Logger), Logger, null);
        }

        public CalvarixServer Server { get; }
        public IHostApplicationService Host { get; }
        public IAppSettings AppSettings { get; }
        public IApplicationLoggingService Logger { get; }
        public BimApiService Api { get; }
        public OAuthClientParameters Parameters { get; private set; }

        public string InstanceUrl =>
            AppSettings.PluginDataSources.Single(s => s.Name == AppSettings.SelectedPluginDataSourceName).InstanceUrl;

        /// <summary>
        /// The steps of SignInManager.InitiateLogin from the authenticator on; the browser is the
        /// given one, or a quick in-process one that hands the code over as the login proxy does.
        /// activate: whether the signed-in user is then read, as the sign-in manager does.
        /// </summary>
        public async Task<CalvarixOAuth2Authenticator> SignIn(string email, IProcessService browser = null,
            string clientId = "YOUR_CLIENT_ID", bool activate = true)
        {
            Parameters = new OAuthClientParameters
            {
                AuthenticationServerTargetType = AuthenticationServerTargetType.OktaAuthServer,
                ClientId = clientId,
                EMail = email,
                UsePkce = true,
                ResourceServerUri = InstanceUrl
            };
            var oAuthClient = new OAuthClient(browser ?? new InProcessBrowser(), AppSettings, Logger, Parameters, Host);
            var authenticator = Api.CreateAuthenticator(oAuthClient, Logger);
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                await authenticator.SignInAsync(timeout.Token);
                if (authenticator.AuthenticationResult == AuthenticationResultType.Success)
                {
                    Api.SetupRestClientWithAuthenticator(authenticator, Host, AppSettings, Logger);
                    if (activate)
                    {
                        await Api.ActivateAuthenticatedUser(timeout.Token);
                    }
                }
            }

            return authenticator;
        }

        public void Dispose()
        {
            Api.LogoutUser();
            Server.Stop();
        }

        internal sealed class TestHost : AbstractHostApplicationService
        {
            public TestHost(HostApplication hostApplication) : base(hostApplication, "2024")
            {
            }

            public override string HostApplicationShortName => "Test";
            public override string HostApplicationTechnicalName => "TestHost";
            public override bool HasOpenModels() => false;
        }

        /// <summary>
        /// The product's DefaultSettings.config as the given edit leaves it (the session's: with the
        /// server's address instead of the default one); the user files in a fresh folder.
        /// </summary>
        internal sealed class FileMap : IExeConfigurationFileMapProvider
        {
            private readonly ExeConfigurationFileMap _map;

            public FileMap(IHostApplicationService host, Func<string, string> editDefaults)
            {
                var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                _map = new ExeConfigurationFileMapProvider(host).GetExeConfigurationFileMap();
                var defaults = Path.Combine(folder, ExeConfigurationFileMapProvider.DefaultSettingsFileName);
                File.WriteAllText(defaults, editDefaults(File.ReadAllText(_map.ExeConfigFilename)));
                _map.ExeConfigFilename = defaults;
                _map.LocalUserConfigFilename = Path.Combine(folder, "local.config");
                _map.RoamingUserConfigFilename = Path.Combine(folder, "roaming.config");
            }

            public ExeConfigurationFileMap GetExeConfigurationFileMap() => _map;
        }

        /// <summary>
        /// Follows the authorization page's redirect and hands the code to the waiting plug-in.
        /// </summary>
        private sealed class InProcessBrowser : IProcessService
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
                        var code = HttpUtility.ParseQueryString(new Uri(response.Headers["Location"]).Query)["code"];
                        OAuthClient.Server.SendAccessCode(code);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Opens URLs with the xdg-open on PATH, as a desktop does (Mono's Process.Start(url) cannot).
    /// </summary>
    internal sealed class XdgOpenBrowser : IProcessService
    {
        public void LaunchUrl(string url)
        {
            Process.Start(new ProcessStartInfo("xdg-open", url) { UseShellExecute = false });
        }
    }
}
