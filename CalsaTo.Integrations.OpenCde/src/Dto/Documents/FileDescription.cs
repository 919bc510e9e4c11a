/*
 * Size and name of a stored file; the importer sanitizes Name before saving it.
 */
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents
{
  public class FileDescription
  {
    [JsonProperty("size_in_bytes")]
    public long SizeInBytes { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }
  }
}
