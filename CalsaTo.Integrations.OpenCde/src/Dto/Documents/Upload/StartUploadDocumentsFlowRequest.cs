using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents.Upload
{
    /// <summary>
    /// Upload agent will upload a file(s) to project server
    /// </summary>
    public class StartUploadDocumentsFlowRequest
    {
        /// <summary>
        /// Callback information used by the client to notify the upload agent about after successfully receiving or 
        /// failing to receive the upload session.
        /// </summary>
        [JsonProperty("callback")]
        public StartUploadDocumentsFlowCallback Callback { get; set; }

        /// <summary>
        /// Users current project context as available via the Authorise (OAuth2.0) step.
        /// </summary>
        [JsonProperty("upload_context")]
        public string UploadContext { get; set; }
        
        /// <summary>
        /// Internal context to be passed to the upload agent that the client will use to discuss resource needed to process to this upload. 
        /// This could include information like user, organization, context etc...
        /// </summary>
        [JsonProperty("server_context")]
        public string ServerContext { get; set; }

        /// <summary>
        /// A list of information for the files to be uploaded. For each file the client will provide numerous pieces of information allowing the 
        /// Documents Agent to determine whether the file is new, an update to an existing file, or if there is an issue with uploading the specified file.
        /// </summary>
        [JsonProperty("files")]
        public List<RegisterUploadFile> Files { get; set; }
    }
}
