/*
 * Callback part of the select-documents request, serialized by Newtonsoft.Json under the keys url
 * and expires_in.
 */
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents.Download
{
    public class StartSelectDocumentsFlowCallback
    {
        [JsonProperty("url")]
        public string CallbackUrl { get; set; }

        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }
    }
}
