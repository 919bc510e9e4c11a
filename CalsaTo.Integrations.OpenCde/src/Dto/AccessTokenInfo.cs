/*
 * Holds an OAuth token reply mapped from snake_case JSON keys; DocumentsApiHelper fills it by
 * passing the BIM service's token details through JSON.
 */
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto
{
  public class AccessTokenInfo
  {
    [JsonProperty("access_token")]
    public string AccessToken { set; get; }
    [JsonProperty("refresh_token")]
    public string RefreshToken { set; get; }
    [JsonProperty("token_type")]
    public string TokenType { set; get; }
    [JsonProperty("expires_in")]
    public int ExpiresIn { set; get; }
  }
}
