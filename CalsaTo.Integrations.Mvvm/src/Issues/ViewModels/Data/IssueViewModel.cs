/*
 * Holds one issue's bindable state: its fields, what the user may change, clash data, related
 * model ids and the loaded viewpoint. Every setter goes through Prism's SetProperty, which raises
 * PropertyChanged only when the value really changes, so bound views refresh just then.
 * IssuesViewModelMapper fills an existing instance in place and never sets Viewpoint, so the
 * viewpoint is assigned on its own. Setting Viewpoint attaches a preview command and re-announces
 * the derived ViewpointViewModels. PreviewSnapshot reads the current Viewpoint, IssueNumber and
 * Title when it runs, so those must be set before the command is used.
 */
using System;
using System.Collections.Generic;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails;
using CalsaTo.Integrations.Mvvm.Services;
using CalsaTo.Integrations.Mvvm.ViewModels;
using CalsaTo.Integrations.Mvvm.Viewpoints.ViewModels;
using Prism.Commands;
using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;

/// <summary>
/// One issue as the list and the details panels show it. A viewpoint set on it gets a command that
/// opens its snapshot in a preview window.
/// </summary>
public class IssueViewModel : BindableBase
{
    private readonly Analytics _analytics;
    private readonly ViewpointPreviewService _viewpointPreviewService;

    private bool _isDataLoading;
    private ViewpointViewModel _viewpoint;
    private string _firstViewpointId;
    /// <summary>
    /// Starts as an empty list rather than null, as do the allowed statuses and subject model ids,
    /// so bindings read before the mapper runs see no items.
    /// </summary>
    private IEnumerable<IssueSetViewModel> _issueSets = new List<IssueSetViewModel>();
    private Guid _issueId;
    private string _title;
    private string _description;
    private string _issueNumber;
    private long? _assigneeId;
    private string _assigneeName;
    private IssueStatus _issueStatus;
    private List<IssueStatus> _allowedIssueStatuses = new();
    private IssuePriority _issuePriority;
    private IssueType _issueType;
    private DateTime? _dueDate;
    /// <summary>
    /// The edit flags are filled by the mapper from the permission service; CanAddComment comes
    /// from the DTO's canComment permission instead.
    /// </summary>
    private bool _canEditCommonIssueData;
    private bool _canEditIssueStatus;
    private bool _canEditAssignee;
    private bool _canEditRelatedModels;
    private bool _canAddComment;
    private BimClashMetadataViewModel _bimClashMetadataViewModel;
    private List<HeaderedItemViewModel> _clashMetadataItems;
    private List<string> _subjectModelsIds = new();

    public IssueViewModel(Analytics analytics, ViewpointPreviewService viewpointPreviewService)
    {
        _analytics = analytics;
        _viewpointPreviewService = viewpointPreviewService;
    }

    public bool IsDataLoading
    {
        get => _isDataLoading;
        set => SetProperty(ref _isDataLoading, value);
    }

    public ViewpointViewModel Viewpoint
    {
        get => _viewpoint;
        set
        {
            // A null viewpoint gets no command and simply clears the property.
            if (value != null)
            {
                // A new command replaces any the viewpoint already had, tying its preview to this
                // issue's number and title.
                value.PreviewSnapshotCommand = new DelegateCommand(PreviewSnapshot);
            }

            SetProperty(ref _viewpoint, value);
            // ViewpointViewModels has no field of its own and is derived from Viewpoint, so it is
            // re-announced here; this happens even when SetProperty saw no change.
            RaisePropertyChanged(nameof(ViewpointViewModels));
        }
    }

    /// <summary>
    /// The viewpoints loaded for the issue: the first one, once it has been downloaded; none (so no
    /// preview) when the issue has no viewpoint.
    /// </summary>
    public IEnumerable<ViewpointViewModel> ViewpointViewModels =>
        Viewpoint?.ViewpointId == null ? new List<ViewpointViewModel>() : new List<ViewpointViewModel> { Viewpoint };

