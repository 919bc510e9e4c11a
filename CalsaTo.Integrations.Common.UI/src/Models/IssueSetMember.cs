/*
 * Plain data holder for a member: numeric id, nullable names and a role.
 */
namespace CalsaTo.Integrations.Common.UI.Models;

public class IssueSetMember
{
    public long Id { get; set; }

    public string? DisplayName { get; set; }

    public string? OrganizationName { get; set; }

    public IssueSetMemberRole Role { get; set; }
}
