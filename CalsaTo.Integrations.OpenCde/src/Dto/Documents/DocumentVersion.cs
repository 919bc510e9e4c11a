/*
 * One document version read from JSON, combining its identity, file details and follow-up links;
 * the importer joins FileDescription.Name to the chosen folder to build the local download path.
 */
using Newtonsoft.Json;
using System;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents
{
  public class DocumentVersion
  {
    [JsonProperty("version_number")]
    public string VersionNumber;

    [JsonProperty("version_index")]
    public long VersionIndex;

    [JsonProperty("creation_date")]
    public DateTime CreationDate;

    [JsonProperty("title")]
    public string Title;

    [JsonProperty("file_description")]
    public FileDescription FileDescription;

    [JsonProperty("document_id")]
    public string DocumentId;

    [JsonProperty("links")]
    public DocumentVersionLinks Links;
  }
}
