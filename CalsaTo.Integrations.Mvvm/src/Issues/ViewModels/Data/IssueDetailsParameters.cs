using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails;
using CalsaTo.Integrations.Mvvm.Prism.Regions;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;

/// <summary>
/// What an issue details panel shows: the issue, the mode and how it was reached.
/// </summary>
public class IssueDetailsParameters
{
    public IssueDisplayMode DisplayMode { get; set; }

    public IControllerRegionManager RegionManager { get; set; }

    public IssueViewModel IssueViewModel { get; set; }

    public IIssueDetailsDisplayModeController DetailsDisplayModeController { get; set; }

    public EditModeIssueViewModel EditModeIssueViewModel { get; set; }

    public bool UpdateIssueDetails { get; set; }

    public bool IsNavigatingToIssue { get; set; }

    public bool IsNavigatingBetweenIssues { get; set; }
}
