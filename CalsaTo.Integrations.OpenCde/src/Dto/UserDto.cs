/*
 * A user's string id and name, read from JSON.
 */
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto
{
  public class UserDto
  {
    [JsonProperty("id")]
    public string Id { set; get; }

    [JsonProperty("name")]
    public string Name { set; get; }
  }
}
