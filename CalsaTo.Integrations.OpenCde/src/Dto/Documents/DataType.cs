using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents
{
  /// <summary>
  /// Data type of a metadata field, as named by the Documents API.
  /// </summary>
  [JsonConverter(typeof(StringEnumConverter))]
  public enum DataType
  {
    [EnumMember(Value = "string")] String,
    [EnumMember(Value = "boolean")] Boolean,
    [EnumMember(Value = "date-time")] DateTime,
    [EnumMember(Value = "date")] Date,
    [EnumMember(Value = "integer32")] Integer32,
    [EnumMember(Value = "integer64")] Integer64,
    [EnumMember(Value = "number")] Number,
    [EnumMember(Value = "url")] Url
  }
}
