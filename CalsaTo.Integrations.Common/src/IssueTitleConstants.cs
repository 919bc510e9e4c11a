/*
 * Fixed title text for the issues list pane.
 */
namespace CalsaTo.Integrations.Common
{
    public static class IssueTitleConstants
    {
        public const string IssueListPaneTitle = "Issues";
    }
}
