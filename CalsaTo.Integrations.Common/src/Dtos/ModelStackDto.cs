using System.Collections.Generic;
using CalsaTo.Integrations.Common.Models;

namespace CalsaTo.Integrations.Common.Dtos
{
    /// <summary>
    /// A model stack as the server lists it: currentRevision is the id of its latest revision the
    /// user may see, null when there is none.
    /// </summary>
    public class ModelStackDto
    {
        public string id { get; set; }
        public string name { get; set; }
        public ModelStackDocumentMetadata documentMetadata { get; set; }
        public string currentRevision { get; set; }
        public List<ModelRevision> revisions { get; set; }
    }
}
