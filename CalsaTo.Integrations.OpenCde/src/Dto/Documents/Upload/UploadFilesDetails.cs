using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalsaTo.Integrations.OpenCde.Dto.Documents.Upload
{
    /// <summary>
    /// List of upload file details
    /// </summary>
    public class UploadFilesDetails
    {
        // ReSharper disable once MemberCanBePrivate.Global
        /// <summary>
        /// A list of the files that have been uploaded.
        /// </summary>
        [JsonProperty("files")] public List<UploadFileDetails> Files;
    }
}
