/*
 * A project and its access flags, read from camelCase JSON keys unlike the snake_case document
 * types; ToString hands off to a shared formatter.
 */
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto
{
  public class ProjectWithAccessDto
  {
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("shortName")]
    public string ShortName { get; set; }

    [JsonProperty("enabledForBim")]
    public bool EnabledForBim { get; set; }

    [JsonProperty("calvarixProjectAccess")]
    public CalvarixProjectAccess CalvarixProjectAccess { get; set; }

    [JsonProperty("mdmRequired")]
    public bool MdmRequired { get; set; }

    [JsonProperty("grantedMobileAppAccess")]
    public bool GrantedMobileAppAccess { get; set; }

    /// <summary>
    /// Utils.DtoToString receives the whole object and produces the text.
    /// </summary>
    public override string ToString()
    {
      return Utils.DtoToString(this);
    }
  }
}
