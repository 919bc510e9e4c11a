using System;
using System.IO;
using System.IO.Pipes;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;
using Newtonsoft.Json;
using RestSharp;

namespace CalsaTo.Integrations.Common.OAuth
{
    /// <summary>
    /// Signs the user in with the authorization server through the system browser: the browser's
    /// redirect to the login URI scheme starts the Calvarix Login Proxy, which hands the
    /// authorization code back here; the code is then exchanged for tokens.
    /// </summary>
    public class OAuthClient
    {
        public const string RedirectUri = URISchemeUtils.UriScheme + "://callback";
        private readonly IProcessService _processService;
        private readonly IApplicationLoggingService _logger;
        private readonly IHostApplicationService _hostApplicationService;

        public OAuthClient(IProcessService processService, IAppSettings appSettings, IApplicationLoggingService logger,
            OAuthClientParameters parameters, IHostApplicationService hostApplicationService)
        {
            _processService = processService;
            _logger = logger;
            _hostApplicationService = hostApplicationService;
            Parameters = parameters;
        }

        public OAuthClientParameters Parameters { get; }

        private string AuthenticationServerUri => Parameters.AuthenticationServerUri ?? Parameters.ResourceServerUri;

        /// <summary>
        /// Opens the authorization page in the browser, waits for the code the login proxy sends and
        /// exchanges it for tokens. Throws OAuthException when the server refuses the code.
        /// </summary>
        public async Task<AccessTokenDetails> AuthorizeAsync(CancellationToken cancellationToken)
        {
            var codeVerifier = Base64Url(RandomBytes(32));
            var query = "response_type=code" +
                        $"&client_id={Uri.EscapeDataString(Parameters.ClientId)}" +
                        $"&redirect_uri={Uri.EscapeDataString(RedirectUri)}" +
                        $"&state={Base64Url(RandomBytes(16))}";
            if (Parameters.UsePkce)
            {
                var challenge = Base64Url(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(codeVerifier)));
                query += $"&code_challenge={challenge}&code_challenge_method=S256";
            }

            if (Parameters.AuthenticationServerTargetType == AuthenticationServerTargetType.OktaAuthServer && Parameters.EMail != null)
            {
                query += $"&login_hint={Uri.EscapeDataString(Parameters.EMail)}";
            }

            // The pipe listens before the browser opens, so a fast redirect cannot be missed.
            var code = Server.ReceiveAccessCodeAsync(cancellationToken);
            _logger?.LogInformation($"Opening the sign-in page of {AuthenticationServerUri} for {_hostApplicationService?.HostApplication}");
            _processService.LaunchUrl($"{AuthenticationServerUri.TrimEnd('/')}/oauth2/authorize?{query}");

            var request = new RestRequest("oauth2/token", Method.Post)
                .AddParameter("grant_type", "authorization_code")
                .AddParameter("code", await code.ConfigureAwait(false))
                .AddParameter("redirect_uri", RedirectUri);
            if (Parameters.UsePkce)
            {
                request.AddParameter("code_verifier", codeVerifier);
            }

            return await RequestTokensAsync(request, cancellationToken).ConfigureAwait(false);
        }

        public Task<AccessTokenDetails> RefreshAsync(string refreshToken, CancellationToken cancellationToken)
        {
            var request = new RestRequest("oauth2/token", Method.Post)
                .AddParameter("grant_type", "refresh_token")
                .AddParameter("refresh_token", refreshToken);
            return RequestTokensAsync(request, cancellationToken);
        }

        private async Task<AccessTokenDetails> RequestTokensAsync(RestRequest request, CancellationToken cancellationToken)
        {
            request.AddParameter("client_id", Parameters.ClientId);
            using (var client = new RestClient(AuthenticationServerUri))
            {
                var response = await client.ExecuteAsync(request, cancellationToken).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                if (!response.IsSuccessful)
                {
                    throw new OAuthException($"Token request refused ({(int)response.StatusCode}): {response.Content ?? response.ErrorMessage}");
                }

                return JsonConvert.DeserializeObject<AccessTokenDetails>(response.Content);
            }
        }

        private static byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            return bytes;
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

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
