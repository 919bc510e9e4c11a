/*
 * Switches issue details to a display mode asynchronously, with an update flag, and exposes
 * IsLoading.
 */
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels;

public interface IIssueDetailsDisplayModeController
{
    Task SwitchToDisplayMode(IssueDisplayMode issueDisplayMode, bool updateIssueDetails);
    bool IsLoading { get; }
    
}
