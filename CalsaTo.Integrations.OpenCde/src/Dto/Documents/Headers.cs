/*
 * Named string pairs under a JSON "values" key; HeaderValue can be built from both parts or left
 * empty, and ToString prints both.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents
{
  public class Headers
  {
    [JsonProperty("values")]
    public List<HeaderValue> Values { set; get; }
  }

  public class HeaderValue
  {
    public HeaderValue(string name, string value)
    {
      Name = name;
      Value = value;
    }

    /// <summary>
    /// With two constructors, Json.NET uses this parameterless one and then sets the properties by
    /// their JSON keys.
    /// </summary>
    public HeaderValue()
    {
    }

    [JsonProperty("name")]
    public string Name { set; get; }

    [JsonProperty("value")]
    public string Value { set; get; }

    public override string ToString()
    {
      return $"HeaderValue {{name='{Name}', value='{Value}'}}";
    }
  }
}
