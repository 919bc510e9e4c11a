using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.IO;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.OAuth;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.OpenCde.Workflows;
using CalvarixStub;
using Prism.DryIoc;
using Serilog;
using Xunit;

// The server takes the fixed ports 443 and 8087 and the sign-in one named pipe: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalsaTo.Integrations.OpenCde.Tests
{
    /// <summary>
    /// The server replacement on a free loopback port and on 443 over TLS (the OpenCDE client's fixed address), Anna
    /// Berger signed in through the product's OAuth client and API service, and the DocumentsApiHelper built from the
    /// container as the workflows build it. The browser steps go through stubs/browser/xdg-open.
    /// </summary>
    internal sealed class OpenCdeSession : IDisposable
    {
        public const string Riverside = "1001";
        private static readonly string Certificates =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener");
        private readonly StringWriter _serverLog = new StringWriter();

        static OpenCdeSession()
        {
            // The server's self-signed certificate (written by .ci/test) is trusted for these tests.
            var trusted = new X509Certificate2(Path.Combine(Certificates, "443.cer")).GetCertHashString();
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                errors == SslPolicyErrors.None || certificate?.GetCertHashString() == trusted;
            NetworkUtils.BrowserProcessService = new StandInBrowser();
        }

        /// <summary>tokenLifetime: the lifetime of the tokens of the sign-in (later ones live an hour).</summary>
        public OpenCdeSession(TimeSpan? tokenLifetime = null)
        {
            Server = new CalvarixServer { OpenCdePartSize = 16 * 1024, Log = _serverLog };
            Server.Start();
            Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "opencde-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                Server.AddTlsPort();
                Helper = SignIn(tokenLifetime);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        private DocumentsApiHelper SignIn(TimeSpan? tokenLifetime)
        {
            var logger = new ApplicationLoggingService(HostApplication.Navisworks, new LoggerConfiguration().CreateLogger());
            var api = new BimApiService(new ExceptionService(logger), logger);
            Parameters = new OAuthClientParameters
            {
                AuthenticationServerTargetType = AuthenticationServerTargetType.OktaAuthServer,
                ClientId = "calsato-integrations",
                UsePkce = true,
                ResourceServerUri = Server.BaseUrl,
                EMail = "anna.berger@berger-arch.example"
            };
            Server.AccessTokenLifetime = tokenLifetime ?? TimeSpan.FromHours(1);
            var authenticator = api.CreateAuthenticator(new OAuthClient(new RedirectFollowingBrowser(), null, logger, Parameters, null), logger);
            authenticator.SignInAsync(new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token).GetAwaiter().GetResult();
            Assert.Equal(AuthenticationResultType.Success, authenticator.AuthenticationResult);
            Server.AccessTokenLifetime = TimeSpan.FromHours(1);
            api.SetupRestClientWithAuthenticator(authenticator, null, null, logger);

            var container = new DryIocContainerExtension();
            container.RegisterInstance(typeof(IBimApiService), api);
            container.RegisterInstance(typeof(IApplicationLoggingService), logger);
            return new DocumentsApiHelper(container);
        }

        public CalvarixServer Server { get; }
        public OAuthClientParameters Parameters { get; private set; }
        public DocumentsApiHelper Helper { get; }
        public string Folder { get; }
        public string ServerLog => _serverLog.ToString();

        /// <summary>A file of random bytes in the session's folder.</summary>
        public string WriteFile(string name, int size)
        {
            var content = new byte[size];
            new Random(size).NextBytes(content);
            var path = Path.Combine(Folder, name);
            File.WriteAllBytes(path, content);
            return path;
        }

        public void Dispose()
        {
            Server.Stop();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// The browser: stubs/browser/xdg-open, started as a desktop starts it (Mono's Process.Start(url) cannot),
        /// with curl trusting the server's certificate.
        /// </summary>
        private sealed class StandInBrowser : IProcessService
        {
            public void LaunchUrl(string url)
            {
                var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(folder.FullName, "stubs", "browser", "xdg-open")))
                {
                    folder = folder.Parent;
                }

                var start = new ProcessStartInfo(Path.Combine(folder.FullName, "stubs", "browser", "xdg-open"), $"\"{url}\"")
                    { UseShellExecute = false };
                start.EnvironmentVariables["CURL_CA_BUNDLE"] = Path.Combine(Certificates, "443.pem");
                Process.Start(start);
            }
        }

        /// <summary>
        /// Plays the browser and the login proxy in the sign-in: follows the authorization request to its redirect
        /// and hands the code over the pipe, as the proxy does.
        /// </summary>
        private sealed class RedirectFollowingBrowser : IProcessService
        {
            public void LaunchUrl(string url)
            {
                Task.Run(() =>
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.AllowAutoRedirect = false;
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        OAuthClient.Server.SendAccessCode(HttpUtility.ParseQueryString(new Uri(response.Headers["Location"]).Query)["code"]);
                    }
                });
            }
        }
    }
}
