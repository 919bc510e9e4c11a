/*
 * Drives a dialog that pairs each Navisworks model loaded in the host with a model from the
 * selected project, or with none. When the dialog opens, it fetches the project's models and the
 * stored mapping, builds one row per Navisworks model, and records a sorted snapshot of the
 * confirmed pairs. Saving writes the confirmed pairs to mapping storage and refreshes that
 * snapshot. Closing without saving compares the current pairs with the snapshot and asks for
 * confirmation when they differ. Sorting replaces the row collection, and the dropdown list is
 * reordered in place so that selected entries sink to the bottom.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Dialogs;
using CalsaTo.Integrations.Dialogs.ViewModels;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.ViewModels;
using CalsaTo.Integrations.Mvvm.Navisworks.ModelsAssociation.Models;
using CalsaTo.Integrations.Mvvm.Navisworks.Properties;
using Prism.Commands;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Mvvm.Navisworks.ModelsAssociation.Dialogs.ViewModels
{
    using Events = CalsaTo.Integrations.Common.HeapAnalytics.Events;

    public class ModelsAssociationViewModel : DialogViewModel
    {
        private readonly IApplicationLoggingService _loggingService;
        private readonly IModelsSynchronizationService _modelsSynchronizationService;
        private readonly IModelsProvider _modelsProvider;
        private readonly IModelsMappingService _modelsMappingService;
        private readonly IModelsMappingStorage _modelsMappingStorage;

        private readonly IBimApiService _bimApiService;
        private readonly IDesignIssueDialogService _dialogService;
        /// <summary>
        /// Confirmed pairs as they were last loaded or saved, kept ordered by NavisworksModelId so
        /// that a freshly built list, sorted the same way, can be compared with SequenceEqual.
        /// </summary>
        private readonly List<MappingEntry> _mappingEntries;

        private readonly IAppSettings _appSettings;
        private readonly Analytics _analytics;

        private bool _isBusy;
        private string _searchText;

        /// <summary>
        /// Status column sort step. It starts at MappingStatusOne because the rows are first loaded
        /// in that order, so the first click on the status header moves to MappingStatusTwo.
        /// </summary>
        private MappingsSortingCriteria _statusColumnCurrentSortingCriteria =
            MappingsSortingCriteria.MappingStatusOne;

        private ObservableCollection<MappingStackViewModel> _calvarixModels;
        private ObservableCollection<MappingViewModel> _mappingModels;

        public ModelsAssociationViewModel(IApplicationLoggingService loggingService,
            IModelsSynchronizationService modelsSynchronizationService,
            IModelsMappingService modelsMappingService,
            IModelsMappingStorage modelsMappingStorage,
            IModelsProvider modelsProvider,
            IDesignIssueDialogService dialogService,
            IAppSettings appSettings,
            Analytics analytics,
            IBimApiService bimApiService) :
            base(Resources.ModelMappingViewTitle)
        {
            _loggingService = loggingService ?? throw new ArgumentNullException(nameof(loggingService));
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            _analytics = analytics ?? throw new ArgumentNullException(nameof(analytics));
            _bimApiService = bimApiService ?? throw new ArgumentNullException(nameof(bimApiService));

            // Unlike the five dependencies above, these four are stored without a null check.
            _modelsMappingService = modelsMappingService;
            _modelsMappingStorage = modelsMappingStorage;
            _modelsProvider = modelsProvider;
            _modelsSynchronizationService = modelsSynchronizationService;
            _mappingEntries = new List<MappingEntry>();
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        public ObservableCollection<MappingStackViewModel> CalvarixModels
        {
            get => _calvarixModels;
            set => SetProperty(ref _calvarixModels, value);
        }

        public ObservableCollection<MappingViewModel> MappingModels
        {
            get => _mappingModels;
            set => SetProperty(ref _mappingModels, value);
        }

        public string Description => Resources.ModelMappingViewDescription;

        public string LearnMoreText => Resources.ModelsMappingViewLearnMoreText;

        public string SaveButtonText => Resources.ModelsMappingViewSaveText;

        public string CancelButtonText => Resources.ModelsMappingViewCancelText;

        public string SelectModelText => Resources.ModelsMappingViewSelectModelText;

        /// <summary>
        /// Each read of a command property builds a new DelegateCommand. ObservesProperty
        /// re-evaluates CanExecute only when MappingModels is assigned, not when the collection's
        /// contents change, which is why Sort assigns a new collection.
        /// </summary>
        public DelegateCommand SaveCommand =>
            new DelegateCommand(Save, CanSave).ObservesProperty(() => MappingModels);

        public DelegateCommand LearnMoreCommand => new DelegateCommand(LearnMore);

        public DelegateCommand CalvarixModelSelectionCommand => new DelegateCommand(CalvarixModelSelectionChanged);

        public DelegateCommand<object> SortCommand =>
            new DelegateCommand<object>(Sort, CanSort).ObservesProperty(() => MappingModels);

        /// <summary>
        /// async void, so the dialog shows before loading finishes. InitializeValues catches and
        /// logs its own errors, so none escape here.
        /// </summary>
        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);
            await InitializeValues();
        }

        protected override void Close(IDialogResult dialogResult)
        {
            base.Close(dialogResult);
            // Any result other than OK, including a close through CanCloseDialog after the user
            // discards changes, is reported as a cancel.
            if (dialogResult.Result != ButtonResult.OK)
            {
                _analytics.ModelsAssociationCancelMessage(Events.Areas.AssociateModels);
            }
        }

        /// <summary>
        /// The dialog closes without a prompt when there are no confirmed pairs, or when they equal
        /// the snapshot once ordered by NavisworksModelId. Otherwise it shows the confirmation
        /// dialog, and closing is allowed only if the user picks Ignore.
        /// </summary>
        public override bool CanCloseDialog()
        {
            var confirmedMappings = GetConfirmedMappings();

            var changesAreApplied = false;
            var canClose = false;


            if (confirmedMappings != null && confirmedMappings.Count > 0)
            {
                // if current current mapping  is the same as when the dialog is opened
                // then close the dialog without showing the popup
                changesAreApplied = !confirmedMappings.OrderBy(x => x.NavisworksModelId)
                    .SequenceEqual(_mappingEntries);
            }

            if (changesAreApplied)
            {
                // canClose is read right after this call, so it only reflects the user's choice if
                // the callback has already run by then.
                _dialogService.ShowManagedDialog("MappingsConfirmationView",
                    new DialogParameters
                    {
                        {"OwnerWindowHandle", IntPtr.Zero}
                    },
                    result => { canClose = result.Result == ButtonResult.Ignore; });
            }
            else
            {
                canClose = true;
            }

            return canClose;
        }

        /// <summary>
        /// The sort button's Tag names the column. Any other sender or Tag throws
        /// ArgumentException.
        /// </summary>
        private void Sort(object buttonObject)
        {
            if (!(buttonObject is ToggleButton buttonClicked))
            {
                throw new ArgumentException();
            }

            SortingColumn column;
            if (buttonClicked.Tag is SortingColumn t)
            {
                column = t;
            }
            else
            {
                throw new ArgumentException();
            }

            // A null IsChecked, the third toggle state, counts as unchecked and so sorts
            // descending.
            var buttonChecked = buttonClicked.IsChecked.HasValue && buttonClicked.IsChecked.Value;

            var sortingCriteria = MappingsSortingCriteria.ModelNameAscending;
            switch (column)
            {
                case SortingColumn.NavisworksModel:
                    sortingCriteria = buttonChecked
                        ? MappingsSortingCriteria.ModelNameAscending
                        : MappingsSortingCriteria.ModelNameDescending;
                    break;

                case SortingColumn.MappingStatus:
                    // Each click moves the status order one step through a cycle of three (One,
                    // Two, Three, then back to One), whatever the button's checked state.
                    switch (_statusColumnCurrentSortingCriteria)
                    {
                        case MappingsSortingCriteria.MappingStatusOne:
                            _statusColumnCurrentSortingCriteria = MappingsSortingCriteria.MappingStatusTwo;
                            break;
                        case MappingsSortingCriteria.MappingStatusTwo:
                            _statusColumnCurrentSortingCriteria = MappingsSortingCriteria.MappingStatusThree;
                            break;
                        case MappingsSortingCriteria.MappingStatusThree:
                            _statusColumnCurrentSortingCriteria = MappingsSortingCriteria.MappingStatusOne;
                            break;
                    }

                    sortingCriteria = _statusColumnCurrentSortingCriteria;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            var orderedEnumerable = OrderMappingsBy(MappingModels, sortingCriteria);
            
            // A new collection is assigned rather than the old one reordered, so the property
            // change fires and the commands that observe MappingModels are re-evaluated.
            MappingModels = new ObservableCollection<MappingViewModel>(orderedEnumerable.ToList());
        }

        private IEnumerable<MappingViewModel> OrderMappingsBy(
            IEnumerable<MappingViewModel> mappingModels, MappingsSortingCriteria criteria)
        {
            // OrderBy on a constant key changes nothing, because LINQ sorting is stable, but it
            // gives an ordered sequence so that ThenBy can always be chained below. It also copies
            // the input to a list first, which materialises any deferred query passed in.
            var sortedMappings = mappingModels.ToList().OrderBy(x => 0);
            
            switch (criteria)
            {
                case MappingsSortingCriteria.MappingStatusOne:
                case MappingsSortingCriteria.MappingStatusTwo:
                case MappingsSortingCriteria.MappingStatusThree:
                    // The order for a status criterion is a list of MappingStatus values. Rows are
                    // ranked by where their status appears in it, and a status missing from the
                    // list gets -1 and sorts first.
                    var order = ModelMappingSortingOrders.Orders[criteria];
                    sortedMappings = sortedMappings.OrderBy(x => order.IndexOf(x.MappingStatus));
                    break;
            }

            // Name ordering applies only as a tie-breaker under the status ranking, or under the
            // constant key when no status criterion was chosen. It is added only when the
            // criterion carries that flag.
            if (criteria.HasFlag(MappingsSortingCriteria.ModelNameAscending))
            {
                sortedMappings = sortedMappings.ThenBy(x => x.NavisworksModelName);
            }

            if (criteria.HasFlag(MappingsSortingCriteria.ModelNameDescending))
            {
                sortedMappings = sortedMappings.ThenByDescending(x => x.NavisworksModelName);
            }
            

            return sortedMappings;
        }

        private IEnumerable<MappingStackViewModel> OrderCalvarixModelsBy(
            IEnumerable<MappingStackViewModel> mappingModels, DropdownSortingCriteria criteria)
        {
            var sortedMappings = mappingModels.ToList().OrderBy(x => 0);

            if (criteria.HasFlag(DropdownSortingCriteria.SelectedBottom))
            {
                // Ordering on the boolean puts false before true, so unselected entries come first
                // and selected ones last. Stable sorting keeps the existing relative order within
                // each group.
                sortedMappings = sortedMappings.OrderBy(x => x.IsSelected);
            }

            if (criteria.HasFlag(DropdownSortingCriteria.ModelNameAscending))
            {
                sortedMappings = sortedMappings.ThenBy(x => x.MappingStack.DisplayName);
            }

            if (criteria.HasFlag(DropdownSortingCriteria.ModelNameDescending))
            {
                sortedMappings = sortedMappings.ThenByDescending(x => x.MappingStack.DisplayName);
            }

            // Without SelectNoneOnTop the result stays a lazy ordered sequence. With it, the list
            // is materialised so that Default can be moved to index 0.
            if (!criteria.HasFlag(DropdownSortingCriteria.SelectNoneOnTop))
            {
                return sortedMappings;
            }

            var sortable = sortedMappings.ToList();
            if (sortable.IndexOf(MappingStackViewModel.Default) != 0)
            {
                sortable.Remove(MappingStackViewModel.Default);
                sortable.Insert(0, MappingStackViewModel.Default);
            }

            return sortable;
        }

        private void CalvarixModelSelectionChanged()
        {
            ReorderCalvarixModels(CalvarixModels);
        }

        /// <summary>
        /// Moves items inside the existing ObservableCollection instead of replacing it, so the
        /// bound dropdown keeps the same collection instance. Each item is moved to its sorted
        /// index, and Default is skipped and left where it is. For example, with [Default, A, B]
        /// and A selected, the sorted order is [Default, B, A], so B moves from 2 to 1, after which
        /// A is already at 2.
        /// </summary>
        private void ReorderCalvarixModels(ObservableCollection<MappingStackViewModel> calvarixModels)
        {
            var orderedCalvarixModels = OrderCalvarixModelsBy(
                calvarixModels, DropdownSortingCriteria.SelectedBottom).ToList();
            for (var index = 0; index < orderedCalvarixModels.Count; index++)
            {
                var orderedItem = orderedCalvarixModels[index];
                if (Equals(orderedItem, MappingStackViewModel.Default))
                { 
                    continue;
                }

                var oldIndex = CalvarixModels.IndexOf(orderedItem);
                if (oldIndex != index)
                {
                    calvarixModels.Move(oldIndex, index);
                }
            }
        }

        /// <summary>
        /// async void as a command handler. If saving throws, the error is logged and the dialog
        /// stays open, because Close runs only after SaveChanges completes.
        /// </summary>
        private async void Save()
        {
            try
            {
                await SaveChanges();

                Close(new DialogResult(ButtonResult.OK));
            }
            catch (Exception x)
            {
                _loggingService.LogError(x);
            }
        }

        /// <summary>
        /// Saving is enabled only when the row collection exists and has at least one row.
        /// </summary>
        private bool CanSave()
        {
            var mappedModel = MappingModels;
            var mappingsExists = mappedModel != null && mappedModel.Any();
            return mappingsExists && mappedModel.Any();
        }

        private bool CanSort(object obj)
        {
            var mapModels = MappingModels;
            return mapModels != null && mapModels.Any();
        }

        private void LearnMore()
        {
            // Opens the link from resources through the shell, which normally means the default
            // browser for a URL.
            Process.Start(Resources.ModelsMappingViewLearnMoreLink);
        }

        private async Task InitializeValues()
        {
            try
            {
                IsBusy = true;

                // The synchronization state is set to Initializing before any data is fetched. It
                // is not changed again in this method.
                _modelsSynchronizationService.SetSynchronizationState(
                    ModelsSynchronizationState.Initializing);

                var calvarixModelsData = await _modelsProvider.GetCalvarixModels(_appSettings.SelectedProjectId);
                var mappingEntriesData = await _modelsMappingService.GetMapping();

                var navisworksModels = _modelsProvider.GetModels(true);

                // populate list of calvarix model to bind with view
                var calvarixModelsViewModels = new List<MappingStackViewModel>
                {
                    MappingStackViewModel.Default
                };

                foreach (var calvarixModel in calvarixModelsData)
                {
                    calvarixModelsViewModels.Add(new MappingStackViewModel(calvarixModel.Id,
                        calvarixModel.DisplayName));
                }

                CalvarixModels = new ObservableCollection<MappingStackViewModel>(
                    calvarixModelsViewModels);

                // Populate mapping models with Navisworks models
                var mappingModels = navisworksModels.Select(m =>
                {
                    // A Navisworks model with no stored entry gets status NotSet. Its dropdown
                    // value is whichever stack matches a null CalvarixModelId, if any.
                    var mappedEntry = mappingEntriesData?.FirstOrDefault(i =>
                        i.NavisworksModelId.Equals(m.Guid));

                    var mappedCalvarixStack = CalvarixModels.FirstOrDefault(i => i.MappingStack.Id ==
                                                                             mappedEntry?.CalvarixModelId);

                    var mappingViewModel = new MappingViewModel
                    {
                        NavisworksModelId = m.Guid,
                        NavisworksModelName = Path.GetFileNameWithoutExtension(m.FileName),
                        CalvarixStackViewModel = mappedCalvarixStack,
                        MappingStatus = mappedEntry?.MappingStatus ?? MappingStatus.NotSet
                    };

                    return mappingViewModel;
                });

                mappingModels = OrderMappingsBy(mappingModels, MappingsSortingCriteria.MappingStatusOne);
                MappingModels = new ObservableCollection<MappingViewModel>(mappingModels);

                // Runs after CalvarixModels is assigned because it reorders that collection in
                // place.
                ReorderCalvarixModels(CalvarixModels);

                // The snapshot is taken from the loaded rows, so a dialog closed without edits
                // does not prompt.
                var mappingEntries = GetConfirmedMappings();

                SaveMappingEntriesState(mappingEntries);
            }
            catch (Exception x)
            {
                _loggingService.LogError(x);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task SaveChanges()
        {
            var mappingEntries = GetConfirmedMappings();
            // Null only when MappingModels is null. An empty list still passes, so an empty
            // mapping is saved.
            if (mappingEntries == null)
            {
                return;
            }

            // check if any mapping has changed
            if (mappingEntries?.OrderBy(x => x.NavisworksModelId)
                .SequenceEqual(_mappingEntries) == true)
            {
                _analytics.ModelsAssociationConfirmMessage(Events.Areas.AssociateModels);
            }
            else
            {
                _analytics.ModelsAssociationConfirmSelectionMessage(Events.Areas.AssociateModels);
            }

            // set new mappings
            var mapping = new MappingState(_appSettings.SelectedProjectId, mappingEntries);
            // The mapping is saved under the BIM API resource server URI, with the selected
            // project's id inside the state. If this throws, the snapshot below is not refreshed.
            await _modelsMappingStorage.Save(_bimApiService.ResourceServerUri, mapping);

            // save differences for next check
            SaveMappingEntriesState(mappingEntries);
        }

        /// <summary>
        /// Keeps rows whose status is Mapped or ReMapping and whose chosen stack has a non-null Id,
        /// and writes each one as Mapped. For example, rows (a, Mapped, X), (b, ReMapping, Y) and
        /// (c, NotSet, Z) give entries (X, a, Mapped) and (Y, b, Mapped). Returns null when
        /// MappingModels is null.
        /// </summary>
        private List<MappingEntry> GetConfirmedMappings()
        {
            return MappingModels?.Where(m =>
                (m.MappingStatus == MappingStatus.Mapped || m.MappingStatus == MappingStatus.ReMapping) &&
                m.CalvarixStackViewModel?.MappingStack.Id != null).Select(x =>
                new MappingEntry(x.CalvarixStackViewModel.MappingStack.Id,
                    x.NavisworksModelId, MappingStatus.Mapped)).ToList();
        }

        private void SaveMappingEntriesState(List<MappingEntry> mappingEntries)
        {
            // The snapshot is cleared first, so a null or empty input leaves it empty rather than
            // keeping older pairs.
            _mappingEntries.Clear();
            if (mappingEntries != null && mappingEntries.Count > 0)
            {
                _mappingEntries.AddRange(mappingEntries.OrderBy(x => x.NavisworksModelId));
            }
        }

    }
}
