/*
 * Names the three states an issue set can be in.
 */
namespace CalsaTo.Integrations.Common.Enums
{
    public enum IssueSetStatus
    {
        Open,
        Closed,
        Archived
    }
}
