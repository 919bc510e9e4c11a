using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents.Upload 
{
    /// <summary>
    /// Upload file details
    /// </summary>
    public class UploadFileDetails
    {
        /// <summary>
        /// Uniquely identifies a file that has been uploaded along with its size in bytes (Output only)
        /// </summary>
        [JsonProperty("session_file_id")]
        public string SessionFileId { get; set; }

        /// <summary>
        /// Size file in bytes (Output only).
        /// </summary>
        [JsonProperty("size_in_bytes")]
        public long SizeInBytes { get; set; }
    }
}
