/*
 * Wraps an OAuthClient as a RestSharp authenticator. SignInAsync gets the first tokens and records
 * the outcome. Each request then gets a bearer header from the stored tokens, which are refreshed
 * first when they have expired. AccessTokenDetails is the state shared by sign-in, refresh and
 * request signing.
 */
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Logging;
using RestSharp;
using RestSharp.Authenticators;

namespace CalsaTo.Integrations.Common.OAuth
{
    /// <summary>
    /// Signs requests with the bearer token from the OAuth sign-in, refreshing it once it expires.
    /// </summary>
    public class CalvarixOAuth2Authenticator : IAuthenticator
    {
        private readonly OAuthClient _oAuthClient;
        private readonly IApplicationLoggingService _logger;

        public CalvarixOAuth2Authenticator(OAuthClient oAuthClient, IApplicationLoggingService logger)
        {
            _oAuthClient = oAuthClient;
            _logger = logger;
        }

        /// <summary>
        /// Stays NotAuthenticated until a sign-in ends; exceptions other than OAuthException leave
        /// it as it was.
        /// </summary>
        public AuthenticationResultType AuthenticationResult { get; private set; }
        public AccessTokenDetails AccessTokenDetails { get; private set; }
        public string ResourceServerUri => _oAuthClient.Parameters.ResourceServerUri;

        /// <summary>
        /// A code or token the server refuses leaves AuthenticationResult at Refused; cancellation
        /// propagates.
        /// </summary>
        public async Task SignInAsync(CancellationToken cancellationToken)
        {
            try
            {
                AccessTokenDetails = await _oAuthClient.AuthorizeAsync(cancellationToken).ConfigureAwait(false);
                AuthenticationResult = AuthenticationResultType.Success;
            }
            catch (OAuthException ex)
            {
                _logger?.LogError(ex, "Sign-in refused");
                AuthenticationResult = AuthenticationResultType.Refused;
            }
        }

        public async Task RefreshAccessTokenAsync()
        {
            // Replaces the stored tokens with the server's answer. This call cannot be cancelled,
            // and a refused refresh throws OAuthException to the caller.
            AccessTokenDetails = await _oAuthClient.RefreshAsync(AccessTokenDetails?.refresh_token, CancellationToken.None).ConfigureAwait(false);
            _logger?.LogDebug("Access token refreshed");
        }

        public async ValueTask Authenticate(IRestClient client, RestRequest request)
        {
            // IsExpired counts from ReceivedUtc, which is set when the tokens are deserialized. A
            // token with expires_in 3600 is therefore refreshed on the first request an hour after
            // it arrived.
            if (AccessTokenDetails?.IsExpired == true)
            {
                await RefreshAccessTokenAsync().ConfigureAwait(false);
            }

            request.AddOrUpdateHeader("Authorization", $"Bearer {AccessTokenDetails?.access_token}");
        }
    }
}
