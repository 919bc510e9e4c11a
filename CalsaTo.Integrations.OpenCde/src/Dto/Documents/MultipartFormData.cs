/*
 * Two byte arrays, a prefix and a suffix, which Json.NET reads from base64 strings.
 */
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents
{
  public class MultipartFormData
  {
    [JsonProperty("prefix")]
    public byte[] Prefix { get; set; }

    [JsonProperty("suffix")]
    public byte[] Suffix { get; set; }
  }
}
