using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents.Upload
{
    /// <summary>
    /// File part(s) upload instruction
    /// </summary>
    public class UploadFilePartInstruction
    {
        /// <summary>
        /// The URL to upload the file to (Output only).
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }

        /// <summary>
        /// The method (i.e. the HTTP verb) to use when performing the upload i.e. POST / PUT / PATCH (Output only).
        /// </summary>
        [JsonProperty("http_method")]
        public string HttpMethod { get; set; }

        /// <summary>
        /// Additional headers that will need to be sent when uploading the file to the specified URL (Output only).
        /// </summary>
        [JsonProperty("additional_headers")]
        public Headers AdditionalHeaders { get; set; }

        /// <summary>
        /// Should the client send it's authorisation details to the specified URL (Output only).
        /// </summary>
        [JsonProperty("include_authorization")]
        public bool IncludeAuthorization { get; set; }

        /// <summary>
        /// When using the AC Docs Upload Agent, the file will be uploaded using a single HTTP request.
        /// In this case, we must encode the upload properly
        /// </summary>
        [JsonProperty("multipart_form_data")]
        public MultipartFormData MultipartFormData { get; set; }

        /// <summary>
        /// The start (inclusive) of bytes that the client should send to the endpoint above (Output only).
        /// This is probably useful for follow-up implementations.
        /// There is no plan to handle chunked upload in this current version.
        /// </summary>
        [JsonProperty("content_range_start")]
        public long ContentRangeStart { get; set; }

        /// <summary>
        /// The end (exclusive) of bytes that the client should send to the endpoint above (Output only). 
        /// This is probably useful for follow-up implementations.
        /// There is no plan to handle chunked upload in this current version.
        /// </summary>
        [JsonProperty("content_range_end")]
        public long ContentRangeEnd { get; set; }
    }
}
