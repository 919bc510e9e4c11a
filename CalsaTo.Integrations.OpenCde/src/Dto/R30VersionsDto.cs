/*
 * A list of API versions, each with its id, API id, detailed version text and base URL; the public
 * fields and the properties are both mapped by JsonProperty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalsaTo.Integrations.OpenCde.Dto
{
  public class R30VersionDto
  {
    [JsonProperty("detailed_version")]
    public string DetailedVersion;

    [JsonProperty("api_base_url")]
    public string ApiBaseUrl;

    [JsonProperty("version_id")]
    public string Version { set; get; }

    [JsonProperty("api_id")]
    public string ApiId { set; get; }
  }

  public class R30VersionsDto
  {
    [JsonProperty("versions")]
    public List<R30VersionDto> Versions { set; get; }
  }
}