    /// <summary>
    /// Filled by the mapper from the DTO's first viewpoint id; the mapper leaves Viewpoint itself
    /// unset.
    /// </summary>
    public string FirstViewpointId
    {
        get => _firstViewpointId;
        set => SetProperty(ref _firstViewpointId, value);
    }

    public IEnumerable<IssueSetViewModel> IssueSets
    {
        get => _issueSets;
        set => SetProperty(ref _issueSets, value);
    }

    public Guid IssueId
    {
        get => _issueId;
        set => SetProperty(ref _issueId, value);
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public string Description
    {
        get => _description;
        set => SetProperty(ref _description, value);
    }

    public string IssueNumber
    {
        get => _issueNumber;
        set => SetProperty(ref _issueNumber, value);
    }

    /// <summary>
    /// Null without an assignee; the mapper sets AssigneeName from the same DTO field.
    /// </summary>
    public long? AssigneeId
    {
        get => _assigneeId;
        set => SetProperty(ref _assigneeId, value);
    }

    /// <summary>
    /// The assignee's name; null without an assignee.
    /// </summary>
    public string AssigneeName
    {
        get => _assigneeName;
        set => SetProperty(ref _assigneeName, value);
    }

    public IssueStatus IssueStatus
    {
        get => _issueStatus;
        set => SetProperty(ref _issueStatus, value);
    }

    /// <summary>
    /// The statuses the user may move the issue to.
    /// </summary>
    public List<IssueStatus> AllowedIssueStatuses
    {
        get => _allowedIssueStatuses;
        set => SetProperty(ref _allowedIssueStatuses, value);
    }

    /// <summary>
    /// Uninitialized when the DTO carries no priority.
    /// </summary>
    public IssuePriority IssuePriority
    {
        get => _issuePriority;
        set => SetProperty(ref _issuePriority, value);
    }

    public IssueType IssueType
    {
        get => _issueType;
        set => SetProperty(ref _issueType, value);
    }

    public DateTime? DueDate
    {
        get => _dueDate;
        set => SetProperty(ref _dueDate, value);
    }

    public bool CanEditCommonIssueData
    {
        get => _canEditCommonIssueData;
        set => SetProperty(ref _canEditCommonIssueData, value);
    }

    public bool CanEditIssueStatus
    {
        get => _canEditIssueStatus;
        set => SetProperty(ref _canEditIssueStatus, value);
    }

    public bool CanEditAssignee
    {
        get => _canEditAssignee;
        set => SetProperty(ref _canEditAssignee, value);
    }

    public bool CanEditRelatedModels
    {
        get => _canEditRelatedModels;
        set => SetProperty(ref _canEditRelatedModels, value);
    }

    public bool CanAddComment
    {
        get => _canAddComment;
        set => SetProperty(ref _canAddComment, value);
    }

    /// <summary>
    /// Null unless the issue carries BIM clash data; the mapper then creates one with an empty
    /// clash tree.
    /// </summary>
    public BimClashMetadataViewModel BimClashMetadataViewModel
    {
        get => _bimClashMetadataViewModel;
        set => SetProperty(ref _bimClashMetadataViewModel, value);
    }

    /// <summary>
    /// Null without clash metadata; otherwise one header and value row for each value present.
    /// </summary>
    public List<HeaderedItemViewModel> ClashMetadataItems
    {
        get => _clashMetadataItems;
        set => SetProperty(ref _clashMetadataItems, value);
    }

    /// <summary>
    /// Ids of the model stacks the issue is about.
    /// </summary>
    public List<string> SubjectModelsIds
    {
        get => _subjectModelsIds;
        set => SetProperty(ref _subjectModelsIds, value);
    }

    /// <summary>
    /// Reads Viewpoint when it runs, so it previews the issue's current viewpoint; the thumbnail
    /// click is sent to analytics before the preview window opens.
    /// </summary>
    private void PreviewSnapshot()
    {
        _analytics.RaiseViewIssuesPanelClickedThumbnail();
        _viewpointPreviewService.Show(Viewpoint.ViewpointId, Viewpoint.Image, IssueNumber, Title);
    }
}
