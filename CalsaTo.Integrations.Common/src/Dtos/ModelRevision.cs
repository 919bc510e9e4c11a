/*
 * Describes one revision of a model, with its version number, size, project-wide flag and access
 * list.
 */
using System.Collections.Generic;

namespace CalsaTo.Integrations.Common.Dtos
{
    public class ModelRevision
    {
        public string Id { get; set; }
        public long Size { get; set; }
        public int VersionNumber { get; set; }
        public bool ProjectWide { get; set; }
        public List<AccessControlEntry> AccessControlList { get; set; }
    }
}
