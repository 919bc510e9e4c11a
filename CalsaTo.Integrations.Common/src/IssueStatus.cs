/*
 * The four states an issue's status can take.
 */
namespace CalsaTo.Integrations.Common
{
    public enum IssueStatus
    {
        Open,
        InProgress,
        Solved,
        Closed
    }
}
