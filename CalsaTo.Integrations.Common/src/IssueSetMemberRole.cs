/*
 * Role a user holds in an issue set: member or owner.
 */
namespace CalsaTo.Integrations.Common
{
    public enum IssueSetMemberRole
    {
        Member,
        Owner
    }
}
