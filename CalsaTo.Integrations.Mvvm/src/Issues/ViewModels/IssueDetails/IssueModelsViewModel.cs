/*
 * Drives the models tab. The project's model list is held in a static Models and split into
 * SelectedModels and UnselectedModels by whether the issue's SubjectModelsIds contains each model.
 * The list is fetched from the BIM API on first use and again when navigating or after an issue
 * update, sorted by document number or else display name. In edit mode toggling moves a model
 * between the two collections, and every change to SelectedModels rewrites
 * EditModeIssueViewModel.SelectedModels from the IsSelected flags. Search filters both collections
 * by document number.
 */
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Mappers;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.Base;
using CalsaTo.Integrations.Mvvm.Properties;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails
{
    public class IssueModelsViewModel : IssueDetailsBaseViewModel
    {
        private readonly IBimApiService _bimApiService;
        private readonly Analytics _analytics;
        private readonly IAppSettings _appSettings;

        private bool _isCounterVisible;
        private bool _isWarningVisible;
        private bool _isSearchEnabled;
        private int _selectedModelsCount;

        #region Constructors
        public IssueModelsViewModel(IBimApiService bimApiService, Analytics analytics, IApplicationLoggingService logger, IAppSettings appSettings)
            : base(logger, Resources.IssueModelsTabText)
        {
            _bimApiService = bimApiService ?? throw new ArgumentNullException(nameof(bimApiService));
            _analytics = analytics ?? throw new ArgumentNullException(nameof(analytics));
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));

            SelectedModels = new ObservableCollection<IssueModelViewModel>();
            UnselectedModels = new ObservableCollection<IssueModelViewModel>();

            // Rebuilt from the IsSelected flags in Models, not from this collection, so models
            // hidden by a search stay in the edited issue; every Add, Remove or Clear reruns it.
            SelectedModels.CollectionChanged += (sender, args) =>
            {
                if (DisplayMode != IssueDisplayMode.Edit || EditModeIssueViewModel == null) return;
                EditModeIssueViewModel.SelectedModels.Clear();
                EditModeIssueViewModel.SelectedModels.AddRange(Models.Where(m => m.IsSelected));
            };
        }
        #endregion

        #region Properties

        public bool IsCounterVisible
        {
            get => _isCounterVisible;
            set => SetProperty(ref _isCounterVisible, value);
        }

        public bool IsWarningVisible
        {
            get => _isWarningVisible;
            set => SetProperty(ref _isWarningVisible, value);
        }

        public bool IsSearchEnabled
        {
            get => _isSearchEnabled;
            set => SetProperty(ref _isSearchEnabled, value);
        }

        public int SelectedModelsCount
        {
            get => _selectedModelsCount;
            set => SetProperty(ref _selectedModelsCount, value);
        }

        #endregion

        #region Collections
        /// <summary>
        /// Static, so one list and its IsSelected flags are shared by every instance of this class
        /// and kept between refreshes.
        /// </summary>
        public static IList<IssueModelViewModel> Models { get; private set; }

        public ObservableCollection<IssueModelViewModel> SelectedModels { get; }
        public ObservableCollection<IssueModelViewModel> UnselectedModels { get; }
        #endregion

        #region Command Properties
        public DelegateCommand<object> ToggleModelSelectionCommand => new(ToggleModelSelection);
        public DelegateCommand<string> SearchCommand => new(OnSearchCommand);
        public DelegateCommand CancelEditModeCommand => new(CancelEditMode);
        public DelegateCommand UpdateIssueCommand =>
            new DelegateCommand(UpdateIssue, CanExecuteUpdateIssueCommand)
                .ObservesProperty(() => IsLoading)
                .ObservesProperty(() => EditModeIssueViewModel)
                .ObservesProperty(() => EditModeIssueViewModel.AllowIssueUpdate);

        private bool CanExecuteUpdateIssueCommand() => !IsLoading && EditModeIssueViewModel != null && EditModeIssueViewModel.AllowIssueUpdate;
        #endregion

        protected override async Task OnRefreshData(CancellationToken cancellationToken)
        {
            await InitializeModels(cancellationToken);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            switch (args.PropertyName)
            {
                // Loading changes whether search may be enabled, so the flag is recomputed on each
                // IsLoading change.
                case nameof(IsLoading):
                    UpdateSearchControlEnableState();
                    break;
            }
        }

        #region Helpers
        private async Task InitializeModels(CancellationToken cancellationToken)
        {
            // The stored list is reused unless none exists yet, the user is moving to or between
            // issues, or UpdateIssueDetails is set.
            if (Models == null || IsNavigatingBetweenIssues || IsNavigatingToIssue || UpdateIssueDetails)
            {
                Models = await GetModels(cancellationToken);
            }

            SelectedModels.Clear();
            UnselectedModels.Clear();

            // With no models both collections stay empty, and the counter, search flag and edit
            // model's temporary models are left as they were.
            if (Models == null || !Models.Any()) return;

            foreach (IssueModelViewModel issueModelViewModel in Models)
            {
                // Selection comes fresh from the issue each time, replacing flags left on the
                // shared items by earlier toggles.
                issueModelViewModel.IsSelected = IssueViewModel.SubjectModelsIds.Contains(issueModelViewModel.ModelId);
                var collection = issueModelViewModel.IsSelected ? SelectedModels : UnselectedModels;
                collection.Add(issueModelViewModel);
            }

            UpdateIconsState();
            UpdateSearchControlEnableState();

            // The edit model receives a copy of the selected models as they stand after loading.
            EditModeIssueViewModel?.SetTempModels(SelectedModels.ToList());
        }

        private async Task<IList<IssueModelViewModel>> GetModels(CancellationToken cancellationToken)
        {
            var models = new List<IssueModelViewModel>();
            try
            {
                var modelStacksDto = await _bimApiService.ListModelStacks(_appSettings.SelectedProjectId, cancellationToken);
                var mapper = new ModelStackDtoMapper();
                // Example: a stack with DocumentNumber "A-200" sorts under "A-200"; one with no
                // metadata or an empty number sorts under its DisplayName, and both kinds of key
                // are compared together.
                var modelStacks = modelStacksDto.Select(i => mapper.MapToModelStack(i))
                    .OrderBy(i =>
                    {
                        if (!String.IsNullOrEmpty(i.DocumentMetadata?.DocumentNumber))
                        {
                            return i.DocumentMetadata.DocumentNumber;
                        }
                        return i.DisplayName;
                    }).ToList();
                if (modelStacks == null || !modelStacks.Any()) return models;

                foreach (var modelStack in modelStacks)
                {
                    models.Add(IssuesViewModelMapper.GetIssueModelViewModel(modelStack));
                }
            }
            catch (Exception ex)
            {
                // Any failure, cancellation included, is logged and passed on, so no empty list is
                // kept in Models in place of the stacks the server could not send.
                Logger.LogError(ex, ex.ToString());
                throw;
            }
            return models;
        }

        private void ToggleModelSelection(object obj)
        {
            // Selection can only change in edit mode; clicks in view mode are ignored.
            if (obj is not IssueModelViewModel modelViewModel || DisplayMode != IssueDisplayMode.Edit) return;

            // The flag is flipped before the moves, so the SelectedModels handler already sees the
            // new state.
            modelViewModel.IsSelected = !modelViewModel.IsSelected;
            if (modelViewModel.IsSelected)
            {
                UnselectedModels.Remove(modelViewModel);
                SelectedModels.Add(modelViewModel);
                _analytics.ModelsClickedAddMessage(Areas.Messages);
            }
            else
            {
                UnselectedModels.Add(modelViewModel);
                SelectedModels.Remove(modelViewModel);
                _analytics.ModelClickedRemoveMessage(Areas.Messages);
            }

            UpdateIconsState();
            UpdateSearchControlEnableState();
        }

        private void OnSearchCommand(string searchText)
        {
            // Both collections are refilled from Models; selection flags are untouched, so
            // clearing the search shows every model again.
            SelectedModels.Clear();
            UnselectedModels.Clear();

            var isSearchTextEmpty = String.IsNullOrEmpty(searchText);
            CompareInfo compareInfo = CultureInfo.InvariantCulture.CompareInfo;
            // IgnoreNonSpace lets "e" match "é", and IgnoreCase lets "ab" match "XAB-1" at index
            // 1.
            const CompareOptions compareOptions = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;

            foreach (var model in Models)
            {
                if (isSearchTextEmpty || compareInfo.IndexOf(model.DocumentNumber, searchText, compareOptions) >= 0)
                {
                    if (model.IsSelected)
                        SelectedModels.Add(model);
                    else
                        UnselectedModels.Add(model);
                }
            }

            if (DisplayMode == IssueDisplayMode.Edit)
            {
                _analytics.EditIssuesPanelSearchMessage(Areas.Messages);
            }
            else if (DisplayMode == IssueDisplayMode.View)
            {
                _analytics.RaiseModelsSearchTriggered();
            }
        }

        private void UpdateIconsState()
        {
            // Counts across all Models, filtered out by search or not; for example 3 selected
            // shows the counter at 3 and hides the warning, while 0 shows the warning.
            SelectedModelsCount = Models.Count(i => i.IsSelected);
            IsCounterVisible = SelectedModelsCount > 0;
            IsWarningVisible = !IsCounterVisible;
        }

        private void UpdateSearchControlEnableState()
        {
            // In view mode only selected models are shown, so search is enabled only if there is
            // at least one; in edit mode unselected models count too.
            IsSearchEnabled = !IsLoading && (SelectedModels.Count > 0 || (UnselectedModels.Count > 0 && DisplayMode == IssueDisplayMode.Edit));
        }
        #endregion

        #region Edit Mode Methods
        /// <summary>
        /// Unlike the details tab, no null check guards EditModeIssueViewModel here.
        /// </summary>
        public async void CancelEditMode()
        {
            await EditModeIssueViewModel.CancelEditMode();
        }

        public async void UpdateIssue()
        {
            await EditModeIssueViewModel.UpdateIssue();
        }
        #endregion
    }
}
