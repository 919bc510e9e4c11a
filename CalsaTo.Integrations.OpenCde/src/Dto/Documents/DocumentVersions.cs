/*
 * Pairs a server context with a list of document versions, and gives the set of links a version
 * carries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents
{
  public class DocumentVersions
  {
    [JsonProperty("server_context")]
    public string ServerContext { get; set; }

    [JsonProperty("documents")]
    public List<DocumentVersion> Versions { get; set; }
  }

  /// <summary>
  /// Each link is a LinkData with one URL; Json.NET leaves a field null when its key is absent from
  /// the reply.
  /// </summary>
  public class DocumentVersionLinks
  {
    [JsonProperty("document_version")]
    public LinkData DocumentVersion;

    [JsonProperty("document_version_metadata")]
    public LinkData DocumentVersionMetadata;

    [JsonProperty("document_versions")]
    public LinkData DocumentVersions;

    [JsonProperty("document_version_download")]
    public LinkData DocumentVersionDownload;

    [JsonProperty("document_details")]
    public LinkData DocumentDetails;
  }
}
