/*
 * Runs the login proxy from the test output folder under mono and checks its exit codes:
 * installing registers it for the login URI scheme, and a callback link with no code exits with
 * 100.
 */
using System.Diagnostics;
using System.IO;
using CalsaTo.Integrations.Common.OAuth;
using Xunit;

namespace CalsaTo.Integrations.Common.Tests
{
    public class LoginProxyTests
    {
        private static readonly string ProxyPath = Path.Combine(
            Path.GetDirectoryName(typeof(LoginProxyTests).Assembly.Location), URISchemeUtils.LoginProxyExecutableName);

        /// <summary>
        /// Quotes the path and the argument so each reaches the proxy as one argument, then waits
        /// and returns the exit code.
        /// </summary>
        private static int RunProxy(string argument)
        {
            using (var process = Process.Start(new ProcessStartInfo("mono", $"\"{ProxyPath}\" \"{argument}\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void InstallRegistersTheRunningProxyForTheLoginScheme()
        {
            Assert.Equal(0, RunProxy("install"));

            // After installing, the path registered for the scheme is the proxy the test just ran.
            Assert.Equal(ProxyPath, URISchemeUtils.GetRegisteredUriSchemeApplicationPath(null));
        }

        [Fact]
        public void LoginLinkWithoutACodeFails()
        {
            Assert.Equal(100, RunProxy($"{URISchemeUtils.UriScheme}://callback?state=x"));
        }
    }
}
