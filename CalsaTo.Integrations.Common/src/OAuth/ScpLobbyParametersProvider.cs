/*
 * Builds lobby sign-in parameters from the authorization server address and the default client id,
 * leaving ResourceServerUri null.
 */
namespace CalsaTo.Integrations.Common.OAuth
{
    public static class ScpLobbyParametersProvider
    {
        public const string DefaultClientId = "calsato-integrations";

        public static ScpLobbyParameters GetScpLobbyParameters(string scpLobbyAuthenticationServerUri)
        {
            return new ScpLobbyParameters
            {
                AuthenticationServerUri = scpLobbyAuthenticationServerUri,
                ClientId = DefaultClientId
            };
        }
    }
}
