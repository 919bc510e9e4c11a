using System;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Mvvm.Properties;

namespace CalsaTo.Integrations.Mvvm.Converters;

/// <summary>
/// The display text of an enum value: statuses, priorities and the filterable types have their own
/// text; any other value shows its name.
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
            case IssuePriority.NoPriority: return Resources.IssuePriorityNoPriorityText;
            case IssuePriority.Low: return Resources.IssuePriorityLowText;
            case IssuePriority.Medium: return Resources.IssuePriorityMediumText;
            case IssuePriority.High: return Resources.IssuePriorityHighText;
            case IssuePriority.Critical: return Resources.IssuePriorityCriticalText;
            case IssueType.Clash: return Resources.IssueTypeClashText;
            case IssueType.Error: return Resources.IssueTypeErrorText;
            case IssueType.Warning: return Resources.IssueTypeWarningText;
            case IssueType.Information: return Resources.IssueTypeInformationText;
            case IssueType.Other: return Resources.IssueTypeOtherText;
            default: return value?.ToString();
        }
    }
}
