/*
 * A server context with the document versions chosen in it, read from the "documents" JSON key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents
{
  public class SelectedDocuments
  {
    [JsonProperty("server_context")]
    public string ServerContext { get; set; }

    [JsonProperty("documents")]
    public List<DocumentVersion> DocumentVersions { get; set; }
  }
}
