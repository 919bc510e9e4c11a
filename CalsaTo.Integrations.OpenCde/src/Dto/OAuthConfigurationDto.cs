/*
 * OAuth2 authorization and token endpoint URLs, mapped from the oauth2_auth_url and
 * oauth2_token_url JSON keys.
 */
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto
{
  public class OAuthConfigurationDto
  {
    #region Properties

    [JsonProperty("oauth2_auth_url")]
    public string AuthorizationEndpoint { get; set; }

    [JsonProperty("oauth2_token_url")]
    public string TokenEndpoint { get; set; }
    
    #endregion
  }
}
