/*
 * Response to that request, read from select_documents_url and expires_in; missing keys leave null
 * and zero.
 */
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents.Download
{
    public class StartSelectDocumentsFlowResponse
    {
        [JsonProperty("select_documents_url")]
        public string SelectDocumentsUrl { get; set; }

        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }
    }
}
