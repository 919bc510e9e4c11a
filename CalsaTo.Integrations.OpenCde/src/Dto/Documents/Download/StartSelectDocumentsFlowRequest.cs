/*
 * Request body that starts a select-documents flow. Newtonsoft.Json writes it with the keys
 * callback, server_context and supported_file_extensions, and nulls are written as JSON null by
 * default.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents.Download
{
    public class StartSelectDocumentsFlowRequest
    {
        [JsonProperty("callback")]
        public StartSelectDocumentsFlowCallback Callback { get; set; }

        [JsonProperty("server_context")]
        public string ServerContext { get; set; }

        [JsonProperty("supported_file_extensions")]
        public List<string> SupportedFileExtensions { get; set; }
    }
}
