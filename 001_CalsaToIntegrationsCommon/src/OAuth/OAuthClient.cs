using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Common.OAuth
{
    /// <summary>
    /// Signs the user in with the authorization server through the system browser.
    /// </summary>
    public partial class OAuthClient
    {
        /// <summary>
        /// The hand-over of the authorization code from the Calvarix Login Proxy, which the browser
        /// starts with the redirect URL, to the plug-in waiting in its sign-in: a named pipe.
        /// </summary>
        public static class Server
        {
            public const string AccessCodePipeName = "CalsaTo.Integrations.OAuth.AccessCode";
            private const int ConnectTimeoutMs = 10000;

            /// <summary>
            /// Login proxy side: hands the code to the waiting plug-in. Throws TimeoutException when
            /// no plug-in waits.
            /// </summary>
            public static void SendAccessCode(string code)
            {
                using (var pipe = new NamedPipeClientStream(".", AccessCodePipeName, PipeDirection.Out))
                {
                    pipe.Connect(ConnectTimeoutMs);
                    using (var writer = new StreamWriter(pipe))
                    {
                        writer.WriteLine(code);
                    }
                }
            }

            /// <summary>
            /// Plug-in side: waits until the login proxy sends a code and returns it.
            /// </summary>
            public static async Task<string> ReceiveAccessCodeAsync(CancellationToken cancellationToken)
            {
                using (var pipe = new NamedPipeServerStream(AccessCodePipeName, PipeDirection.In, 1,
                           PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                {
                    await pipe.WaitForConnectionAsync(cancellationToken).ConfigureAwait(false);
                    using (var reader = new StreamReader(pipe))
                    {
                        return (await reader.ReadLineAsync().ConfigureAwait(false))?.Trim();
                    }
                }
            }
        }
    }
}
