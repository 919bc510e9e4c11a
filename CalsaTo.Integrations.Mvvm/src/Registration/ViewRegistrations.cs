/*
 * Registers each view with the container as an implementation of object under a string key,
 * grouped by the region or dialog that uses it; all go through Register, so none is a singleton.
 * Region code such as ControllerRegionManager.AddToRegionWithName resolves typeof(object) with
 * such a key, so a key here must match the name the caller uses. Constructor arguments, such as
 * view models and the tab adapter, are resolved from the container at that time.
 */
using CalsaTo.Integrations.Mvvm.Dialogs.Views;
using CalsaTo.Integrations.Mvvm.Issues;
using CalsaTo.Integrations.Mvvm.Issues.Views;
using CalsaTo.Integrations.Mvvm.Issues.Views.IssueDetails;
using CalsaTo.Integrations.Mvvm.Viewpoints.Views;
using Prism.Ioc;

namespace CalsaTo.Integrations.Registration;

/// <summary>
/// The views the regions navigate to or are filled with, and the dialogs opened by name, each
/// registered under the name the code uses (regions and the dialog service resolve an object by
/// that name).
/// </summary>
public static class ViewRegistrations
{
    public static void RegisterViews(IContainerRegistry containerRegistry)
    {
        // Region "ShellContent"
        Register<IssuesListView>(containerRegistry, IssueViewNames.IssuesListView);
        Register<IssueFiltersView>(containerRegistry, IssueViewNames.IssueFiltersView);
        // Each resolve builds a new IssueNavigationView, but all share the singleton
        // TabControlRegionAdapter; AddRegions adds the IssueDetails region only if no region of
        // that name exists yet, so a second instance does not add it again.
        Register<IssueNavigationView>(containerRegistry, IssueViewNames.IssueNavigationView);

        // Region "IssueDetails" (the tabs of the issue navigation view)
        Register<IssueDetailsView>(containerRegistry, IssueViewNames.IssueDetailsView);
        Register<IssueModelsView>(containerRegistry, IssueViewNames.IssueModelsView);
        Register<IssueCommentsView>(containerRegistry, IssueViewNames.IssueCommentsView);

        // Region "IssueDetailsContent"
        Register<IssueTitleView>(containerRegistry, IssueDetailsViewNames.IssueTitleView);
        Register<UpdateIssueTitleView>(containerRegistry, IssueDetailsViewNames.UpdateIssueTitleView);
        Register<IssueViewpointsView>(containerRegistry, IssueDetailsViewNames.IssueViewpointsView);
        Register<IssueTypeView>(containerRegistry, IssueDetailsViewNames.IssueTypeView);
        // UpdateIssueTypeView takes no constructor arguments, so the container supplies nothing to
        // it.
        Register<UpdateIssueTypeView>(containerRegistry, IssueDetailsViewNames.UpdateIssueTypeView);
        Register<IssueStatusView>(containerRegistry, IssueDetailsViewNames.IssueStatusView);
        Register<UpdateIssueStatusView>(containerRegistry, IssueDetailsViewNames.UpdateIssueStatusView);
        Register<IssueDescriptionView>(containerRegistry, IssueDetailsViewNames.IssueDescriptionView);
        Register<UpdateIssueDescriptionView>(containerRegistry, IssueDetailsViewNames.UpdateIssueDescriptionView);
        Register<IssuePriorityView>(containerRegistry, IssueDetailsViewNames.IssuePriorityView);
        Register<UpdateIssuePriorityView>(containerRegistry, IssueDetailsViewNames.UpdateIssuePriorityView);
        Register<IssueDueDateView>(containerRegistry, IssueDetailsViewNames.IssueDueDateView);
        Register<UpdateIssueDueDateView>(containerRegistry, IssueDetailsViewNames.UpdateIssueDueDateView);
        Register<IssueSetView>(containerRegistry, IssueDetailsViewNames.IssueSetView);
        Register<UpdateIssueSetView>(containerRegistry, IssueDetailsViewNames.UpdateIssueSetView);
        Register<IssueAssigneeView>(containerRegistry, IssueDetailsViewNames.IssueAssigneeView);
        Register<UpdateIssueAssigneeView>(containerRegistry, IssueDetailsViewNames.UpdateIssueAssigneeView);
        Register<IssueClashMetadataView>(containerRegistry, IssueDetailsViewNames.IssueClashMetadataView);
        Register<IssueBimClashMetadataView>(containerRegistry, IssueDetailsViewNames.IssueBimClashMetadataView);
        Register<IssueEventLogView>(containerRegistry, IssueDetailsViewNames.IssueEventLogView);

        // Dialogs; the dialog service gives each the view model named after it
        Register<DisplayViewPointView>(containerRegistry, "DisplayViewPointView");
        // The dialog keys are literals matching the view class names; renaming a class leaves its
        // key as it is.
        Register<MessageBoxView>(containerRegistry, "MessageBoxView");
        Register<ProgressDialogView>(containerRegistry, "ProgressDialogView");
        Register<SignInView>(containerRegistry, "SignInView");
        Register<CreateIssueView>(containerRegistry, "CreateIssueView");
    }

    /// <summary>
    /// Registers TView under object and the given key without a reuse setting, so every resolve by
    /// that key constructs a new TView.
    /// </summary>
    private static void Register<TView>(IContainerRegistry containerRegistry, string name)
    {
        containerRegistry.Register(typeof(object), typeof(TView), name);
    }
}
