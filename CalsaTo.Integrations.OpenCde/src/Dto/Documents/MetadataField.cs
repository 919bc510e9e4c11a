/*
 * One named metadata entry whose value is a list of strings, tagged with a DataType read from
 * JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents
{
  public class MetadataField
  {
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("value")]
    public List<string> Value { get; set; }

    [JsonProperty("data_type")]
    public DataType DataType { get; set; }
  }
}
