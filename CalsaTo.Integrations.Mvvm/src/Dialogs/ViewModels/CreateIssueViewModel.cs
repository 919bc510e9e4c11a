/*
 * On opening, the dialog loads its choices through the base class's InitializeValues while
 * IsLoading is set, and closing the dialog cancels that load and any pending create through one
 * shared token source. The Create command is enabled only when nothing is loading and the title
 * has non-whitespace text. Create captures a viewpoint, builds a CreateIssueDto from the form and
 * sends it with the selected models to IssueService. A failure result goes to the error handling
 * service and leaves the dialog open.
 */
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;
using CalsaTo.Integrations.Mvvm.ViewModels;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Mvvm.Dialogs.ViewModels;

/// <summary>
/// The "CreateIssueView" dialog: one issue with the title, description and choices made here and
/// the viewer's current view as its viewpoint. The dialog closes with OK once it is created.
/// </summary>
public class CreateIssueViewModel : CreateIssueBaseDialogViewModel
{
    private readonly IViewer _viewer;
    private readonly IssueService _issueService;
    /// <summary>
    /// One token for the initial load and for the create call; OnDialogClosed cancels it, so
    /// closing the dialog mid-request cancels both.
    /// </summary>
    private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
    private string _issueTitle;
    private string _issueDescription;

    public CreateIssueViewModel(
        IApplicationLoggingService applicationLoggingService,
        IBimApiService bimApiService,
        IAppSettings appSettings,
        ICommonProjectDataService commonProjectDataService,
        IHostApplicationService hostApplicationService,
        IModelsAssociationService modelsAssociationService,
        ErrorHandingService errorHandingService,
        Analytics analytics,
        IViewer viewer,
        IssueService issueService)
        : base("New issue", applicationLoggingService, bimApiService, appSettings, commonProjectDataService,
            hostApplicationService, modelsAssociationService, errorHandingService, analytics)
    {
        _viewer = viewer;
        _issueService = issueService;
        // ObservesProperty re-evaluates the command whenever IsLoading or IssueTitle changes, so
        // the button enables and disables without manual notification.
        CreateCommand = new DelegateCommand(Create, () => !IsLoading && !string.IsNullOrWhiteSpace(IssueTitle))
            .ObservesProperty(() => IsLoading).ObservesProperty(() => IssueTitle);
    }

    public string IssueTitle
    {
        get => _issueTitle;
        set => SetProperty(ref _issueTitle, value);
    }

    public string IssueDescription
    {
        get => _issueDescription;
        set => SetProperty(ref _issueDescription, value);
    }

    public DelegateCommand CreateCommand { get; }

    /// <summary>
    /// Async void because the dialog callback returns nothing, so every exception is caught here;
    /// one escaping an async void method would be raised on the synchronization context.
    /// </summary>
    public override async void OnDialogOpened(IDialogParameters parameters)
    {
        try
        {
            IsLoading = true;
            await InitializeValues(_cancellation.Token);
        }
        catch (OperationCanceledException)
        {
            ApplicationLoggingService.LogVerbose("Create issue: initialization cancelled.");
        }
        catch (Exception exception)
        {
            ErrorHandingService.HandleError(exception);
        }
        finally
        {
            IsLoading = false;
        }
    }

    public override void OnDialogClosed()
    {
        // Cancelled before the base cleanup runs, so a load or create still in flight sees the
        // cancellation.
        _cancellation.Cancel();
        base.OnDialogClosed();
    }

    /// <summary>
    /// The view is captured first, on the UI thread the command runs on.
    /// </summary>
    private async void Create()
    {
        Common.Dtos.Viewpoint.BimViewpoint viewpoint;
        try
        {
            viewpoint = _viewer.GetViewpoint(includeSectionPlanes: true, includeMarkups: true, includeFilterVisibility: false);
        }
        catch (InvalidOperationException exception)
        {
            // The viewer refuses a view it cannot capture (in Revit, one that is not 3D); the user is told why
            // and the dialog stays open.
            System.Windows.Forms.MessageBox.Show(exception.Message, Title);
            return;
        }

        // Ids are read from the model view models' selection and then matched against AllModels,
        // so only models present in both lists are sent.
        var selectedModelIds = AllModelViewModels.Where(m => m.IsSelected).Select(m => m.Id).ToList();
        // The status is always Open; a missing description is sent as empty text, and an
        // Uninitialized priority is sent as null.
        var createIssue = new CreateIssueDto
        {
            Title = IssueTitle,
            Description = IssueDescription ?? string.Empty,
            Type = IssueType,
            Status = IssueStatus.Open,
            Priority = IssuePriority == IssuePriority.Uninitialized ? null : IssuePriority,
            DueDate = IssueDueDate,
            IssueSetIds = IssueSetSelectorViewModel.SelectedItems.Select(s => s.Guid).ToList()
        };
        // The pattern skips a null assignee as well as id 0, leaving AssigneeUserId unset in both
        // cases.
        if (IssueAssigneeSelectorViewModel.AssigneeId is long assigneeId && assigneeId != 0)
        {
            createIssue.AssigneeUserId = assigneeId;
        }

        IsLoading = true;
        // A failure that the service returns as CreateDesignIssueFailureResult is handled below.
        var result = await _issueService.CreateDesignIssue(AppSettings.SelectedProjectId, createIssue, new[] { viewpoint },
            AllModels.Where(m => selectedModelIds.Contains(m.Id)).ToList(), _cancellation.Token);
        IsLoading = false;
        // On failure IsLoading is already false, so the command is enabled again and the user can
        // retry with the dialog still open.
        if (result is CreateDesignIssueFailureResult failure)
        {
            ErrorHandingService.HandleError(failure.Exception);
            return;
        }

        // Reached only when the result is not a failure.
        Close(new DialogResult(ButtonResult.OK));
    }
}
