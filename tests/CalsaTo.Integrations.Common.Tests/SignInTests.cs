using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Exceptions;
using CalsaTo.Integrations.Common.OAuth;
using CalvarixStub;
using Xunit;

namespace CalsaTo.Integrations.Common.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// The folder of the test assembly, which holds both the browser folder and the login proxy
        /// used below.
        /// </summary>
        private static readonly string TestFolder = Path.GetDirectoryName(typeof(SignInTests).Assembly.Location);

        [Fact]
        public async Task SignInThroughTheBrowserAndTheLoginProxy()
        {
            var path = Environment.GetEnvironmentVariable("PATH");
            // Puts the test's browser folder first on PATH so that XdgOpenBrowser's xdg-open
            // resolves there.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(TestFolder, "browser") + Path.PathSeparator + path);
            Environment.SetEnvironmentVariable("CALSATO_LOGIN_PROXY", Path.Combine(TestFolder, URISchemeUtils.LoginProxyExecutableName));
            try
            {
                using (var session = new CalvarixTestSession())
                {
                    var authenticator = await session.SignIn(CalvarixTestSession.Anna, new XdgOpenBrowser());

                    Assert.Equal(AuthenticationResultType.Success, authenticator.AuthenticationResult);
                    Assert.True(session.Api.UserHasAuthenticated);
                    Assert.Equal(101, session.Api.AuthenticatedUser.userId);
                    Assert.Equal("Berger", session.Api.AuthenticatedUser.userLastName);
                    Assert.Equal(session.InstanceUrl, session.Api.ResourceServerUri);
                }
            }
            finally
            {
                // Restores PATH so later tests see the original search path.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public async Task SignInRefusedByTheServerLeavesTheUserSignedOut()
        {
            using (var session = new CalvarixTestSession())
            {
                var authenticator = await session.SignIn(CalvarixTestSession.Anna, clientId: "unknown-client");

                Assert.Equal(AuthenticationResultType.Refused, authenticator.AuthenticationResult);
                // Refused leaves no token, and the service still reports NotAuthenticated because
                // its REST client is only set up on Success.
                Assert.Null(authenticator.AccessTokenDetails);
                Assert.False(session.Api.UserHasAuthenticated);
                Assert.Equal(AuthenticationResultType.NotAuthenticated, session.Api.AuthenticationResult);
            }
        }

        [Fact]
        public async Task ExpiredAccessTokenIsRefreshed()
        {
            using (var session = new CalvarixTestSession())
            {
                // Set before signing in so the issued token lives one second; the 1100 ms sleep
                // below outlives it.
                session.Server.AccessTokenLifetime = TimeSpan.FromSeconds(1);
                await session.SignIn(CalvarixTestSession.Anna);
                var first = session.Api.GetAccessTokenDetails();

                Thread.Sleep(1100);
                var projects = await session.Api.GetProjects(CancellationToken.None);

                Assert.Single(projects);
                // The call succeeds with a new access token while the refresh token stays the
                // same.
                Assert.NotEqual(first.access_token, session.Api.GetAccessTokenDetails().access_token);
                Assert.Equal(first.refresh_token, session.Api.GetAccessTokenDetails().refresh_token);
            }
        }

        [Fact]
        public async Task LogoutClearsTheSession()
        {
            using (var session = new CalvarixTestSession())
            {
                await session.SignIn(CalvarixTestSession.Anna);
                // Captured before logout, so the test can check that logout cancels it.
                var running = session.Api.CancellationTokenSource.Token;

                session.Api.LogoutUser();

                Assert.False(session.Api.UserHasAuthenticated);
                Assert.Null(session.Api.AuthenticatedUser);
                Assert.Null(session.Api.GetAccessTokenDetails());
                // With the REST client gone, the next API call throws BIMClientException.
                Assert.Null(session.Api.RestClient);
                Assert.True(running.IsCancellationRequested);
                await Assert.ThrowsAsync<BIMClientException>(() => session.Api.GetProjects(CancellationToken.None));
            }
        }

        [Fact]
        public async Task SessionTheServerNoLongerKnowsRequiresDisconnect()
        {
            using (var session = new CalvarixTestSession())
            {
                await session.SignIn(CalvarixTestSession.Anna);
                // A restarted server knows neither the access nor the refresh token.
                session.Server.Stop();
                var restarted = new CalvarixServer(session.Server.Port);
                restarted.Start();
                try
                {
                    var error = await Assert.ThrowsAsync<BIMClientException>(() => session.Api.GetProjects(CancellationToken.None));

                    // The server's 401 marks the session for disconnect and for a reconnect
                    // warning.
                    Assert.Equal(System.Net.HttpStatusCode.Unauthorized, error.StatusCode);
                    Assert.True(session.Api.RequireDisconnect);
                    Assert.True(session.Api.ShowReconnectWarning);
                }
                finally
                {
                    // Stops the replacement server even when an assertion fails.
                    restarted.Stop();
                }
            }
        }
    }
}
