/*
 * Shared view model for create-issue dialogs. It fills the issue type and priority lists,
 * refreshes the issue-set and assignee selectors, then loads the project's model stacks and shows
 * them as selectable rows with a text filter and a select-all checkbox. InitializeValues must run
 * before FilterText or the selection members are used, because they read AllModelViewModels. Row
 * IsSelected changes flow up through OnPropertyChanged into CheckAllModelsSelection, while the
 * select-all setter pushes values down through UpdateModelsSelection; two private flags stop these
 * paths from triggering each other. OnDialogClosed removes the handlers added to each row.
 */
using System.Collections.ObjectModel;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.Extensions;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Mappers;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Dialogs.ViewModels;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.ItemsSelector;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;

namespace CalsaTo.Integrations.Mvvm.ViewModels;

public abstract class CreateIssueBaseDialogViewModel : DialogViewModel
{
  protected readonly IApplicationLoggingService ApplicationLoggingService;
  protected readonly IBimApiService BimApiService;
  protected readonly IAppSettings AppSettings;
  protected readonly IHostApplicationService HostApplicationService;
  protected readonly IModelsAssociationService ModelsAssociationService;
  protected readonly ErrorHandingService ErrorHandingService;
  protected readonly Analytics Analytics;

  private string _filterText;
  private bool _isAllModelsSelected;
  /// <summary>
  /// True while select-all writes to the rows, so each row's IsSelected notification skips the
  /// recount until the loop ends.
  /// </summary>
  private bool _isAllModelsSelectionUpdating;
  /// <summary>
  /// True while the recount sets IsAllModelsSelected, so that setter does not push the computed
  /// value back onto the rows.
  /// </summary>
  private bool _isModelSelectionUpdating;
  private bool _isLoading;
  private DateTime? _issueDueDate;
  private IssueType _issueType;
  private IssuePriority _issuePriority;
  private ObservableCollection<IssueType> _issueTypes;
  private ObservableCollection<IssuePriority> _issuePriorities;
  private ObservableCollection<ModelStackViewModel> _models;

  /// <summary>
  /// AllModels holds every stack returned by the service. AllModelViewModels holds the matching
  /// rows and is the unfiltered source from which Models is cut.
  /// </summary>
  protected List<ModelStack> AllModels;
  protected List<ModelStackViewModel> AllModelViewModels;

  public IssueSetSelectorViewModel IssueSetSelectorViewModel { get; }

  public IssueAssigneeSelectorViewModel IssueAssigneeSelectorViewModel { get; }

  public string FilterText
  {
    get => _filterText;
    // Refilters on every set, even when the text is unchanged, which rebuilds Models and recounts
    // the select-all state.
    set
    {
      SetProperty(ref _filterText, value);
      SetFilteredModels(_filterText);
    }
  }

  public bool IsAllModelsSelected
  {
    get => _isAllModelsSelected;
    // A value set from the view selects or clears rows; when CheckAllModelsSelection sets it, the
    // flag suppresses that push.
    set
    {
      SetProperty(ref _isAllModelsSelected, value);

      if (!_isModelSelectionUpdating)
      {
        UpdateModelsSelection(_isAllModelsSelected);
      }
    }
  }

  public bool IsLoading
  {
    get => _isLoading;
    set => SetProperty(ref _isLoading, value);
  }

