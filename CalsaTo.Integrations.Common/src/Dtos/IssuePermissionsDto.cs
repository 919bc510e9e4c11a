/*
 * Holds four flags for what the user may edit or add on an issue.
 */
namespace CalsaTo.Integrations.Common.Dtos
{
    public class IssuePermissionsDto
    {
        public bool canEdit { get; set; }
        public bool canEditStatus { get; set; }
        public bool canEditAssignee { get; set; }
        public bool canComment { get; set; }
    }
}
