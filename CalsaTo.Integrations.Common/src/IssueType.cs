/*
 * Kinds an issue can have; RFI shares Rfi's value, so both names parse.
 */
namespace CalsaTo.Integrations.Common
{
    public enum IssueType
    {
        Issue,
        Design,
        Clash,
        Problem,
        Error,
        Warning,
        Information,
        Comment,
        Rfi,
        RFI = Rfi,
        Punchlist,
        Other
    }
}