  public DateTime? IssueDueDate
  {
    get => _issueDueDate;
    set => SetProperty(ref _issueDueDate, value);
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

  public ObservableCollection<IssueType> IssueTypes
  {
    get => _issueTypes;
    set => SetProperty(ref _issueTypes, value);
  }

  public ObservableCollection<IssuePriority> IssuePriorities
  {
    get => _issuePriorities;
    set => SetProperty(ref _issuePriorities, value);
  }

  public ObservableCollection<ModelStackViewModel> Models
  {
    get => _models;
    set => SetProperty(ref _models, value);
  }

  protected CreateIssueBaseDialogViewModel(
      string title,
      IApplicationLoggingService applicationLoggingService,
      IBimApiService bimApiService,
      IAppSettings appSettings,
      ICommonProjectDataService commonProjectDataService,
      IHostApplicationService hostApplicationService,
      IModelsAssociationService modelsAssociationService,
      ErrorHandingService errorHandingService,
      Analytics analytics)
      : base(title)
  {
    ApplicationLoggingService = applicationLoggingService;
    BimApiService = bimApiService;
    AppSettings = appSettings;
    HostApplicationService = hostApplicationService;
    ModelsAssociationService = modelsAssociationService;
    ErrorHandingService = errorHandingService;
    Analytics = analytics;

    // The issue-set selector starts with an empty, non-null selection collection.
    IssueSetSelectorViewModel = new IssueSetSelectorViewModel(bimApiService, ApplicationLoggingService, appSettings)
    {
      SelectedItems = new ObservableCollection<IssueSetViewModel>(),
    };

    IssueAssigneeSelectorViewModel = new IssueAssigneeSelectorViewModel(bimApiService, ApplicationLoggingService, appSettings, commonProjectDataService);
  }

  protected void SetFilteredModels(string filterText)
  {
    ApplicationLoggingService.LogInformation("Update filtered models using filter: " + filterText);

    List<ModelStackViewModel> models;
    // Null or empty text keeps every row. Otherwise a row stays when its document number or name,
    // revision, title or discipline matches the lowered filter through the Contains extension.
    if (string.IsNullOrEmpty(filterText))
    {
      models = AllModelViewModels;
    }
    else
    {
      string filter = filterText.ToLower();
      models = AllModelViewModels.Where(i =>
          i.DocumentNumberOrName.Contains(filter, true) ||
          i.Revision.Contains(filter, true) ||
          i.Title.Contains(filter, true) ||
          i.Discipline.Contains(filter, true)).ToList();
    }

    // Models is replaced with a new collection rather than edited in place, then the select-all
    // state is recomputed for the rows now visible.
    Models = new ObservableCollection<ModelStackViewModel>(models);
    CheckAllModelsSelection();
  }

  protected void CheckAllModelsSelection()
  {
    if (!_isAllModelsSelectionUpdating)
    {
      // With no rows loaded, the checkbox is left as it is.
      if (AllModelViewModels.Count == 0)
      {
        return;
      }

      // Only visible rows count. Example: 4 rows shown with 3 selected gives false; 4 of 4 gives
      // true; a filter matching nothing gives 0 of 0, which is false.
      int selectedNonPublishedModels = Models.Count(i => i.IsSelected);
      _isModelSelectionUpdating = true;

      if (selectedNonPublishedModels == 0 || selectedNonPublishedModels < Models.Count)
      {
        IsAllModelsSelected = false;
      }

      if (selectedNonPublishedModels == Models.Count && selectedNonPublishedModels != 0)
      {
        IsAllModelsSelected = true;
      }

      _isModelSelectionUpdating = false;
      ApplicationLoggingService.LogInformation($"All models selected: {IsAllModelsSelected}");
    }
  }

  protected void UpdateModelsSelection(bool isAllModelsSelected)
  {
    ApplicationLoggingService.LogInformation($@"Update models selection using SelectAll checkbox with value: {isAllModelsSelected}");

    _isAllModelsSelectionUpdating = true;
    // Only rows in the filtered Models change, and rows that cannot be selected keep their current
    // state; hidden rows are untouched.
    foreach (ModelStackViewModel item in Models)
    {
      if (item.CanBeSelected)
      {
        item.IsSelected = isAllModelsSelected;
      }
    }

    _isAllModelsSelectionUpdating = false;
  }

  /// <summary>
  /// The token is checked before each awaited step, so a cancelled dialog stops before its next
  /// service request.
  /// </summary>
  protected virtual async Task InitializeValues(CancellationToken cancellationToken)
  {
    IssueTypes = new ObservableCollection<IssueType>
    {
      IssueType.Issue,
      IssueType.Clash,
      IssueType.Rfi,
      IssueType.Punchlist,
      IssueType.Other,
    };

    // Punchlist is the preselected type; no default priority is set here.
    IssueType = IssueType.Punchlist;

    ApplicationLoggingService.LogInformation("IssueTypes are initialized.");

    IssuePriorities = new ObservableCollection<IssuePriority>
    {
      IssuePriority.Critical,
      IssuePriority.High,
      IssuePriority.Medium,
      IssuePriority.Low,
      IssuePriority.Minor,
    };

    ApplicationLoggingService.LogInformation("IssuePriorities are initialized.");

    cancellationToken.ThrowIfCancellationRequested();

    await IssueSetSelectorViewModel.Refresh(cancellationToken);
    ApplicationLoggingService.LogInformation("IssueSets are initialized.");

    cancellationToken.ThrowIfCancellationRequested();

    await IssueAssigneeSelectorViewModel.Refresh(cancellationToken);
    ApplicationLoggingService.LogInformation("IssueAssignee are initialized.");

    cancellationToken.ThrowIfCancellationRequested();

    // Model stacks come from the project in AppSettings.SelectedProjectId and are mapped to
    // ModelStack through ModelStackDtoMapper.
    var modelsDtos = await BimApiService.ListModelStacks(AppSettings.SelectedProjectId, cancellationToken);

    var modelStackMapper = new ModelStackDtoMapper();
    AllModels = modelsDtos.Select(i => modelStackMapper.MapToModelStack(i)).ToList();

    // Outside Navisworks this set stays empty, so no row starts selected.
    HashSet<string> mappedModelIds = new HashSet<string>();

    if (HostApplicationService.HostApplication == HostApplication.Navisworks)
    {
      cancellationToken.ThrowIfCancellationRequested();

      // In Navisworks, the ids of models already associated with the project decide which rows
      // start selected.
      mappedModelIds = (await ModelsAssociationService.GetAssociatedModelsAsync(AppSettings.SelectedProjectId, false)).Select(i => i.Id).ToHashSet();

      ApplicationLoggingService.LogInformation("Models mapping data are applied.");
    }

    AllModelViewModels = GetModelsToDisplay(AllModels, mappedModelIds);
    // Each row's IsSelected change drives CheckAllModelsSelection.
    AllModelViewModels.ForEach(i => i.PropertyChanged += OnPropertyChanged);

    // Applies the filter text that is already set and computes the initial select-all state.
    SetFilteredModels(FilterText);
    ApplicationLoggingService.LogInformation("Models are initialized.");
  }

  private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
  {
    if (e.PropertyName == nameof(ModelStackViewModel.IsSelected))
    {
      CheckAllModelsSelection();
    }
  }

  /// <summary>
  /// Builds one row per model and orders the rows: preselected rows first, then associated rows
  /// that could not be preselected, then by DisplayName. Example: A, associated with a revision, B,
  /// associated without one, and C, not associated, come out as A, B, C whatever their names.
  /// </summary>
  private List<ModelStackViewModel> GetModelsToDisplay(List<ModelStack> allModels, HashSet<string> mappedModelIds)
  {
    var modelsForMapping = allModels.Select(i =>
        {
          // A model with no current revision is shown but cannot be selected, so it is never
          // preselected even when associated.
          bool canBeSelected = !string.IsNullOrEmpty(i.CurrentRevision);
          string discipline = i.DocumentMetadata != null ? i.DocumentMetadata.Discipline : string.Empty;

          // Without document metadata, the row falls back to DisplayName for the number column and
          // uses empty strings for revision, title and discipline.
          return new ModelStackViewModel
          {
            Id = i.Id,
            CanBeSelected = canBeSelected,
            DocumentNumberOrName = i.DocumentMetadata != null ? i.DocumentMetadata.DocumentNumber : i.DisplayName,
            DisplayName = i.DisplayName,
            Revision = i.DocumentMetadata != null ? i.DocumentMetadata.Revision : string.Empty,
            Title = i.DocumentMetadata != null ? i.DocumentMetadata.Title : string.Empty,
            Discipline = discipline,
            IsSelected = canBeSelected && mappedModelIds.Contains(i.Id),
          };
        })
        .OrderByDescending(i => i.IsSelected)
        .ThenByDescending(i => mappedModelIds.Contains(i.Id))
        .ThenBy(i => i.DisplayName)
        .ToList();

    return modelsForMapping;
  }

  public override void OnDialogClosed()
  {
    // The null check covers a dialog closed before InitializeValues built the rows.
    AllModelViewModels?.ForEach(i => i.PropertyChanged -= OnPropertyChanged);
    base.OnDialogClosed();
  }
}
