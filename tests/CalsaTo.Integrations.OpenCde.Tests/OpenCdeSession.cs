using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.IO;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.OAuth;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.Tests;
using CalsaTo.Integrations.OpenCde.Workflows;
using CalvarixStub;
using Prism.DryIoc;
using Xunit;

// One test at a time (the linked CalvarixTestSession.cs sets it): the server also takes the fixed ports 443 and 8087.

namespace CalsaTo.Integrations.OpenCde.Tests
{
    /// <summary>
    /// A CalvarixTestSession whose server also serves 443 over TLS (the OpenCDE client's fixed address), Anna Berger
    /// signed in, and the DocumentsApiHelper built from the container as the workflows build it. The browser steps go
    /// through stubs/browser/xdg-open.
    /// </summary>
    internal sealed class OpenCdeSession : IDisposable
    {
        public const string Riverside = "1001";
        private readonly StringWriter _serverLog = new StringWriter();
        private readonly CalvarixTestSession _calvarix = new CalvarixTestSession(HostApplication.Navisworks);

        static OpenCdeSession()
        {
            // The server's self-signed certificate is trusted for these tests.
            var trusted = CalvarixServer.TlsCertificate.GetCertHashString();
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                errors == SslPolicyErrors.None || certificate?.GetCertHashString() == trusted;
            NetworkUtils.BrowserProcessService = new StandInBrowser();
        }

        /// <summary>tokenLifetime: the lifetime of the tokens of the sign-in (later ones live an hour).</summary>
        public OpenCdeSession(TimeSpan? tokenLifetime = null)
        {
            Server.OpenCdePartSize = 16 * 1024;
            Server.Log = _serverLog;
            Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "opencde-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                Server.AddTlsPort();
                Server.AccessTokenLifetime = tokenLifetime ?? TimeSpan.FromHours(1);
                var authenticator = _calvarix.SignIn(CalvarixTestSession.Anna, clientId: "calsato-integrations", activate: false)
                    .GetAwaiter().GetResult();
                Assert.Equal(AuthenticationResultType.Success, authenticator.AuthenticationResult);
                Server.AccessTokenLifetime = TimeSpan.FromHours(1);

                var container = new DryIocContainerExtension();
                container.RegisterInstance(typeof(IBimApiService), _calvarix.Api);
                container.RegisterInstance(typeof(IApplicationLoggingService), _calvarix.Logger);
                Helper = new DocumentsApiHelper(container);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public CalvarixServer Server => _calvarix.Server;
        public OAuthClientParameters Parameters => _calvarix.Parameters;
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
            _calvarix.Dispose();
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
                start.EnvironmentVariables["CURL_CA_BUNDLE"] = CalvarixServer.TlsCertificatePemFile;
                Process.Start(start);
            }
        }
    }
}
