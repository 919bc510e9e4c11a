/*
 * Wraps the list of metadata fields found under a JSON "metadata" key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents
{
  public class DocumentMetadata
  {
    [JsonProperty("metadata")]
    public List<MetadataField> MetadataList { get; set; }
  }
}
