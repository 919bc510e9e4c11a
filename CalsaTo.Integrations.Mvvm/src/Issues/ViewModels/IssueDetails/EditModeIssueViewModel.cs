/*
 * Holds an editable copy of one issue's fields and compares it with the issue view model it was
 * built from, to drive an edit panel. The constructor copies every field from that cached view
 * model. From then on, each property change except HasChanges passes through OnPropertyChanged,
 * which recomputes HasChanges in CheckChanges and reports analytics for some fields. SetTempModels
 * supplies the baseline model list that SelectedModels is compared against. UpdateIssue sends the
 * issue fields to the BIM API, then the related models if the issue allows it, and then switches
 * the panel back to view mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Mvvm.Comparers;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails
{
    using Events = CalsaTo.Integrations.Common.HeapAnalytics.Events;

    public class EditModeIssueViewModel : NotifyDataErrorBindableBase
    {
        private readonly IIssueDetailsDisplayModeController _detailsDisplayModeController;
        private readonly IBimApiService _bimApiService;
        private readonly IApplicationLoggingService _applicationLoggingService;
        private readonly Analytics _analytics;
        private readonly IAppSettings _appSettings;
        /// <summary>
        /// Baseline for change detection and analytics; this class reads it but never changes it.
        /// </summary>
        private readonly IssueViewModel _cachedIssueViewModel;

        private int _maxTitleLength;
        private int _maxDescriptionLength;
        private bool _isTitleWarningVisible;
        private bool _isTitleRequiredHintVisible;
        private bool _isDescriptionWarningVisible;
        private bool _allowIssueUpdate;
        private bool _hasChanges;

        private Guid _issueId;
        private string _title;
        private ObservableCollection<IssueSetViewModel> _issueSets;
        private string _description;
        private long? _assigneeId;
        private string _issueNumber;
        private IssueStatus _issueStatus;
        private IssueType _issueType;
        private IssuePriority _issuePriority;
        private DateTime? _dueDate;
        /// <summary>
        /// Baseline model list from SetTempModels. It is null until then, and CheckChanges ignores
        /// model differences while it is null.
        /// </summary>
        private IList<IssueModelViewModel> _models { get; set; }
        /// <summary>
        /// Created at the end of the constructor, so it is still null while the field copies above
        /// run; CheckChanges checks for that null.
        /// </summary>
        public ObservableCollection<IssueModelViewModel> SelectedModels { get; }

        public EditModeIssueViewModel(IssueViewModel issueViewModel, IIssueDetailsDisplayModeController detailsDisplayModeController,
            IBimApiService bimApiService, IApplicationLoggingService applicationLoggingService, Analytics analytics, IAppSettings appSettings)
        {
            // These run before _cachedIssueViewModel is assigned, so the CheckChanges they trigger
            // returns at once. MaxTitleLength must be set before Title, because ValidateTitle
            // reads it.
            MaxTitleLength = 255;
            MaxDescriptionLength = 1000;

            _detailsDisplayModeController = detailsDisplayModeController;
            _bimApiService = bimApiService ?? throw new ArgumentNullException(nameof(bimApiService));
            _applicationLoggingService = applicationLoggingService ?? throw new ArgumentNullException(nameof(applicationLoggingService));
            _analytics = analytics ?? throw new ArgumentNullException(nameof(analytics));
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));

            _cachedIssueViewModel = issueViewModel;

            // Fixed option lists. Uninitialized stays selectable as a priority and is sent as null
            // when saving.
            IssueTypes = new List<IssueType> { IssueType.Comment, IssueType.Design, IssueType.Clash, IssueType.Problem, IssueType.RFI };
            IssuePriorities = new List<IssuePriority> { IssuePriority.Uninitialized, IssuePriority.Low, IssuePriority.Medium, IssuePriority.High, IssuePriority.Critical };

            // Built from the source issue's allowed statuses, so the status choices are fixed for
            // this edit session.
            IssueStatuses = PrepareIssueStatuses(issueViewModel.AllowedIssueStatuses, issueViewModel.IssueStatus);

            IssueId = issueViewModel.IssueId;
            Title = issueViewModel.Title;
            Description = issueViewModel.Description;
            AssigneeId = issueViewModel.AssigneeId;
            IssueNumber = issueViewModel.IssueNumber;
            IssueStatus = issueViewModel.IssueStatus;
            IssuePriority = issueViewModel.IssuePriority;
            IssueType = issueViewModel.IssueType;
            DueDate = issueViewModel.DueDate;
            SelectedModels = new ObservableCollection<IssueModelViewModel>();
            // Adding or removing models raises no PropertyChanged, so this handler is what makes
            // selection edits update HasChanges.
            SelectedModels.CollectionChanged += (sender, args) => { CheckChanges(); };
        }

        /// <summary>
        /// Appends the current status to a copy of the allowed list, so the current value always
        /// has an entry, then sorts the list with the display-order comparer.
        /// </summary>
        private List<IssueStatus> PrepareIssueStatuses(List<IssueStatus> allowedIssueStatuses, IssueStatus issueStatus)
        {
            var statuses = new List<IssueStatus>(allowedIssueStatuses) { issueStatus };

            statuses.Sort(new IssueStatusDisplayOrderComparer());

            return statuses;
        }

        public IList<IssueType> IssueTypes { get; }
        public IList<IssueStatus> IssueStatuses { get; }
        public IList<IssuePriority> IssuePriorities { get; }

        public int MaxTitleLength
        {
            get => _maxTitleLength;
            private set => SetProperty(ref _maxTitleLength, value);
        }

        public int MaxDescriptionLength
        {
            get => _maxDescriptionLength;
            private set => SetProperty(ref _maxDescriptionLength, value);
        }

        public bool IsTitleWarningVisible
        {
            get => _isTitleWarningVisible;
            private set => SetProperty(ref _isTitleWarningVisible, value);
        }

        public bool IsTitleRequiredHintVisible
        {
            get => _isTitleRequiredHintVisible;
            private set => SetProperty(ref _isTitleRequiredHintVisible, value);
        }

        public bool IsDescriptionWarningVisible
        {
            get => _isDescriptionWarningVisible;
            private set => SetProperty(ref _isDescriptionWarningVisible, value);
        }

        public Guid IssueId
        {
            get => _issueId;
            set => SetProperty(ref _issueId, value);
        }

        public string Title
        {
            get => _title;
            set
            {

                // ValidateTitle runs even when SetProperty sees an equal value and raises nothing,
                // so the initial title from the constructor is validated too.
                SetProperty(ref _title, value);

                ValidateTitle();

            }
        }
        public ObservableCollection<IssueSetViewModel> IssueSets
        {
            get => _issueSets;
            set => SetProperty(ref _issueSets, value);
        }

        public string Description
        {
            get => _description;
            set
            {
                SetProperty(ref _description, value);

                // The warning shows at the limit as well as past it: a 1000-character description
                // with the limit at 1000 turns it on.
                IsDescriptionWarningVisible = _description != null && _description.Length >= MaxDescriptionLength;
            }
        }

        public long? AssigneeId
        {
            get => _assigneeId;
            set => SetProperty(ref _assigneeId, value);
        }

        public string IssueNumber
        {
            get => _issueNumber;
            set => SetProperty(ref _issueNumber, value);
        }

        public IssueStatus IssueStatus
        {
            get => _issueStatus;
            set => SetProperty(ref _issueStatus, value);
        }

        public IssueType IssueType
        {
            get => _issueType;
            set => SetProperty(ref _issueType, value);
        }

        public IssuePriority IssuePriority
        {
            get => _issuePriority;
            set => SetProperty(ref _issuePriority, value);
        }

        public DateTime? DueDate
        {
            get => _dueDate;
            set => SetProperty(ref _dueDate, value);
        }

        public bool HasChanges
        {
            get => _hasChanges;
            set => SetProperty(ref _hasChanges, value);
        }

        public bool AllowIssueUpdate
        {
            get => _allowIssueUpdate;
            set => SetProperty(ref _allowIssueUpdate, value);
        }

        /// <summary>
        /// Stores the given list itself, not a copy, as the model baseline, then recomputes
        /// HasChanges at once.
        /// </summary>
        public void SetTempModels(IList<IssueModelViewModel> model)
        {
            _models = model;
            CheckChanges();
        }

        /// <summary>
        /// Title errors are cleared before checking, so at most one error is held for Title. An
        /// empty or whitespace title blocks UpdateIssue through HasErrors. The length warning, like
        /// the description one, turns on at the limit. The required hint tests IsNullOrEmpty, so a
        /// title of spaces shows no hint even though it is an error.
        /// </summary>
        private void ValidateTitle()
        {
            ClearErrors(nameof(Title));

            if (string.IsNullOrWhiteSpace(_title))
            {
                base.AddError(nameof(Title), Properties.Resources.EnterTitleErrorMessage);
            }

            IsTitleWarningVisible = _title != null && _title.Length >= MaxTitleLength;
            IsTitleRequiredHintVisible = string.IsNullOrEmpty(_title);

        }

        /// <summary>
        /// Sends nothing to the API. The edited values stay in this object, and the display mode
        /// switch gets false, unlike the true passed after an update.
        /// </summary>
        public async Task CancelEditMode()
        {
            _analytics.EditIssuesPanelClickCancelMessage(Events.Areas.IssuesPanel);
            await _detailsDisplayModeController.SwitchToDisplayMode(IssueDisplayMode.View, false);
        }

        public async Task UpdateIssue()
        {
            // Any validation error, such as a blank title, ends the update before anything is
            // sent.
            if (HasErrors) { return; }
            try
            {
                // Kept false during the requests; the finally block turns it back on whether the
                // update succeeds or fails.
                AllowIssueUpdate = false;

                // Issue fields are sent before the models. If this throws, no model update happens
                // and the panel stays in edit mode. A cancelled request is logged inside
                // UpdateIssueDto and returns normally, so the steps below still run.
                await UpdateIssueDto();

                if (_cachedIssueViewModel.CanEditRelatedModels)
                {
                    await UpdateRelatedModels();
                }

                await _detailsDisplayModeController.SwitchToDisplayMode(IssueDisplayMode.View, true);

                _analytics.EditIssuesPanelClickUpdateMessage(Events.Areas.IssuesPanel);
            }
            catch
            {
                // Catches what the helpers log and rethrow, and shows a modal message box in place
                // of the exception.
                ShowErrorMessageOnUpdateError();
            }
            finally
            {
                AllowIssueUpdate = true;
            }

        }

        /// <summary>
        /// HasChanges is true when any compared field differs from the cached issue or the model
        /// selection differs. Both model lists are sorted by DocumentNumber before SequenceEqual,
        /// so order does not count: a baseline of A(2), B(1) and a selection of B, A both sort to
        /// B, A and count as equal. Items are compared with the element type's default equality.
        /// IssueSets and IssueNumber are not compared.
        /// </summary>
        private void CheckChanges()
        {
            if (_cachedIssueViewModel == null) { return; }

            bool modelChanged = false;
            if (_models != null && SelectedModels != null)
            {
                modelChanged = !_models.OrderBy(x => x.DocumentNumber).SequenceEqual(SelectedModels.OrderBy(x => x.DocumentNumber));
            }

            HasChanges = !(
                _cachedIssueViewModel.Title == Title
                && _cachedIssueViewModel.Description == Description
                && _cachedIssueViewModel.IssueId == IssueId
                && _cachedIssueViewModel.IssueType == IssueType
                && _cachedIssueViewModel.AssigneeId == AssigneeId
                && _cachedIssueViewModel.DueDate == DueDate
                && _cachedIssueViewModel.IssuePriority == IssuePriority
                &&_cachedIssueViewModel.IssueStatus == IssueStatus) || modelChanged;
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // Stops the method from rerunning CheckChanges and analytics in response to the
            // HasChanges change it raised itself.
            if (args.PropertyName == nameof(HasChanges))
                return;

            CheckChanges();

            TrackActivity(args.PropertyName);
        }

        /// <summary>
        /// Maps the edited fields to the update request. IssueSets must be set before this runs.
        /// The due date uses the round-trip "O" format. Cancellations are logged at verbose level
        /// and swallowed. Any other exception is logged and rethrown to UpdateIssue.
        /// </summary>
        private async Task UpdateIssueDto()
        {
            try
            {
                var updateIssueDto = new UpdateIssueDto
                {
                    AssigneeId = AssigneeId,
                    IssueSetIds = IssueSets.Select(i => i.Guid).ToList(),
                    Description = Description,
                    DueDate = DueDate?.ToString("O"),
                    Priority = IssuePriority == IssuePriority.Uninitialized ? null : IssuePriority,
                    Title = Title,
                    Status = IssueStatus,
                    Type = IssueType
                };

                await _bimApiService.UpdateDesignIssue(_appSettings.SelectedProjectId, IssueId, updateIssueDto);
            }
            catch (TaskCanceledException)
            {
                _applicationLoggingService.LogVerbose($"{nameof(UpdateIssueDto)} task was cancelled for issue with id {IssueId}.");
            }
            catch (OperationCanceledException)
            {
                _applicationLoggingService.LogVerbose($"{nameof(UpdateIssueDto)} operation was cancelled for issue with id {IssueId}.");
            }
            catch (Exception ex)
            {
                _applicationLoggingService.LogError(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sends the whole current selection, each model as its ModelId and CurrentRevision, rather
        /// than the difference from the baseline. Exceptions are handled the same way as in
        /// UpdateIssueDto.
        /// </summary>
        private async Task UpdateRelatedModels()
        {
            try
            {
                if (_cachedIssueViewModel.CanEditRelatedModels)
                {
                    var modelRevisionSpecifiers =
                    SelectedModels.Select(modelToAdd => new ModelRevisionSpecifier
                    {
                        modelStackId = modelToAdd.ModelId,
                        modelRevisionId = modelToAdd.CurrentRevision
                    }).ToList();

                    await _bimApiService.UpdateSubjectsInIssue(_appSettings.SelectedProjectId, IssueId,
                        modelRevisionSpecifiers);
                }
            }
            catch (TaskCanceledException)
            {
                _applicationLoggingService.LogVerbose($"{nameof(UpdateRelatedModels)} task was cancelled for issue with id {IssueId}.");
            }
            catch (OperationCanceledException)
            {
                _applicationLoggingService.LogVerbose($"{nameof(UpdateRelatedModels)} operation was cancelled for issue with id {IssueId}.");
            }
            catch (Exception ex)
            {
                _applicationLoggingService.LogError(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Reports one event per change to type, status, assignee, due date or priority, but only
        /// when the new value differs from the cached issue. Changing priority from Low to Medium
        /// and then to High sends two events, while changing it back to Low sends none. Title and
        /// description edits are never reported.
        /// </summary>
        private void TrackActivity(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(IssueType):
                    {
                        if (_cachedIssueViewModel.IssueType != IssueType)
                            _analytics.EditIssuesPanelChangedTypeMessage(Events.Areas.IssuesPanel);

                        break;
                    }
                case nameof(IssueStatus):
                    {
                        if (_cachedIssueViewModel.IssueStatus != IssueStatus)
                            _analytics.EditIssuesPanelChangedStatusMessage(Events.Areas.IssuesPanel);

                        break;
                    }
                case nameof(AssigneeId):
                    {
                        if (_cachedIssueViewModel.AssigneeId != AssigneeId)
                            _analytics.EditIssuesPanelChangedAssigneeMessage(Events.Areas.IssuesPanel);

                        break;
                    }
                case nameof(DueDate):
                    {
                        if (_cachedIssueViewModel.DueDate != DueDate)
                            _analytics.EditIssuesPanelChangedDueDateMessage(Events.Areas.IssuesPanel);

                        break;
                    }
                case nameof(IssuePriority):
                    {
                        if (_cachedIssueViewModel.IssuePriority != IssuePriority)
                            _analytics.EditIssuesPanelChangedPriorityMessage(Events.Areas.IssuesPanel);

                        break;
                    }
            }
        }

        /// <summary>
        /// Blocks until the user presses OK.
        /// </summary>
        private void ShowErrorMessageOnUpdateError()
        {
            MessageBox.Show(Properties.Resources.IssueUpdateErrorMessage, Properties.Resources.IssueUpdateErrorTitle,
                MessageBoxButtons.OK);
        }
    }
}
