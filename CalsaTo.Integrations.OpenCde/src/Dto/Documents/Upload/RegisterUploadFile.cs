/*
 * Names one file for an upload request by session file id, document id and file name, all set
 * through the constructor and written as snake_case JSON.
 */
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents.Upload
{
  public class RegisterUploadFile
  {
    public RegisterUploadFile(string sessionFileId, string documentId, string fileName)
    {
      SessionFileId = sessionFileId;
      DocumentId = documentId;
      FileName = fileName;
    }

    [JsonProperty("session_file_id")]
    public string SessionFileId { set; get; }

    [JsonProperty("document_id")]
    public string DocumentId { set; get; }

    [JsonProperty("file_name")]
    public string FileName { set; get; }
  }
}
