/*
 * A single URL read from a JSON "url" key.
 */
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents
{
  public class LinkData
  {
    [JsonProperty("url")]
    public string Url { get; set; }
  }
}
