/*
 * An upload session reply with upload and server contexts and, for each file, its session file id,
 * the part instructions, and the completion and cancellation links.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents.Upload
{
  public class DocumentsToUpload
  {
    [JsonProperty("upload_context")]
    public string UploadContext { get; set; }

    [JsonProperty("server_context")]
    public string ServerContext { get; set; }

    [JsonProperty("documents_to_upload")]
    public List<DocumentToUpload> Documents { get; set; }
  }

  /// <summary>
  /// Per-file upload plan carrying the same session_file_id key that RegisterUploadFile sends.
  /// </summary>
  public class DocumentToUpload
  {
    [JsonProperty("session_file_id")]
    public string SessionFileId { get; set; }

    [JsonProperty("upload_file_parts")]
    public List<UploadFilePartInstruction> UploadFileParts { get; set; }

    [JsonProperty("upload_completion")]
    public LinkData UploadCompletion { get; set; }

    [JsonProperty("upload_cancellation")]
    public LinkData UploadCancellation { get; set; }
  }
}
