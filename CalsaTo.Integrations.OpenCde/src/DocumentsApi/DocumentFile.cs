using CalsaTo.Integrations.OpenCde.Dto.Documents;

namespace CalsaTo.Integrations.OpenCde.DocumentsApi
{
    /// <summary>
    /// Local record of one file moving through upload or download, linking the local name to the
    /// remote versions and metadata.
    /// </summary>
    public class DocumentFile
    {
        public string UploadFileId { get; set; }              // Meaningful for uploads only
        public string FileName { get; set; }                  // Meaningful for uploads only
        public string RemoteBaseFileNameOverride { get; set; }// Currently meaningful for uploads only when merging changes
        public string UpdatedFileName { get; set; }           // Meaningful for uploads only when merging changes
        
        public DocumentVersion DocumentVersion { get; set; }
        public DocumentVersion DocumentVersionFromLink { get; set; }             // Document version resolved from the provided link that contains this model instance 
        public DocumentVersion DocumentVersionFromDetectedUpdate { get; set; }   // Latest available version for updates
        public DocumentVersions DocumentVersions { get; set; }
        public DocumentMetadata DocumentMetadata { get; set; }

        public string DocumentVersionLink { get; set; }       // Meaningful for uploads only when when merging changes
        
        public string Status { get; set; }

        /// <summary>
        /// Prefers the merged file when one exists, so uploads send the merged content instead of
        /// the original. Returns null only when both names are null.
        /// </summary>
        public string GetLatestFileToUpload()
        {
            return UpdatedFileName ?? FileName;
        }
    }
}
