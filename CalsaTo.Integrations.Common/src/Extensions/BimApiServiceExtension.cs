using System;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.OAuth;

namespace CalsaTo.Integrations.Common.Extensions
{
    public static class BimApiServiceExtension
    {
        /// <summary>
        /// A refresh the authorization server refused means the session is over; any other failure
        /// (the network, a timeout) may pass, so the caller can retry with the token it has.
        /// </summary>
        public static bool CheckIgnoreAccessTokenRefreshFailureForRetry(Exception ex, IApplicationLoggingService logger)
        {
            var ignore = !(ex is OAuthException);
            logger?.LogWarning($"Access token refresh failed ({(ignore ? "retrying with the current token" : "refused")}): {ex.Message}");
            return ignore;
        }
    }
}
