/*
 * Settings the OAuthClient signs in with. The SCP Lobby constructor copies the lobby's two server
 * URIs and client id and turns PKCE on, leaving EMail null and the target type at its default,
 * AutodeskAuthServer.
 */
namespace CalsaTo.Integrations.Common.OAuth
{
    public class OAuthClientParameters
    {
        public OAuthClientParameters()
        {
        }

        public OAuthClientParameters(ScpLobbyParameters scpLobbyParameters)
        {
            AuthenticationServerUri = scpLobbyParameters.AuthenticationServerUri;
            ClientId = scpLobbyParameters.ClientId;
            ResourceServerUri = scpLobbyParameters.ResourceServerUri;
            UsePkce = true;
        }

        public AuthenticationServerTargetType AuthenticationServerTargetType { get; set; }
        public string ClientId { get; set; }
        public bool UsePkce { get; set; }
        public string ResourceServerUri { get; set; }
        /// <summary>
        /// Sent as login hint only for Okta servers.
        /// </summary>
        public string EMail { get; set; }

        /// <summary>
        /// The authorization server; the resource server serves it when none is set.
        /// </summary>
        public string AuthenticationServerUri { get; set; }
    }
}
