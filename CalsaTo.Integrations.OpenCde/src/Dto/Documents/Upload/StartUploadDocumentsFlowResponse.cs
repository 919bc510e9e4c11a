using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents.Upload
{
    /// <summary>
    /// Upload intro instructions.
    /// </summary>
    public class StartUploadDocumentsFlowResponse
    {
        /// <summary>
        /// URL to the ui the client should redirect the browser to on success. This URL will not be a long lived resource and will expire after the amount of time specified in the response.
        /// </summary>
        [JsonProperty("upload_ui_url")]
        public string UploadUiUrl { get; set; }

        /// <summary>
        /// The amount of time in seconds this upload session will remain valid for.
        /// </summary>
        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }

        /// <summary>
        /// The maximum file size limit in bytes of the files supported by the file agent.
        /// </summary>
        [JsonProperty("max_size_in_bytes")]
        public long MaxSizeInBytes { get; set; }
    }
}
