using System;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Mvvm.Properties;

namespace CalsaTo.Integrations.Mvvm.Converters;

/// <summary>
/// The display text of an enum value: statuses have their own text; any other value shows its
/// name.
/// </summary>
public static class EnumToStringConverter
{
    public static string Convert(Enum value)
    {
        switch (value)
        {
            case IssueStatus.Open: return Resources.IssueStatusOpenText;
            case IssueStatus.InProgress: return Resources.IssueStatusInProgressText;
            case IssueStatus.Solved: return Resources.IssueStatusSolvedText;
            case IssueStatus.Closed: return Resources.IssueStatusClosedText;
            default: return value?.ToString();
        }
    }
}
