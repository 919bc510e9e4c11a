/*
 * A callback URL from the JSON key "url" and its lifetime from "expires_in".
 */
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents.Upload
{
  public class StartUploadDocumentsFlowCallback
  {
    [JsonProperty("url")]
    public string CallbackUrl { get; set; }

    [JsonProperty("expires_in")]
    public long ExpiresIn { get; set; }
  }
}
