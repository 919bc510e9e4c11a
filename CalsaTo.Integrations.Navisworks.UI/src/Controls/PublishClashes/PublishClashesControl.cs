/*
 * Runs a wizard in the Navisworks plugin that turns Clash Detective results into issues on a
 * remote project and keeps both sides in step. RefreshControl reads the clash tests into the tests
 * grid. The Next button reads the results of the selected tests, loads any existing issues whose
 * ids match the clash ids, and loads the project's confirmed model mapping into the clashes grid.
 * The Publish button turns the selected clash rows into ClashSync objects and publishes them
 * through PublishClashService. It then writes the new statuses back into Navisworks and refreshes
 * the published rows. All steps share one TestsAndClashesDataSet and the caches _testRows,
 * _testResults, _issues and _modelStacksByIssue, and WizardStep decides which of the three child
 * panels is visible.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.Extensions;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI;
using CalsaTo.Integrations.Common.UI.Constants;
using CalsaTo.Integrations.Common.UI.Controls;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.Comparers;
using CalsaTo.Integrations.Common.UI.Extensions;
using CalsaTo.Integrations.Common.UI.Forms;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Common.UI.Models;
using CalsaTo.Integrations.Common.UI.Services;
using CalsaTo.Integrations.Dialogs;
using CalsaTo.Integrations.Mvvm.Dialogs.ViewModels;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using CalsaTo.Integrations.Navisworks.UI.Clashes;
using CalsaTo.Integrations.Navisworks.UI.Extensions;
using CalsaTo.Integrations.Navisworks.UI.Services;
using Prism.Services.Dialogs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Application = Autodesk.Navisworks.Api.Application;
using Document = Autodesk.Navisworks.Api.Document;
using ClashModel = CalsaTo.Integrations.Navisworks.UI.Clashes.Model;
using MappingModel = CalsaTo.Integrations.Mvvm.ModelsAssociation.Models.Model;

namespace CalsaTo.Integrations.Navisworks.UI.Controls.PublishClashes
{
    /// <summary>
    /// Wizard control with three stacked panels (no models, tests, clashes), each docked to fill
    /// the control; only the current WizardStep's panel is visible. Spinner, logging and
    /// error-state hooks are supplied to the base user control through the overrides below.
    /// </summary>
    public class PublishClashesControl : CalvarixBaseUserControl
    {
        private readonly IBimApiService _bimApiService;
        private readonly IApplicationLoggingService _applicationLoggingService;
        private readonly IHostApplicationService _hostApplicationService;
        private readonly IAppSettings _appSettings;
        private readonly IClashReporter _clashReporter;
        private readonly NavisworksViewer _viewer;
        private readonly UIConnectionStateController _uiConnectionStateController;
        private readonly ICommonProjectDataService _commonProjectDataService;
        /// <summary>
        /// Built in the constructor rather than injected, so it shares the same issue, logging,
        /// workload, UI, settings, reporter and viewer instances as this control.
        /// </summary>
        private readonly IPublishClashService _publishClashService;
        private readonly Analytics _analytics;
        private readonly IWorkloadService _workloadService;
        private readonly IModelsMappingStorage _modelsMappingStorage;
        private readonly IModelsProvider _modelsProvider;
        private readonly IPermissionService _permissionService;
        private readonly AbstractApplicationUiService _applicationUiService;
        private readonly IDesignIssueDialogService _designIssueDialogService;

        /// <summary>
        /// Model stacks linked to each existing issue, keyed by issue id. GetSubjectAndFillIssue
        /// writes to it from workload callbacks, which is why a concurrent dictionary is used;
        /// RefreshControl empties it.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IList<ModelStack>> _modelStacksByIssue =
            new ConcurrentDictionary<Guid, IList<ModelStack>>();

        /// <summary>
        /// Clash results per test, keyed by test id. PopulateTestsGrid empties it,
        /// UpdateTestResultData fetches only the tests missing from it, and
        /// GetClashSyncsFromSelectedIds flattens it to look up each clash by its id.
        /// </summary>
        private readonly Dictionary<Guid, ClashTestResultsData> _testResults = new Dictionary<Guid, ClashTestResultsData>();

        /// <summary>
        /// Guards the shared result list in LoadIssueDtos, because the workload service may run
        /// several chunk callbacks at the same time.
        /// </summary>
        private readonly object _addRangeOfIssuesLock = new object();

        /// <summary>
        /// Set while a refresh runs. RefreshControl ignores calls made during that time, while
        /// UpdateControlOnClashDetectionTestsDataChanged records them in _needAdditionalRefresh and
        /// runs one more pass afterwards.
        /// </summary>
        private bool _isRefreshing;
        private bool _needAdditionalRefresh;

        private WizardStep _currentStep;
        /// <summary>
        /// Test rows from the last PopulateTestsGrid; PopulateTestResultsGrid picks the selected
        /// tests out of this list.
        /// </summary>
        private List<TestRowData> _testRows;
        /// <summary>
        /// Existing issues for the clash ids of the selected tests, keyed by issue id.
        /// UpdateTestResultData replaces the whole dictionary, and it is read when filling models
        /// and when building ClashSync objects for publishing.
        /// </summary>
        private Dictionary<Guid, IssueDto> _issues;

        private IContainer components;
        /// <summary>
        /// Dataset behind both grids. Its Tests and Clashes tables are joined on TestId, and the
        /// Selected columns of both tables drive every later step.
        /// </summary>
        private TestsAndClashesDataSet testsAndClashesDataSet;
        private TestsControl testsControl;
        private ClashesControl clashesControl;
        private NoModelsControl noModelsControl;

        /// <summary>
        /// Every dependency except dialogService is checked for null. processService is not stored;
        /// it is only handed to the no-models panel.
        /// </summary>
        public PublishClashesControl(
            IBimApiService bimApiService,
            IApplicationLoggingService applicationLoggingService,
            IHostApplicationService hostApplicationService,
            IAppSettings appSettings,
            IClashReporter clashReporter,
            NavisworksViewer viewer,
            UIConnectionStateController uiConnectionStateController,
            ICommonProjectDataService commonProjectDataService,
            Analytics analytics,
            IProcessService processService,
            IWorkloadService workloadService,
            IModelsMappingStorage modelsMappingStorage,
            IModelsProvider modelsProvider,
            IPermissionService permissionService,
            AbstractApplicationUiService applicationUiService,
            IssueService issueService,
            IDesignIssueDialogService dialogService)
        {
            _bimApiService = bimApiService ?? throw new ArgumentNullException(nameof(bimApiService));
            _applicationLoggingService = applicationLoggingService ?? throw new ArgumentNullException(nameof(applicationLoggingService));
            _hostApplicationService = hostApplicationService ?? throw new ArgumentNullException(nameof(hostApplicationService));
            _appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            _clashReporter = clashReporter ?? throw new ArgumentNullException(nameof(clashReporter));
            _viewer = viewer ?? throw new ArgumentNullException(nameof(viewer));
            _uiConnectionStateController = uiConnectionStateController ?? throw new ArgumentNullException(nameof(uiConnectionStateController));
            _commonProjectDataService = commonProjectDataService ?? throw new ArgumentNullException(nameof(commonProjectDataService));
            _analytics = analytics ?? throw new ArgumentNullException(nameof(analytics));
            _workloadService = workloadService ?? throw new ArgumentNullException(nameof(workloadService));
            _modelsMappingStorage = modelsMappingStorage ?? throw new ArgumentNullException(nameof(modelsMappingStorage));
            _modelsProvider = modelsProvider ?? throw new ArgumentNullException(nameof(modelsProvider));
            _permissionService = permissionService ?? throw new ArgumentNullException(nameof(permissionService));
            _applicationUiService = applicationUiService ?? throw new ArgumentNullException(nameof(applicationUiService));
            _designIssueDialogService = dialogService;

            if (processService == null)
            {
                throw new ArgumentNullException(nameof(processService));
            }

            // Publishing goes through this service, which receives the same issue service, viewer
            // and clash reporter that this control uses.
            _publishClashService = new PublishClashService(
                issueService,
                commonProjectDataService,
                applicationLoggingService,
                workloadService,
                applicationUiService,
                appSettings,
                clashReporter,
                viewer);

            // The child controls are created inside InitializeComponent, so the event wiring below
            // must come after it.
            InitializeComponent();
            testsControl.NextButtonClick += NextButton_Click;
            clashesControl.CancelButtonClick += CancelButton_Click;
            clashesControl.PublishButtonClick += PublishButton_Click;
            // Records the chosen snapshot size in analytics and stores the flag that
            // PrepareForClashImport later passes to the publish call.
            clashesControl.ViewpointSnapshotImageSizeChanged += (sender, canCreateLowerQualitySnapshot) =>
            {
                var item = (sender as ComboBox)?.SelectedItem.ToString();
                _analytics.IssuesFromClashesClickedSnapshotMessage(Areas.Navisworks, item);
                this.CanCreateLowerQualitySnapshot = canCreateLowerQualitySnapshot;
            };

            // Lower-quality snapshots are allowed until the clashes panel reports a different
            // choice.
            CanCreateLowerQualitySnapshot = true;
            // Starts on the no-models panel; WizardStepChanged also clears the dataset, which is
            // still empty at this point.
            _currentStep = WizardStep.NoModels;
            noModelsControl.SetProcessService(processService);
            WizardStepChanged();
        }

        public bool CanCreateLowerQualitySnapshot { get; set; }

        /// <summary>
        /// The only place the step is switched outside the constructor; it always applies the
        /// matching panel visibility at once.
        /// </summary>
        private void ChangeWizardStep(WizardStep nextStep)
        {
            _currentStep = nextStep;
            WizardStepChanged();
        }

        /// <summary>
        /// Each step shows at most one panel. Loading hides all three so that only the spinner
        /// shows.
        /// </summary>
        private void WizardStepChanged()
        {
            switch (_currentStep)
            {
                case WizardStep.NoModels:
                    noModelsControl.Visible = true;
                    clashesControl.Visible = false;
                    testsControl.Visible = false;
                    // Leaving both tables empty means any return to the tests or clashes step has
                    // to repopulate the grids first.
                    testsAndClashesDataSet.Clear();
                    break;

                case WizardStep.Clashes:
                    noModelsControl.Visible = false;
                    clashesControl.Visible = true;
                    testsControl.Visible = false;
                    break;

                case WizardStep.Tests:
                    noModelsControl.Visible = false;
                    clashesControl.Visible = false;
                    testsControl.Visible = true;
                    break;

                case WizardStep.Loading:
                    noModelsControl.Visible = false;
                    clashesControl.Visible = false;
                    testsControl.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// Reuses an existing spinner, so repeated ViewIsLoading calls, for example from a refresh
        /// followed by a results load, never create a second overlay.
        /// </summary>
        protected override IDisposable CreateSpinner()
        {
            if (Spinner != null)
            {
                return Spinner;
            }

            Spinner = new LoadingSpinner(SpinnerHostControl, SpinnerLocation.Centre);

            return Spinner;
        }

        /// <summary>
        /// Any error state reported through the base control sends the user back to the no-models
        /// panel.
        /// </summary>
        protected override void SetUiStateError()
        {
            ChangeWizardStep(WizardStep.NoModels);
        }

        protected override IApplicationLoggingService Logger => _applicationLoggingService;

        protected override IBimApiService BimApiService => _bimApiService;

        protected override Control SpinnerHostControl => this;

        /// <summary>
        /// A project switch triggers a full reload of the tests grid.
        /// </summary>
        public override async void OnProjectChanged()
        {
            await RefreshControl();
        }

        /// <summary>
        /// Hides every panel before the spinner appears, so a half-filled grid is never shown while
        /// loading.
        /// </summary>
        public override void ViewIsLoading()
        {
            ChangeWizardStep(WizardStep.Loading);
            CreateSpinner();
        }

        public override void ViewHasLoaded()
        {
            ClearSpinner();
        }

        /// <summary>
        /// Full reload that drops every cache and test selection. It needs an authenticated user
        /// and at least one open model, otherwise it shows the no-models panel.
        /// </summary>
        public async Task RefreshControl()
        {
            _applicationLoggingService.LogDebug("Refresh PublishClashesControl.");

            if (!_bimApiService.UserHasAuthenticated
                || !_hostApplicationService.HasOpenModels())
            {
                ChangeWizardStep(WizardStep.NoModels);
                return;
            }

            // A refresh that is already running wins; this call is dropped, not queued.
            if (_isRefreshing)
            {
                return;
            }

            try
            {
                ViewIsLoading();
                _isRefreshing = true;

                // The last delegate is where _isRefreshing is cleared, and HandleError receives
                // exceptions thrown by the work delegate.
                await _bimApiService.ExceptionService.ExecuteAsyncVoid<Exception>(async () =>
                    {
                        Enabled = true;
                        _applicationLoggingService.LogDebug("Clear modelStacksByIssue cache.");
                        // Model stacks cached for earlier issues may belong to the previous
                        // project or data, so they are discarded before reloading.
                        _modelStacksByIssue.Clear();
                        _applicationLoggingService.LogDebug("Start populating Clash Tests grid.");
                        // An empty set means that no test is preselected after a full refresh.
                        await PopulateTestsGrid(new HashSet<string>());
                        _applicationLoggingService.LogDebug("Finish populating Clash Tests grid.");
                        ChangeWizardStep(WizardStep.Tests);
                    },
                    HandleError,
                    () =>
                    {
                        _isRefreshing = false;
                    });
            }
            catch (Exception ex)
            {
                // Logged and rethrown; the finally block still removes the spinner.
                _applicationLoggingService.LogError(ex);
                throw;
            }
            finally
            {
                ViewHasLoaded();
            }
        }

        /// <summary>
        /// Empties the results cache so that results are read again, rebuilds the test rows while
        /// keeping the given selection, reloads the Tests table and re-binds the tests grid to it.
        /// </summary>
        private async Task PopulateTestsGrid(HashSet<string> selectedTests)
        {
            _applicationLoggingService.LogDebug("Clear Clash Tests Results cache.");
            _testResults.Clear();
            _applicationLoggingService.LogDebug("Start updating clash tests data");
            _testRows = await UpdateTestsData(selectedTests);
            _applicationLoggingService.LogDebug("Finish updating clash tests data");
            var dataSetLoader = new TestAndClashDataSetLoaderService();
            dataSetLoader.PopulateTestsDataSet(testsAndClashesDataSet, _testRows);
            testsControl.InitialiseGridView(_applicationLoggingService, testsAndClashesDataSet, _clashReporter, _commonProjectDataService, _permissionService, _analytics);

            _applicationLoggingService.LogDebug("Clash Tests Grid was updated with latest data.");
        }

        /// <summary>
        /// Clash Detective is read inside the UI dispatcher. The Task is already completed when
        /// returned, and UpdateTestsData runs this method through Task.Run so that the dispatcher
        /// call comes from a worker thread.
        /// </summary>
        private Task<List<ClashTestData>> GetTestsDataFromClashDetective()
        {
            var tests = new List<ClashTestData>();

            _applicationUiService.UiThreadDispatcher.Invoke(() =>
            {
                tests = _clashReporter.GetClashTests().ToList();
            });

            return Task.FromResult(tests);
        }

        /// <summary>
        /// For each test, reads its clash results and then the models of selection A and selection
        /// B. Distinct works within each selection only, so a model present in both appears twice
        /// in Models. A repeated test id in the input would make Add throw.
        /// </summary>
        private Task<Dictionary<Guid, ClashTestResultsData>> GetTestResultInfoFromClashDetective(List<TestRowData> tests)
        {
            var testResults = new Dictionary<Guid, ClashTestResultsData>();
            foreach (var test in tests)
            {
                _applicationLoggingService.LogDebug($"Retrieving clash results data for Clash Test: {test.Name}");
                var results = _clashReporter.GetClashTestResults(test.Id);
                Thread.Sleep(10);
                List<ClashModel> models = null;

                _applicationLoggingService.LogDebug($"Retrieving SelectionA models for Clash Test: {test.Name}");
                // The model lookups go through the UI dispatcher, while GetClashTestResults above
                // is called directly on the current thread.
                _applicationUiService.UiThreadDispatcher.Invoke(() =>
                {
                    models = _clashReporter.GetSelectionAModels(test.Id).Distinct().ToList();
                });

                Thread.Sleep(10);
                _applicationLoggingService.LogDebug($"Retrieving SelectionB models for Clash Test: {test.Name}");
                _applicationUiService.UiThreadDispatcher.Invoke(() =>
                {
                    models.AddRange(_clashReporter.GetSelectionBModels(test.Id).Distinct().ToList());
                });
                testResults.Add(test.Id, new ClashTestResultsData
                {
                    Results = results,
                    Models = models,
                    TestDisplayName = test.Name
                });
            }

            return Task.FromResult(testResults);
        }

        /// <summary>
        /// The converter receives the previous selection, so tests that were ticked before a
        /// refresh stay ticked.
        /// </summary>
        private List<TestRowData> ConvertTestsToRow(
            List<ClashTestData> tests,
            HashSet<string> selectedTestIds,
            TestToTestRowDataConverter converter)
        {
            return tests.Select(i => converter.Convert(i, selectedTestIds)).ToList();
        }

        /// <summary>
        /// Builds one clash row per clash result across all tests. Each row carries the model
        /// stacks confirmed for its test, the existing issue whose id equals the clash id (or
        /// null), the user lookup and the issue sets open to the user.
        /// </summary>
        private Task<List<ClashTestRowData>> ConvertTestResultsToRow(
            Dictionary<Guid, ClashTestResultsData> testResults,
            Dictionary<Guid, IssueDto> issueDictionary,
            Dictionary<long, UserNameDto> userNameDtoById,
            (IList<ModelStack>, MappingState) modelsMappingInfo,
            ClashTestToClashTestRowDataConverter converter)
        {
            var result = new List<ClashTestRowData>();

            foreach (var pair in testResults)
            {
                var clashTestResultsData = pair.Value;
                var results = clashTestResultsData.Results;
                var models = clashTestResultsData.Models;
                var testDisplayName = clashTestResultsData.TestDisplayName;

                // The test's Navisworks models are reduced to file name and guid, because matching
                // against mapping entries only uses the guid.
                var filteredModels = GetConfirmedModelStacks(
                    models.Select(i => new MappingModel { FileName = i.FileName, Guid = i.Guid }).ToList(),
                    modelsMappingInfo.Item1.ToList(),
                    modelsMappingInfo.Item2);

                var availableIssueSets = GetAvailableIssueSets();

                // An issue id equal to the clash result Id marks a clash that was already
                // published; default gives null for a clash that has no issue yet.
                var testResult = results.Select(i => converter.Convert(i, filteredModels, testDisplayName,
                    issueDictionary.ContainsKey(i.Id) ? issueDictionary[i.Id] : default,
                    userNameDtoById,
                    availableIssueSets));

                result.AddRange(testResult);
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Only issue sets whose permission allows adding issues are offered.
        /// </summary>
        private List<IssueSetDto> GetAvailableIssueSets()
        {
            return _commonProjectDataService.IssueSetList.Where(i => i.Permission.canAddIssues).ToList();
        }

        private async Task<List<TestRowData>> UpdateTestsData(HashSet<string> selectedIds)
        {
            // Runs on a worker thread, so the dispatcher call inside
            // GetTestsDataFromClashDetective marshals back to the UI thread.
            var tests = await Task.Run(GetTestsDataFromClashDetective);
            return ConvertTestsToRow(tests, selectedIds, new TestToTestRowDataConverter());
        }

        /// <summary>
        /// Fetches results only for tests not yet in _testResults and merges the cached ones back.
        /// For example, with A and B selected and A already cached, only B is read, and testResults
        /// then holds B followed by A. Issues and model stacks are then loaded at the same time and
        /// converted into clash rows.
        /// </summary>
        private async Task<List<ClashTestRowData>> UpdateTestResultData(List<TestRowData> selectedTests)
        {
            var cashedTestResults = selectedTests.Where(i => _testResults.ContainsKey(i.Id)).Select(i => i.Id).ToHashSet();
            _applicationLoggingService.LogDebug($"Cached test results count: {cashedTestResults.Count}.");
            var testsToUpdate = selectedTests.Where(i => !cashedTestResults.Contains(i.Id)).ToList();
            _applicationLoggingService.LogDebug($"New test results count: {testsToUpdate.Count}.");
            (Task<IList<IssueDto>> issueDtos, Task<(IList<ModelStack> modelStacks, MappingState messageEntry)> loadModelsTask, Task<Dictionary<Guid, ClashTestResultsData>> _)
                tasks = (null, null, null);

            // This method runs under Task.Run from PopulateTestResultsGrid, so the dispatcher
            // calls inside this lookup are made from a worker thread.
            var testResults = await GetTestResultInfoFromClashDetective(testsToUpdate);
            foreach (var pair in testResults)
            {
                // Cannot meet a duplicate key, because testsToUpdate leaves out every id that is
                // already cached.
                _testResults.Add(pair.Key, pair.Value);
            }

            foreach (var testResultId in cashedTestResults)
            {
                testResults.Add(testResultId, _testResults[testResultId]);
            }

            // Every clash result id is used as a candidate issue id.
            var issueGuids = testResults.Values.SelectMany(i => i.Results.Select(m => m.Id)).ToList();
            tasks.issueDtos = Task.Run(() => LoadIssueDtos(issueGuids));
            tasks.loadModelsTask = Task.Run(() => LoadModelStacks(_appSettings.SelectedProjectId));
            // Blocks this worker thread until both loads finish; an exception from either surfaces
            // here as an AggregateException.
            Task.WaitAll(tasks.issueDtos, tasks.loadModelsTask);

            _issues = tasks.issueDtos.Result.ToDictionary(i => i.id, i => i);
            // The first two entries of UserNamesOnProject are left out before keying by userId;
            // ToDictionary requires the remaining user ids to be unique.
            var userNameDtoById = _commonProjectDataService.UserNamesOnProject.Skip(2).ToDictionary(i => i.userId, i => i);

            var clashTestRowData = await Task.Run(() => ConvertTestResultsToRow(testResults, _issues, userNameDtoById, tasks.loadModelsTask.Result, new ClashTestToClashTestRowDataConverter(_permissionService)));
            return clashTestRowData;
        }

        /// <summary>
        /// Keeps only the project model stacks whose Id appears in the provider's model list. The
        /// mapping state for the current server and project is returned together with them.
        /// </summary>
        private async Task<(IList<ModelStack> modelStacks, MappingState messageEntry)> LoadModelStacks(long projectId)
        {
            var models = await _modelsProvider.GetCalvarixModels(projectId);
            var mappingStackModels = models;
            var modelStacks = _commonProjectDataService.Models
                .Where(x => mappingStackModels.Any(m => m.Id == x.Id)).ToList();
            var confirmedModels = await _modelsMappingStorage.GetMappingState(_bimApiService.ResourceServerUri, projectId);
            return (modelStacks, confirmedModels);
        }

        /// <summary>
        /// A stack is kept only when it has a current revision and some mapping entry links its Id
        /// to one of the test's Navisworks model guids. For example, with test models {g1} and
        /// entries (5↔g1) and (7↔g2), stack 5 is kept if it has a revision and stack 7 is dropped.
        /// Null model lists give an empty list, and a null mapping state keeps nothing because of
        /// the == true check.
        /// </summary>
        private List<ModelStack> GetConfirmedModelStacks(List<MappingModel> models, List<ModelStack> calvarixModels, MappingState confirmedModels)
        {
            return models == null || calvarixModels == null
                ? new List<ModelStack>()
                : calvarixModels.Where(m =>
                        !string.IsNullOrEmpty(m.CurrentRevision) &&
                        confirmedModels?.MappingEntries?.Any(c =>
                            c.CalvarixModelId.Equals(m.Id) &&
                            models.Any(lm => lm.Guid.Equals(c.NavisworksModelId))) == true)
                    .ToList();
        }

        /// <summary>
        /// Splits the ids into chunks of 50000, fetches each chunk through the workload service and
        /// merges the results under the lock. The order of the returned issues does not follow the
        /// order of the input ids.
        /// </summary>
        private async Task<IList<IssueDto>> LoadIssueDtos(List<Guid> issueGuids)
        {
            var result = new List<IssueDto>();
            var chunks = issueGuids.SplitToChunks(50000);
            await _bimApiService.ExceptionService.ExecuteAsyncVoid<Exception>(async () => await _workloadService.ProcessWorkloads(chunks.ToList(), async (chunk) =>
            {
                var issues = await GetIssuesByIssueGuids(chunk.ToList());
                lock (_addRangeOfIssuesLock)
                {
                    result.AddRange(issues);
                }
            }), HandleError);

            return result;
        }

        private async Task<IList<IssueDto>> GetIssuesByIssueGuids(List<Guid> issueGuids)
        {
            return await _bimApiService.GetIssuesByIds(_appSettings.SelectedProjectId, issueGuids, CancellationToken.None);
        }

        /// <summary>
        /// Ids of the ticked rows in the Tests table; the cast requires every Selected cell to hold
        /// a bool.
        /// </summary>
        private HashSet<string> GetSelectedTestIds()
        {
            return testsAndClashesDataSet.TestsTable.Rows.OfType<DataRow>().Where(r => (bool)r["Selected"]).Select(r => (string)r["TestId"]).ToHashSet();
        }

        /// <summary>
        /// Refresh triggered by changes to Clash Detective data. Unlike RefreshControl it keeps the
        /// test selection. If the clashes panel was showing, it reloads results for the tests that
        /// are still selected. A call made while a refresh is running is remembered and run once
        /// afterwards.
        /// </summary>
        public async Task UpdateControlOnClashDetectionTestsDataChanged()
        {
            if (!_bimApiService.UserHasAuthenticated
                || !_hostApplicationService.HasOpenModels())
            {
                ChangeWizardStep(WizardStep.NoModels);
                return;
            }

            if (_isRefreshing)
            {
                _needAdditionalRefresh = true;
                return;
            }

            _isRefreshing = true;

            await _bimApiService.ExceptionService.ExecuteAsyncVoid<Exception>(async () =>
                {
                    Enabled = true;
                    var selectedTestIds = GetSelectedTestIds();
                    // The step is captured before switching to Loading, which is what decides
                    // whether the clashes panel gets rebuilt.
                    var step = _currentStep;
                    ChangeWizardStep(WizardStep.Loading);
                    await PopulateTestsGrid(selectedTestIds);

                    if (step == WizardStep.Clashes)
                    {
                        // Read again after repopulating, because tests removed from Clash
                        // Detective no longer have rows and drop out of the selection.
                        selectedTestIds = GetSelectedTestIds();
                        if (selectedTestIds.Count == 0)
                        {
                            // With no surviving selection there is nothing to show on the clashes
                            // panel, so the wizard falls back to the tests list.
                            ChangeWizardStep(WizardStep.Tests);

                            return;
                        }

                        await PopulateTestResultsGrid(selectedTestIds);
                    }
                    else
                    {
                        ChangeWizardStep(WizardStep.Tests);
                    }
                },
                HandleError,
                () =>
                {
                    _isRefreshing = false;
                });

            // One more pass covers changes that came in during the run; that pass can in turn set
            // the flag and schedule another.
            if (_needAdditionalRefresh)
            {
                _needAdditionalRefresh = false;
                await UpdateControlOnClashDetectionTestsDataChanged();
            }
        }

        /// <summary>
        /// Moves to the clashes panel only when every shown issue has its linked models; a failed
        /// lookup sends the wizard to the no-models panel.
        /// </summary>
        private async Task UpdateClashesWithSelectedTests(HashSet<string> selectedTestIds)
        {
            if (await FillMissingModelsIfRequired(selectedTestIds))
            {
                BaseClashComparer.ResetSortBySortDirection();
                clashesControl.SelectedTestsChanged(selectedTestIds);
                ChangeWizardStep(WizardStep.Clashes);
            }
            else
            {
                ChangeWizardStep(WizardStep.NoModels);
            }
        }

        /// <summary>
        /// Refuses to advance with no test ticked and shows an information dialog.
        /// </summary>
        private async void NextButton_Click(object sender, EventArgs e)
        {
            var selectedIds = GetSelectedTestIds();

            if (selectedIds.Count == 0)
            {
                ShowInformationDialog(Common.UI.Properties.Resources.NoSelectedTestsText);
                return;
            }

            await PopulateTestResultsGrid(selectedIds);
        }

        /// <summary>
        /// Test ids are compared as strings against the Guid ids of the cached rows. The data work
        /// runs off the UI thread; the grid is prepared, the Clashes table loaded and the grid
        /// bound back on the calling thread. The spinner is cleared even if a step throws.
        /// </summary>
        private async Task PopulateTestResultsGrid(HashSet<string> selectedIds)
        {
            try
            {
                ViewIsLoading();
                var testResultsToAdd = await Task.Run(() => UpdateTestResultData(_testRows.Where(i => selectedIds.Contains(i.Id.ToString())).ToList()));
                // The sort state is reset before the grid is rebound, so the new rows are not
                // shown in a sort order left over from the previous data.
                BaseClashComparer.ResetSortBySortDirection();
                clashesControl.PrepareForGridViewInitialise();
                var dataSetLoader = new TestAndClashDataSetLoaderService();
                dataSetLoader.PopulateTestResultsDataSet(testsAndClashesDataSet, testResultsToAdd);
                clashesControl.InitialiseGridView(_bimApiService, _applicationLoggingService, testsAndClashesDataSet, _clashReporter, _commonProjectDataService, _permissionService, _analytics, _applicationUiService.MainWindow);

                _applicationLoggingService.LogDebug("Clash Test Results Grid was updated with latest data.");

                await UpdateClashesWithSelectedTests(selectedIds);
            }
            finally
            {
                ViewHasLoaded();
            }
        }

        /// <summary>
        /// For the clash rows of the selected tests, finds existing issues whose linked models are
        /// not cached yet, fetches them and writes them into each row's CalvarixModels cell.
        /// Returns true when nothing was missing or every fetch succeeded. It returns false if the
        /// work threw, since hasFilledModels then stays false.
        /// </summary>
        private async Task<bool> FillMissingModelsIfRequired(HashSet<string> selectedTestIds)
        {
            var clashRows = testsAndClashesDataSet.ClashesTable.Rows.OfType<DataRow>().Where(r => selectedTestIds.Contains(r["TestId"] as string)).ToList();
            var clashIds = clashRows.Select(r => r["ClashId"]).ToHashSet();
            // Clash ids double as issue ids, so an issue belongs to the shown rows when its id
            // string is among the row ClashIds.
            var issuesMissingModels = _issues.Values.Where(i => clashIds.Contains(i.id.ToString()) && !_modelStacksByIssue.ContainsKey(i.id)).ToList();

            if (!issuesMissingModels.Any())
            {
                return true;
            }
            var hasFilledModels = false;

            using (new LoadingSpinner(this, SpinnerLocation.Centre))
            {
                await _bimApiService.ExceptionService.ExecuteAsyncVoid<Exception>(async () =>
                {
                    await _workloadService.ProcessWorkloads(issuesMissingModels, async (issue) => await GetSubjectAndFillIssue(issue));
                    foreach (var issue in issuesMissingModels)
                    {
                        // Single requires exactly one row per clash id among the selected tests;
                        // the cell takes the stacks just cached for that issue.
                        clashRows.Single(r => issue.id.ToString().Equals(r["ClashId"]))["CalvarixModels"] = _modelStacksByIssue[issue.id];
                    }

                    hasFilledModels = true;
                }, ex => ExceptionHelper.HandleAccessTokenUserControlError(ex, _applicationLoggingService));
            }

            return hasFilledModels;
        }

        /// <summary>
        /// Asks the server for the issue's subjects and caches the project model stacks whose Id
        /// matches any subject's modelStackId.
        /// </summary>
        private async Task GetSubjectAndFillIssue(IssueDto issue)
        {
            var foundSubjects = await _bimApiService.GetSubjects(_appSettings.SelectedProjectId, issue.id, CancellationToken.None);
            _modelStacksByIssue[issue.id] = _commonProjectDataService.Models.Where(m => foundSubjects.Any(i => i.modelStackId == m.Id)).ToList();
        }

        /// <summary>
        /// Goes back to the tests list; the Clashes table keeps its rows until the next load.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            BaseClashComparer.ResetSortBySortDirection();
            ChangeWizardStep(WizardStep.Tests);
        }

        /// <summary>
        /// Selected clash rows that have a real clash id; Guid.Parse throws on a cell that is not a
        /// guid.
        /// </summary>
        private IEnumerable<DataRow> GetRowsForPublish()
        {
            return GetSelectedRows()
                    .Where(r => !Guid.Empty.Equals(Guid.Parse((string)r["ClashId"])));
        }

        /// <summary>
        /// A DBNull Selected cell counts as not selected, so the bool cast never sees a null.
        /// </summary>
        private IEnumerable<DataRow> GetSelectedRows()
        {
            return testsAndClashesDataSet.ClashesTable.Rows.OfType<DataRow>()
                .Where(r => r["Selected"] != DBNull.Value)
                .Where(r => (bool)r["Selected"]);
        }

        /// <summary>
        /// Turns each row into a ClashSync by looking up its clash result and any existing issue by
        /// clash id. Cancellation is checked before every row and returns an empty list. After each
        /// block of 200 rows, Task.Delay yields so the progress popup can repaint. The flattening
        /// ToDictionary throws if one clash id appears under two tests.
        /// </summary>
        private async Task<List<ClashSync>> GetClashSyncsFromSelectedIds(List<DataRow> selectedTestResults, ICancellableProgress progress, Dictionary<Guid, IssueDto> issues)
        {
            var testResults = _testResults.SelectMany(i => i.Value.Results).ToDictionary(i => i.Id, i => i);
            var clashSyncs = new List<ClashSync>();
            var rowsChunks = selectedTestResults.SplitToChunks(200);
            foreach (var rows in rowsChunks)
            {
                foreach (var row in rows)
                {
                    if (progress.IsCancelled)
                    {
                        return new List<ClashSync>();
                    }
                    var clashId = Guid.Parse(row["ClashId"].ToString());
                    var issue = issues.TryGetValue(clashId, out var i) ? i : null;
                    clashSyncs.Add(row.ToClashSync(_commonProjectDataService, testResults[clashId], issue));
                }

                await Task.Delay(1);
            }

            return clashSyncs;
        }

        /// <summary>
        /// Rows are captured before anything else happens, so later grid changes do not change what
        /// gets published.
        /// </summary>
        private async void PublishButton_Click(object sender, EventArgs e)
        {
            var rowsToPublish = GetRowsForPublish().ToList();
            if (rowsToPublish.Count == 0)
            {
                ShowInformationDialog(Common.UI.Properties.Resources.PC_WARNING_NO_SELECTED_CLASHES_TO_PUBLIS);
                return;
            }

            await PrepareForClashImport(rowsToPublish);
        }

        /// <summary>
        /// Order matters: the control and ribbon are disabled and the current viewpoint is saved
        /// before rows are converted and published. Navisworks statuses are written back before the
        /// popup closes. The published issues are then reloaded to refresh their grid rows, and a
        /// summary is shown. Cancelling before the publish call skips it and reports zero results.
        /// </summary>
        private async Task PrepareForClashImport(List<DataRow> selectedTestResults)
        {
            using (var progressPopup = new ProgressPopup(this, _applicationLoggingService, _hostApplicationService, selectedTestResults.Count, ImportExportType.Issues))
            {
                try
                {
                    Enabled = false;
                    _viewer.SaveCurrentViewpoint();
                    var progress = progressPopup.CreateCancellableProgress();
                    _uiConnectionStateController.DisableRibbonButtons();
                    progressPopup.BeginProgressPopup();
                    progressPopup.UpdateProgress(new ProgressMessage());
                    // Yields once so the progress popup can appear before the conversion loop
                    // starts.
                    await Task.Delay(1);
                    var clashTestResultsToImport = await GetClashSyncsFromSelectedIds(selectedTestResults, progress, _issues);

                    if (progress.IsCancelled)
                    {
                        progressPopup.CloseProgressPopup();
                        ShowPublishProcessSummary(selectedTestResults, new List<ImportResult<DataRow>>(), true);
                        return;
                    }

                    var result = await _publishClashService.PublishOrUpdateClashesAsync(
                                clashTestResultsToImport,
                                progress,
                                CanCreateLowerQualitySnapshot);

                    UpdateNavisworksClashStatusesWithResultsOfImport(result);
                    // Read before the popup is closed, so the summary reports whether the user
                    // cancelled during publishing.
                    var isProgressCancelled = progress.IsCancelled;
                    progressPopup.CloseProgressPopup();
                    // For successful results, the ClashSync id is the id the issue is reloaded by
                    // and the key under which the grid row is updated.
                    var publishedIssueGuids = result.Where(i => i.Success).Select(i => i.ImportObject.Id).ToList();
                    var issues = await LoadIssueDtos(publishedIssueGuids);
                    _applicationUiService.UiThreadDispatcher.Invoke(() =>
                    {
                        // Grid cells are bound to UI controls, so the update is marshalled to the
                        // UI thread.
                        UpdateGridWithResultsOfImport(result, issues.ToDictionary(k => k.id, v => v));
                    });
                    ShowPublishProcessSummary(clashTestResultsToImport, result, isProgressCancelled);
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
                finally
                {
                    // Runs on success, cancellation and error alike, so the control and ribbon
                    // never stay disabled.
                    Enabled = true;
                    _uiConnectionStateController.EnableRibbonButtons();
                }
            }
        }

        /// <summary>
        /// Builds a summary of how many rows were selected against the results that came back,
        /// sends it to analytics and shows a message box built from it.
        /// </summary>
        private void ShowPublishProcessSummary<T>(IList<T> selectedTestResults, IList<ImportResult<T>> importResults, bool isProgressCancelled)
        {
            var importIssuesResultSummary = ImportIssuesResultSummary.CreateSummary(selectedTestResults, importResults, isProgressCancelled);
            _analytics?.CreateIssuesFromClashesPublishMessage(Areas.Navisworks, importIssuesResultSummary);
            var messages = ImportIssuesFinishMessageService.BuildMessageAndTitle(importIssuesResultSummary, ImportExportType.Issues);
            MessageBoxDialog.Show(this, messages.Message, messages.Title);
        }

        /// <summary>
        /// For each successful result, resolves the Navisworks clash by its id and converts the
        /// sync's new status. It skips items that are not clash results or whose status already
        /// matches, and applies each edit through the UI dispatcher.
        /// </summary>
        private void UpdateNavisworksClashStatusesWithResultsOfImport(IList<ImportResult<ClashSync>> result)
        {
            var item = result.Where(c => c is { Success: true, ImportObject: not null })
                .Select(c => c.ImportObject);

            var doc = Application.ActiveDocument;
            var documentClash = doc.GetClash();
            foreach (var clashSync in item)
            {
                // The resolved item is disposed at the end of each loop pass.
                using var savedItem = doc.GetClash().TestsData.ResolveGuid(clashSync.NavisworksClash.Id);
                var newClashResultStatus = _clashReporter.ConvertToNavisworksClashResultStatus(clashSync.NavisworksStatusNew);
                if (savedItem is not IClashResult clashResult || clashResult.Status == newClashResultStatus)
                {
                    continue;
                }

                _applicationUiService.UiThreadDispatcher.Invoke(() =>
                {
                    documentClash.TestsData.TestsEditResultStatus(clashResult, newClashResultStatus);
                });
            }
        }


        /// <summary>
        /// Sorting the view by ClashId lets Find locate each row by the id string. Every row that
        /// was sent is unticked. Rows whose publish succeeded and whose issue came back are filled
        /// with that issue's fields and permissions; all other rows are marked as errors.
        /// </summary>
        private void UpdateGridWithResultsOfImport(IEnumerable<ImportResult<ClashSync>> importResults, Dictionary<Guid, IssueDto> publishedIssues)
        {
            var dataView = new DataView(testsAndClashesDataSet.ClashesTable)
            {
                Sort = "[ClashId]"
            };

            foreach (var clashSync in importResults)
            {
                // Find returns -1 when no row has this id, which is logged and skipped.
                var index = dataView.Find(clashSync.ImportObject.Id.ToString());
                if (index == -1)
                {
                    _applicationLoggingService.LogWarning($"Unable to locate row with id: {clashSync.ImportObject.Id}");
                    continue;
                }

                var dataRow = dataView[index];

                dataRow["Selected"] = false;
                if (clashSync.Success && publishedIssues.TryGetValue(clashSync.ImportObject.Id, out var publishedIssue))
                {
                    dataRow["CalvarixAction"] = "-";
                    dataRow["CalvarixNumber"] = publishedIssue.issueNumber;
                    dataRow["CalvarixId"] = publishedIssue.id.ToString();
                    dataRow["CalvarixStatus"] = publishedIssues.GetIssueDetails(publishedIssue.id, c => c.status.ToString());
                    dataRow["CalvarixStatusOriginal"] = publishedIssues.GetIssueDetails(publishedIssue.id, c => c.status.ToString());
                    dataRow["CalvarixType"] = publishedIssues.GetIssueDetails(publishedIssue.id, c => c.type.ToString());
                    // Stores the matching user name entry, or null when the issue has no assignee.
                    dataRow["CalvarixAssignedTo"] = publishedIssues.GetIssueDetails(publishedIssue.id, c => c?.assignee == null ? null : GetUserNameDtoById(c.assignee.userId));
                    dataRow["CalvarixAssignedToOriginal"] = publishedIssues.GetIssueDetails(publishedIssue.id, c => c?.assignee?.userId);
                    // A missing due date is stored as DBNull because the data column cannot hold a
                    // null.
                    dataRow["CalvarixDueDate"] = (object)publishedIssues.GetIssueDetails(publishedIssue.id, c => c.dueDate) ?? DBNull.Value;
                    // The issue-set cell is left untouched when the issue reports no open sets;
                    // otherwise it lists only the open sets the user may still add issues to.
                    if (publishedIssue.OpenSets != null)
                    {
                        var openIssueSetIds = publishedIssue.OpenSets.Select(i => i.Id).ToHashSet();
                        var availableIssueSets = GetAvailableIssueSets();
                        dataRow["CalvarixIssueSet"] =
                            availableIssueSets.Where(i => openIssueSetIds.Contains(i.Id)).ToList();
                    }

                    dataRow["CalvarixTitle"] = publishedIssues.GetIssueDetails(publishedIssue.id, c => c.title);
                    dataRow["Description"] = publishedIssues.GetIssueDetails(publishedIssue.id, c => c.description);
                    dataRow["AllowedCalvarixIssueStatuses"] = _permissionService.GetAllowedIssueStatuses(publishedIssue).ToList();
                    dataRow["OpenedIssueSets"] = publishedIssues.GetIssueDetails(publishedIssue.id, c => c.OpenSets);
                    dataRow["CanEditCalvarixIssueAssignee"] = _permissionService.CanAssignIssue(publishedIssue);
                    dataRow["CanEditCalvarixIssueCommonData"] = _permissionService.CanEditCommonIssueData(publishedIssue);
                    dataRow["CanEditCalvarixIssueStatus"] = _permissionService.CanEditIssueStatus(publishedIssue);
                    dataRow["CanEditCalvarixIssueSubjectModels"] = _permissionService.CanEditIssueRelatedModels(publishedIssue);
                }
                else
                {
                    dataRow["CalvarixAction"] = "Error";
                }
            }


            dataView[0]["Selected"] = false;
        }

        /// <summary>
        /// Load event handler; it logs refresh failures instead of rethrowing them.
        /// </summary>
        private async void PublishClashesControl_Load(object sender, EventArgs e)
        {
            try
            {
                _applicationLoggingService.LogDebug("PublishClashesControl loaded.");
                await RefreshControl();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, ex.ToString());
            }
        }

        /// <summary>
        /// Returns the last entry with a matching userId, or null if none matches.
        /// </summary>
        private UserNameDto GetUserNameDtoById(long userId)
        {
            return _commonProjectDataService.UserNamesOnProject.LastOrDefault(i => i.userId == userId);
        }

        /// <summary>
        /// Shows a modal information message on the UI thread, owned by the host's main window.
        /// </summary>
        private void ShowInformationDialog(string message)
        {
            _applicationUiService.UiThreadDispatcher.Invoke(() =>
            {
                var parameters = new DialogParameters
                {
                    { "OwnerWindowHandle", _applicationUiService.MainWindow.Handle},
                    { MessageBoxViewModel.TitleParameter, Common.UI.Properties.Resources.INFORMATION_MESSAGE_TITLE },
                    { MessageBoxViewModel.MessageParameter, message }
                };

                _designIssueDialogService.ShowManagedDialog("MessageBoxView", parameters);
            });
        }

        /// <summary>
        /// Disposes designer-created components before the base control is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout for the three docked panels. The DataRelation joins Tests to Clashes on
        /// TestId, and its final false argument creates no constraints between the two tables.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(PublishClashesControl));
            testsControl = new TestsControl();
            testsAndClashesDataSet = new TestsAndClashesDataSet();
            clashesControl = new ClashesControl();
            noModelsControl = new NoModelsControl();
            ((ISupportInitialize)testsAndClashesDataSet).BeginInit();
            SuspendLayout();
            // 
            // testsControl
            // 
            testsControl.AutoScroll = true;
            testsControl.Location = new Point(3, 237);
            testsControl.Name = "testsControl";
            testsControl.Size = new Size(961, 602);
            testsControl.TabIndex = 0;
            testsControl.Dock = DockStyle.Fill;
            // 
            // testsAndClashesDataSet
            // 
            testsAndClashesDataSet.DataSetName = "NewDataSet";
            testsAndClashesDataSet.Relations.AddRange(new[]
            {
                new DataRelation("Relation1", "Tests", "Clashes", new[] { "TestId" }, new[] { "TestId" }, false)
            });
            // 
            // clashesControl
            // 
            clashesControl.AutoScroll = true;
            clashesControl.Location = new Point(331, 52);
            clashesControl.Name = "clashesControl";
            clashesControl.Size = new Size(961, 602);
            clashesControl.TabIndex = 1;
            clashesControl.Dock = DockStyle.Fill;
            // 
            // noModelsControl
            // 
            noModelsControl.AutoScroll = true;
            noModelsControl.Location = new Point(331, 52);
            noModelsControl.Name = "noModelsControl";
            noModelsControl.Size = new Size(961, 602);
            noModelsControl.TabIndex = 2;
            noModelsControl.Dock = DockStyle.Fill;
            // 
            // PublishClashesControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(testsControl);
            Controls.Add(noModelsControl);
            Controls.Add(clashesControl);
            Name = "PublishClashesControl";
            Size = new Size(927, 568);
            Load += PublishClashesControl_Load;
            ((ISupportInitialize)testsAndClashesDataSet).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Cached data for one test: its clash results, the name shown for the test, and the models
        /// of both selections together.
        /// </summary>
        private class ClashTestResultsData
        {
            public List<ClashResultDataBase> Results { get; set; }

            public string TestDisplayName { get; set; }

            public List<ClashModel> Models { get; set; }
        }

        /// <summary>
        /// Wizard position; each value selects the panel visibility applied by WizardStepChanged.
        /// </summary>
        private enum WizardStep
        {
            NoModels,
            Tests,
            Clashes,
            Loading
        }
    }
}
