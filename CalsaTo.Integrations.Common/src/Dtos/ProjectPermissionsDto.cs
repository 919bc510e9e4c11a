/*
 * Holds flags for whether the user may create issues and issue sets.
 */
namespace CalsaTo.Integrations.Common.Dtos
{
    public class ProjectPermissionsDto
    {
        public bool canCreateIssue { get; set; }
        public bool canCreateIssueSet { get; set; }
    }
}
