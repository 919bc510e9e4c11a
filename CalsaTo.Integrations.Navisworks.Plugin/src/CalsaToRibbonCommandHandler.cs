/*
 * Adds a custom tab to the Navisworks ribbon, maps each ribbon command id to a dialog, dock pane
 * toggle, connect/logout flow or export/import workflow, and reports each button's enabled,
 * visible and checked state back to the host. The constructor hooks AppDomain exception and
 * assembly-resolve handlers, runs a bootstrapper to build a Prism container and resolves the
 * services it needs into fields. OnLoaded then subscribes to document, model, clash-test and
 * service events and builds the ribbon. Ribbon state lives in UIConnectionStateController, which
 * holds wrappers around the buttons made in InitializeRibbonAndUi and is read by
 * CanExecuteCommand. Failures in wrapped work go to HandleError, which logs, disables ribbon
 * buttons and raises an analytics error.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Gui.Roamer.AIRLook;
using Autodesk.Windows;
using Prism.Events;
using Application = Autodesk.Navisworks.Api.Application;

using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Extensions;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.HeapAnalytics.Events.Misc;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Commands;
using CalsaTo.Integrations.Common.UI.Extensions;
using CalsaTo.Integrations.Common.UI.Factories;
using CalsaTo.Integrations.Common.UI.Properties;
using CalsaTo.Integrations.Common.UI.Services;
using CalsaTo.Integrations.Mvvm.Events;
using CalsaTo.Integrations.Mvvm.ModelsAssociation;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;
using CalsaTo.Integrations.Navisworks.Plugin.Commands;
using CalsaTo.Integrations.Navisworks.Plugin.OpenCde;
using CalsaTo.Integrations.Navisworks.UI;
using CalsaTo.Integrations.Navisworks.UI.Controls.PublishClashes;
using CalsaTo.Integrations.Mvvm.Navisworks;
using CalsaTo.Integrations.OpenCde.Workflows;
using CalsaTo.Integrations.WinFormsIntegration.Forms;
using Autodesk.Windows;
using Prism.Services.Dialogs;
using CalsaTo.Integrations.Common.UI;
using CalsaTo.Integrations.Common.UI.Forms;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Dialogs;
using CalsaTo.Integrations.Mvvm.Dialogs.ViewModels;
using Path = System.IO.Path;
using System.Windows.Controls;
using Autodesk.Navisworks.Api.Clash;
using CalsaTo.Integrations.Navisworks.UI.Controls;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using Prism.Ioc;
using Orientation = System.Windows.Controls.Orientation;

namespace CalsaTo.Integrations.Navisworks.Plugin
{
    /// <summary>
    /// Each id here must match a case in ExecuteCommand and CanExecuteCommand and the id passed to
    /// CreateRibbonButton. CanToggle lets a command carry a checked state, but CanExecuteCommand
    /// sets IsChecked only for ID_CalsaTo and ID_PublishClashIssues. The Plugin name and developer
    /// id below also form the "CalsaToRibbonCommandHandler.ACX." prefix used on button ids.
    /// </summary>
    [Command("ID_Refresh", CallCanExecute = CallCanExecute.Always, LoadForCanExecute = true)]
    [Command("ID_CalsaTo", CallCanExecute = CallCanExecute.Always, LoadForCanExecute = true, CanToggle = true)]
    [Command("ID_About", CallCanExecute = CallCanExecute.Always)]
    [Command("ID_PublishClashIssues", CallCanExecute = CallCanExecute.Always, LoadForCanExecute = true, CanToggle = true)]
    [Command("ID_ViewpointIssues", CallCanExecute = CallCanExecute.Always, LoadForCanExecute = true)]
    [Command("ID_Connect", CallCanExecute = CallCanExecute.Always, LoadForCanExecute = true)]
    [Command("ID_NewIssue", CallCanExecute = CallCanExecute.Always, LoadForCanExecute = true)]
    [Command("ID_NewIssueSet", CallCanExecute = CallCanExecute.Always, LoadForCanExecute = true)]
    [Command("ID_ModelsMapping", CallCanExecute = CallCanExecute.Always, LoadForCanExecute = true, CanToggle = true)]
    [Command("ID_DocsApiExport", CallCanExecute = CallCanExecute.Always, LoadForCanExecute = true, CanToggle = true)]
    [Command("ID_DocsApiImport", CallCanExecute = CallCanExecute.Always, LoadForCanExecute = true, CanToggle = true)]
    [Plugin("CalsaToRibbonCommandHandler", "ACX")]
    [Strings("CalsaToRibbon.name")]
    [RibbonLayout("CalsaToRibbon.xaml")]
    [RibbonTab("ID_CalsaToTab",
        CallCanExecute = CallCanExecute.Always,
        LoadForCanExecute = true)]
    public class CalsaToRibbonCommandHandler : CommandHandlerPlugin
    {
        /// <summary>
        /// Holds wrappers for every ribbon button once InitializeRibbonAndUi has run, so
        /// CanExecuteCommand reads button state through it; before that its button properties are
        /// not assigned by this class.
        /// </summary>
        private UIConnectionStateController _uiConnectionStateController;
        private Analytics _analytics;
        private IBimApiService _bimApiService;
        private MessageBoxService _messageBoxService;
        private IApplicationLoggingService _logger;
        private ExceptionService _exceptionService;
        private PluginUpdateService _pluginUpdateService;
        private UpdateRequiredMessageService _updateRequiredMessageService;
        /// <summary>
        /// Captured on the thread that runs the constructor and handed to the bootstrapper; it is
        /// null if that thread has no synchronization context installed.
        /// </summary>
        private SynchronizationContext _synchronizationContext;
        private IModelsAssociationStateValuesProvider _modelsAssociationStateValuesProvider;
        private IModelsSynchronizationService _modelsSynchronizationService;
        private IDesignIssueDialogService _dialogService;
        private IAppSettings _appSettings;
        /// <summary>
        /// Built by hand in InitializeDependencies with the container and this handler, so it can
        /// call back into the panel and clash-pane methods exposed here.
        /// </summary>
        private NavisworksProjectChangeHandler _projectChangeHandler;
        private NavisworksHostApplicationService _hostApplicationService;
        /// <summary>
        /// Assigned in the constructor only after the bootstrapper has filled ContainerProvider,
        /// since it is resolved from that container.
        /// </summary>
        private readonly AbstractApplicationUiService _applicationUiService;

        /// <summary>
        /// The AppDomain handlers are attached before the bootstrapper runs, so an assembly needed
        /// while bootstrapping can be resolved and early exceptions are seen; that is why those
        /// handlers use _logger with a null check, as it is still unset at that point.
        /// </summary>
        public CalsaToRibbonCommandHandler()
        {
            var domain = AppDomain.CurrentDomain;
            domain.FirstChanceException += CurrentDomain_FirstChanceException;
            domain.UnhandledException += CurrentDomain_UnhandledException;
            domain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            // After this call ContainerProvider and all service fields except
            // _applicationUiService are set; every later line of the constructor depends on that.
            InitAndRunBootstrapper();
            _applicationUiService = ContainerProvider.Resolve<AbstractApplicationUiService>();
            // Records the dispatcher of the constructor thread; Connect later uses it to show a
            // message box on that thread.
            _applicationUiService.UiThreadDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            _analytics?.RaiseEnvironmentMessage();

            // Both version lines append Application.Version.Build, so API and runtime versions
            // share the same build number in the log.
            var appInfo = "Autodesk Navisworks Application:\n" +
                          $"The complete product name for the Navisworks runtime: {Application.Version.RuntimeProductName}\n" +
                          $"Api version: {Application.Version.ApiMajor}.{Application.Version.ApiMinor}.{Application.Version.Build}\n" +
                          $"Runtime version: {Application.Version.RuntimeMajor}.{Application.Version.RuntimeMinor}.{Application.Version.Build}\n" +
                          $"The language code corresponding to the one Navisworks is using: {Application.Version.RuntimeLanguage}\n";

            _logger.LogInformation(appInfo);
        }
        public IContainerProvider ContainerProvider { get; private set; }
        
        /// <summary>
        /// Runs once the host has loaded the plugin. Being async void, any exception inside the
        /// lambda is routed to HandleError by ExecuteAsyncVoid rather than thrown back to the host.
        /// </summary>
        protected override async void OnLoaded()
        {
            base.OnLoaded();

            await _exceptionService.ExecuteAsyncVoid<Exception>(async () =>
            {
                // Subscriptions are made on the main document as it is at load time; this handler
                // does not attach to a later document object.
                var currentDocument = Application.MainDocument;

                currentDocument.FileNameChanged += Application_MainDocumentChanged;
                _bimApiService.UnsupportedClientDetected += OnUnsupportedClientDetected;
                _messageBoxService.OnTryToConnectUser += OnTryToConnectUser;
                _modelsSynchronizationService.SynchronizationStateChanged +=
                    SynchronizationService_SynchronizationChanged;

                currentDocument.Models.CollectionChanged += OnModelsCollectionChanged;
                // Clash tests can only be watched when the Clash Detective API is present;
                // otherwise the clash pane is never refreshed from here.
                if (_hostApplicationService.IsClashDetectiveApiAvailable())
                {
                    currentDocument.GetClash().TestsData.Changed += OnClashDetectionTestsDataChanged;
                }

                // The ribbon and the controller's button wrappers must exist before the manifest
                // check and before any CanExecuteCommand query reads those wrappers.
                InitializeRibbonAndUi();

                await CommandHelper.CheckManifestAsync(_uiConnectionStateController, _pluginUpdateService);

                // Storage migration runs last, after the ribbon is built and the manifest check
                // has finished.
                await new ModelsMappingDataMigrator(_appSettings, _logger, _hostApplicationService)
                    .MigrateStorage();
            }, HandleError);
        }

        /// <summary>
        /// Maps clash test changes to a pane update or refresh. Replacements and removals react to
        /// groups or tests, inserts only to tests, moves only when the parent or item Guid changed,
        /// and a modified property collection triggers the heavier refresh. Any other action is
        /// ignored. Both paths return early when the pane is missing or hidden.
        /// </summary>
        private async void OnClashDetectionTestsDataChanged(object sender, SavedItemChangedEventArgs e)
        {
            switch (e.Action)
            {
                case SavedItemChangedAction.PropertyReplaced:
                    if (e.NewItem is ClashResultGroup || e.NewItem is ClashTest)
                    {
                        await TryUpdatePublishClashesControl();
                    }

                    break;
                case SavedItemChangedAction.RemovedFromCollection:
                    if (e.OldItem is ClashResultGroup || e.OldItem is ClashTest)
                    {
                        await TryUpdatePublishClashesControl();
                    }

                    break;
                case SavedItemChangedAction.InsertedIntoCollection:
                    if (e.NewItem is ClashTest)
                    {
                        await TryUpdatePublishClashesControl();
                    }

                    break;
                case SavedItemChangedAction.Moved:
                    // A move within the same parent that keeps the same item Guid is treated as no
                    // change, so the pane is not updated for it.
                    if (e.NewParent.Guid != e.OldParent.Guid || e.NewItem.Guid != e.OldItem.Guid)
                    {
                        await TryUpdatePublishClashesControl();
                    }

                    break;
                case SavedItemChangedAction.PropertyCollectionModified:
                    await TryRefreshPublishClashesControl();
                    break;
            }
        }
        /// <summary>
        /// Starts the command's async work and returns 0 at once, so the return value never
        /// reflects whether the command succeeded. Errors inside the work go to HandleError.
        /// </summary>
        public override int ExecuteCommand(string commandId, params string[] parameters)
        {
            _exceptionService.ExecuteAsyncVoid<Exception>(async () =>
            {
                switch (commandId)
                {
                    case "ID_Refresh":
                    {
                        await OnButtonRefreshClick(CancellationToken.None);
                        break;
                    }
                    case "ID_CalsaTo":
                    {
                        // Null when the dock pane record is missing, disabled or cannot be loaded;
                        // the button then does nothing and sends no analytics.
                        var plugin = GetCalsaToPlugin();
                        if (plugin == null)
                        {
                            break;
                        }

                        _analytics?.ViewAndEditIssuesMessage(Areas.Navisworks);
                        // Flips pane visibility; CanExecuteCommand reports the result as the
                        // button's checked state.
                        plugin.Visible = !plugin.Visible;
                        break;
                    }
                    case "ID_About":
                    {
                        var aboutBoxForm = new AboutBox(ContainerProvider);
                        aboutBoxForm.ShowDialog();
                        // Runs only after the modal About box closes and resets the controller
                        // with the same false state used after logout.
                        _uiConnectionStateController.ChangeState(false);
                        break;
                    }
                    case "ID_PublishClashIssues":
                    {
                        var plugin = GetPublishClashPlugin();
                        if (plugin == null)
                        {
                            break;
                        }

                        _analytics?.CreateIssuesFromClashesMessage(Areas.Navisworks);
                        plugin.Visible = !plugin.Visible;
                        await TryRefreshPublishClashesControl();
                        break;
                    }
                    case "ID_ViewpointIssues":
                    {
                        // Passes the Navisworks main window handle so the managed dialog can be
                        // owned by the host window.
                        var parameters = new DialogParameters
                        {
                            { "OwnerWindowHandle", Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle }
                        };

                        _dialogService.ShowManagedDialog("IssuesFromViewpointsView", parameters, null);

                        _analytics?.CreateIssuesFromViewpointsMessage(Areas.Navisworks);
                        break;
                    }
                    case "ID_Connect":
                    {
                        await OnButtonConnectClick(CancellationToken.None);
                        break;
                    }
                    case "ID_NewIssue":
                    {
                        var navisworksViewer = ContainerProvider.Resolve<NavisworksViewer>();
                        // The create-issue dialog opens only when a model is loaded, but the
                        // analytics message below is sent either way.
                        if (navisworksViewer.IsModelLoaded())
                        {
                            var parameters = new DialogParameters
                            {
                                { "OwnerWindowHandle", Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle }
                            };

                            _dialogService.ShowManagedDialog("CreateIssueView", parameters, null);

                        }

                        _analytics?.CreateNewIssuesMessage(Areas.Navisworks);
                        break;
                    }
                    case "ID_NewIssueSet":
                    {
                        var issueSetFormFactory = ContainerProvider.Resolve<IssueSetFormFactory>();
                        // The using declaration disposes the form when this case block ends, after
                        // ShowDialog returns.
                        using var issueSetForm = issueSetFormFactory.CreateIssueSetForm();
                        _analytics?.CreateNewIssueSetsMessage(Areas.Navisworks);
                        issueSetForm.ShowDialog();
                        break;
                    }
                    case "ID_ModelsMapping":
                    {
                        _analytics?.ModelsAssociationMessage(Areas.Navisworks);

                        var parameters = new DialogParameters
                        {
                            { "OwnerWindowHandle", Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle }
                        };

                        _dialogService.ShowManagedDialog("ModelsAssociationView", parameters, null);
                        break;
                    }
                    case "ID_DocsApiExport":
                    {
                        // The exporter receives this handler and the project change handler's
                        // callback, so a project switch it requests goes through the same path as
                        // ribbon project selection.
                        var exporter = new NavisworksDocumentsApiExporter(this)
                        {
                            RequestServerContextChangeActionAsync = _projectChangeHandler.OnProjectChangeRequested
                        };
                        await exporter.ExecuteAsync();
                        break;
                    }
                    case "ID_DocsApiImport":
                    {
                        // Set up the same way as the exporter, with the same project change
                        // callback.
                        var importer = new NavisworksDocumentsApiImporter(this)
                        {
                            RequestServerContextChangeActionAsync = _projectChangeHandler.OnProjectChangeRequested
                        };
                        await importer.ExecuteAsync();
                        break;
                    }
                }
            }, HandleError);
            return 0;
        }

        /// <summary>
        /// Called by the host for each command id. State defaults to enabled, so any id without a
        /// case here stays enabled with default visibility. Exceptions go to HandleError.
        /// </summary>
        public override CommandState CanExecuteCommand(string commandId)
        {
            return _exceptionService.Execute<CommandState, Exception>(() =>
            {
                // A pending forced disconnect is handled on the first state query that sees it;
                // the warning flag is read before the logout starts and then shown to the user.
                if (_bimApiService.RequireDisconnect)
                {
                    var showWarning = _bimApiService.ShowReconnectWarning;
                    ExecuteLogout();
                    _messageBoxService.DisplayWarning(showWarning);
                }

                var commandState = new CommandState { IsEnabled = true };

                switch (commandId)
                {
                    case "ID_About":
                        // Only refreshes the About state; the command itself stays enabled.
                        _uiConnectionStateController.RefreshAboutState();
                        break;
                    case "ID_PublishClashIssues":
                    {
                        // Without the Clash Detective API the clash button is hidden, disabled and
                        // unchecked rather than just greyed out.
                        if (_hostApplicationService.IsClashDetectiveApiAvailable())
                        {
                            // Enabled needs both the controller's button state and the user's
                            // create-issue permission; for example, a connected user without that
                            // permission sees the button disabled.
                            commandState.IsEnabled = _uiConnectionStateController.PublishClashIssuesButton.Enabled
                                                     && CurrentUserCanCreateIssues();
                            var publishClashPlugin = GetPublishClashPlugin();
                            // Checked only when the pane exists and is currently visible; a null
                            // pane counts as unchecked.
                            commandState.IsChecked = publishClashPlugin is { Visible: true };
                        }
                        else
                        {
                            commandState.IsVisible = false;
                            commandState.IsEnabled = false;
                            commandState.IsChecked = false;
                        }

                        break;
                    }
                    case "ID_ViewpointIssues":
                    {
                        // Uses the same permission check as the clash button.
                        commandState.IsEnabled = _uiConnectionStateController.PublishViewpointIssuesButton.Enabled
                                                 && CurrentUserCanCreateIssues();
                        break;
                    }
                    case "ID_CalsaTo":
                    {
                        commandState.IsEnabled = _uiConnectionStateController.CalsaToButton.Enabled;
                        var issuesPlugin = GetCalsaToPlugin();
                        commandState.IsChecked = issuesPlugin is { Visible: true };
                        break;
                    }
                    case "ID_Connect":
                    {
                        commandState.IsEnabled = _uiConnectionStateController.ConnectButton.Enabled;
                        break;
                    }
                    case "ID_Refresh":
                    {
                        commandState.IsEnabled = _uiConnectionStateController.RefreshButton.Enabled;
                        // Refresh is the only command whose visibility is driven by the
                        // controller.
                        commandState.IsVisible = _uiConnectionStateController.RefreshButton.Visible;
                        break;
                    }
                    case "ID_NewIssue":
                    {
                        commandState.IsEnabled = _uiConnectionStateController.CreateIssueButton.Enabled;
                        break;
                    }
                    case "ID_NewIssueSet":
                    {
                        commandState.IsEnabled = _uiConnectionStateController.CreateIssueSetButton.Enabled;
                        break;
                    }
                    case "ID_ModelsMapping":
                    {
                        commandState.IsEnabled = _uiConnectionStateController.ModelsMappingButton.Enabled;
                        break;
                    }
                    case "ID_DocsApiExport":
                    {
                        commandState.IsEnabled = _uiConnectionStateController.DocumentsApiExportButton.Enabled;
                        break;
                    }
                    case "ID_DocsApiImport":
                    {
                        commandState.IsEnabled = _uiConnectionStateController.DocumentsApiImportButton.Enabled;
                        break;
                    }
                }

                return commandState;

            }, HandleError);
        }

        /// <summary>
        /// Builds the container once; every Resolve call in this class depends on ContainerProvider
        /// set here.
        /// </summary>
        private void InitAndRunBootstrapper()
        {
            _synchronizationContext = SynchronizationContext.Current;
            var navisworksBootstrapper = new NavisworksBootstrapper(_synchronizationContext);
            navisworksBootstrapper.Run();
            ContainerProvider = navisworksBootstrapper.Container;
            InitializeDependencies();
        }

        /// <summary>
        /// Resolves services in an order that matters in two places: _appSettings must be set
        /// before DevelopmentFeaturesEnabledState.Initialize, and _exceptionService must exist
        /// before it is given HandleError as its global handler.
        /// </summary>
        private void InitializeDependencies()
        {
            _analytics = ContainerProvider.Resolve<Analytics>();
            _bimApiService = ContainerProvider.Resolve<IBimApiService>();
            _exceptionService = ContainerProvider.Resolve<ExceptionService>();
            _logger = ContainerProvider.Resolve<IApplicationLoggingService>();
            _messageBoxService = ContainerProvider.Resolve<MessageBoxService>();
            _pluginUpdateService = ContainerProvider.Resolve<PluginUpdateService>();
            _uiConnectionStateController = ContainerProvider.Resolve<UIConnectionStateController>();
            _updateRequiredMessageService = ContainerProvider.Resolve<UpdateRequiredMessageService>();
            _modelsAssociationStateValuesProvider = ContainerProvider.Resolve<IModelsAssociationStateValuesProvider>();
            _modelsSynchronizationService = ContainerProvider.Resolve<IModelsSynchronizationService>();
            _dialogService = ContainerProvider.Resolve<IDesignIssueDialogService>();
            _appSettings = ContainerProvider.Resolve<IAppSettings>();
            DevelopmentFeaturesEnabledState.Initialize(_appSettings);
            // Not resolved from the container; it is created with this handler so it can call back
            // into it.
            _projectChangeHandler = new NavisworksProjectChangeHandler(ContainerProvider, this);
            _hostApplicationService = ContainerProvider.Resolve<NavisworksHostApplicationService>();
            // Makes HandleError the handler the exception service falls back to for work run
            // through it elsewhere.
            _exceptionService.GlobalHandleError = HandleError;
        }

        /// <summary>
        /// Creates six panels, builds the buttons and the project list, places them, adds the
        /// panels to the tab in display order and finally wraps each button in the controller.
        /// Called from OnLoaded, so any exception here ends in HandleError.
        /// </summary>
        private void InitializeRibbonAndUi()
        {
            // The UI culture is set before any Resources string below is read, so panel titles and
            // button texts use that culture.
            SetCurrentCulture();

            // With no ribbon there is nowhere to place the panels, so the error is logged and
            // thrown, which stops OnLoaded before the manifest check and migration.
            if (ComponentManager.Ribbon == null)
            {
                var ribbonNullException =
                    new Exception("Ribbon is null. If you work with Navisworks Simulate 2023, please remove Oracle Calvarix plugin. Restart Navisworks Simulate 2023 and then reinstall Oracle Calvarix plugin. Please contact support if it does not help.");
                _logger?.LogError(ribbonNullException);
                throw ribbonNullException;
            }

            // First throws if no tab id contains "ID_CalsaToTab", which ties this lookup to
            // the RibbonTab attribute id and the layout file.
            var calsaToTab = ComponentManager.Ribbon.Tabs
                .First(x => x.Id.Contains("ID_CalsaToTab"));

            // Panel titles come from localized resources; the source id is what identifies each
            // panel source.
            var connectPanel = CreateRibbonPanel("ID_CalsaToConnectSource",
                Resources.RIBBON_CONNECT_SOURCE_TITLE);
            var connectSource = connectPanel.Source;

            var manageModelsPanel = CreateRibbonPanel("ID_ManageModelsPanelSource",
                Resources.RIBBON_MODELS_PANEL_NAME);
            var manageModelsPanelSource = manageModelsPanel.Source;

            var createPanel = CreateRibbonPanel("ID_CreatePanelSource",
                Resources.RIBBON_CREATE_SOURCE_TITLE);
            var createSource = createPanel.Source;

            var viewIssuePanel = CreateRibbonPanel("ID_InvestigatePanelSource",
                Resources.RIBBON_VIEW_ISSUE_SOURCE_TITLE);
            var viewIssueSource = viewIssuePanel.Source;

            var manageIssuePanel = CreateRibbonPanel("ID_InvestigatePanelSource",
                Resources.RIBBON_MANAGE_ISSUE_SOURCE_TITLE);
            var manageIssueSource = manageIssuePanel.Source;

            var helpPanel = CreateRibbonPanel("ID_HelpPanelSource",
                Resources.RIBBON_HELP_SOURCE_TITLE);

            var helpSource = helpPanel.Source;

            // Buttons are created before any panel content is added so each can be placed and then
            // wrapped below.
            var refreshRibbonButton = CreateRefreshRibbonButton();
            var documentsApiExportRibbonButton = CreateDocumentsApiExportRibbonButton();
            var documentsApiImportRibbonButton = CreateDocumentsApiImportRibbonButton();
            var modelMappingRibbonButton = CreateModelMappingRibbonButton();
            var newIssueRibbonButton = CreateNewIssueRibbonButton();
            var newIssueSetRibbonButton = CreateNewIssueSetRibbonButton();
            var calsaToRibbonButton = CreateCalsaToRibbonButton();
            var publishClashIssuesRibbonButton = CreatePublishClashIssuesRibbonButton();
            var publishViewpointIssuesRibbonButton = CreatePublishViewpointIssuesRibbonButton();
            var connectRibbonButton = CreateConnectRibbonButton();
            var aboutRibbonButton = CreateAboutRibbonButton();

            // The project list is added to the connect panel before the Refresh button, so it is
            // shown to the left of it.
            CreateProjectList(_uiConnectionStateController, connectSource);
            // Export, import and models mapping are stacked as three standard-size rows in one row
            // panel.
            var manageModelItemsPanel = CreateVerticalRibbonRowPanelWithItems(documentsApiExportRibbonButton, documentsApiImportRibbonButton, modelMappingRibbonButton);
            connectSource.Items.Add(refreshRibbonButton);
            manageModelsPanelSource.Items.Add(manageModelItemsPanel);
            createSource.Items.Add(newIssueRibbonButton);
            createSource.Items.Add(newIssueSetRibbonButton);
            viewIssueSource.Items.Add(calsaToRibbonButton);
            manageIssueSource.Items.Add(publishClashIssuesRibbonButton);
            manageIssueSource.Items.Add(publishViewpointIssuesRibbonButton);
            helpSource.Items.Add(connectRibbonButton);
            helpSource.Items.Add(aboutRibbonButton);

            // Panels appear on the tab in the order they are added here.
            calsaToTab.Panels.Add(connectPanel);
            calsaToTab.Panels.Add(manageModelsPanel);
            calsaToTab.Panels.Add(createPanel);
            calsaToTab.Panels.Add(viewIssuePanel);
            calsaToTab.Panels.Add(manageIssuePanel);
            calsaToTab.Panels.Add(helpPanel);

            // Refresh is the only wrapper created as visible here; CanExecuteCommand reads its
            // Visible value.
            _uiConnectionStateController.RefreshButton = new NavisButtonWrapper(refreshRibbonButton) { Visible = true };
            _uiConnectionStateController.DocumentsApiExportButton = new NavisButtonWrapper(documentsApiExportRibbonButton);
            _uiConnectionStateController.DocumentsApiImportButton = new NavisButtonWrapper(documentsApiImportRibbonButton);
            _uiConnectionStateController.ModelsMappingButton = new NavisButtonWrapper(modelMappingRibbonButton);
            _uiConnectionStateController.CreateIssueButton = new NavisButtonWrapper(newIssueRibbonButton);
            _uiConnectionStateController.CreateIssueSetButton = new NavisButtonWrapper(newIssueSetRibbonButton);
            _uiConnectionStateController.CalsaToButton = new NavisButtonWrapper(calsaToRibbonButton);
            _uiConnectionStateController.PublishClashIssuesButton = new NavisButtonWrapper(publishClashIssuesRibbonButton);
            _uiConnectionStateController.PublishViewpointIssuesButton = new NavisButtonWrapper(publishViewpointIssuesRibbonButton);
            _uiConnectionStateController.ConnectButton = new NavisButtonWrapper(connectRibbonButton);
            _uiConnectionStateController.AboutButton = new NavisButtonWrapper(aboutRibbonButton);

            // Item texts repeat the button texts through the wrappers, so the controller holds its
            // own copy.
            _uiConnectionStateController.CalsaToButton.ItemText = Resources.RIBBON_VIEW_EDIT_ISSUES;
            _uiConnectionStateController.PublishClashIssuesButton.ItemText = Resources.RIBBON_CREATE_CLASH_ISSUES;
            _uiConnectionStateController.PublishViewpointIssuesButton.ItemText = Resources.RIBBON_CREATE_VIEWPOINT_ISSUES;
            _uiConnectionStateController.CreateIssueButton.ItemText = Resources.RIBBON_BUTTON_NEW_ISSUE;
            _uiConnectionStateController.CreateIssueSetButton.ItemText = Resources.RIBBON_BUTTON_NEW_ISSUE_SET;
            _uiConnectionStateController.RefreshButton.ItemText = Resources.RIBBON_BUTTON_REFRESH;
            _uiConnectionStateController.ModelsMappingButton.ItemText = Resources.RIBBON_BUTTON_MODELS_MAPPING;
            _uiConnectionStateController.DocumentsApiExportButton.ItemText = Resources.RIBBON_DOCUMENTS_API_EXPORT_BUTTON_NAME_FOR_NAVISWORKS;
            _uiConnectionStateController.DocumentsApiImportButton.ItemText = Resources.RIBBON_DOCUMENTS_API_IMPORT_BUTTON_NAME;
            // Starts the models mapping button in the no-information state until a synchronization
            // reports otherwise.
            UpdateModelsMappingButtonState(ModelsSynchronizationState.NoStateInformation);
            _uiConnectionStateController.SetRibbonIconsAndTooltips();
            // Leaves the ribbon in the same false connection state used after logout.
            _uiConnectionStateController.ChangeState(false);
        }

        private static RibbonPanel CreateRibbonPanel(string sourceId,
            string sourceTitle)
        {
            return new RibbonPanel
            {
                Source = new RibbonPanelSource
                {
                    Title = sourceTitle,
                    Id = sourceId
                }
            };
        }

        /// <summary>
        /// Builds a large vertical button with text shown. The id joins the Plugin attribute's name
        /// and developer id with the command id, matching the ids declared on the class.
        /// </summary>
        private RibbonButton CreateRibbonButton(string ribbonButtonId)
        {
            var button = new NWRibbonButton
            {
                Id = $"CalsaToRibbonCommandHandler.ACX.{ribbonButtonId}",
                Size = RibbonItemSize.Large,
                ShowText = true,
                IsEnabled = true,
                IsVisible = true,
                Orientation = Orientation.Vertical
            };

            return button;
        }

        /// <summary>
        /// Adds a row break between items but not after the last one; for three buttons the panel
        /// holds button, break, button, break, button. An empty array yields an empty panel.
        /// </summary>
        private RibbonRowPanel CreateVerticalRibbonRowPanelWithItems(params RibbonItem[] items)
        {
            var rowPanel = new RibbonRowPanel();
            for (var i = 0; i < items.Length; i++)
            {
                rowPanel.Items.Add(items[i]);
                if (i < items.Length - 1)
                {
                    rowPanel.Items.Add(new RibbonRowBreak());
                }
            }
            return rowPanel;
        }

        private RibbonButton CreateRefreshRibbonButton()
        {
            var button = CreateRibbonButton("ID_Refresh");
            button.Text = Resources.RIBBON_BUTTON_REFRESH;
            return button;
        }

        /// <summary>
        /// Overrides the large vertical defaults with a horizontal, standard-size layout so it fits
        /// in the stacked row panel.
        /// </summary>
        private RibbonButton CreateDocumentsApiExportRibbonButton()
        {
            var button = CreateRibbonButton("ID_DocsApiExport");
            button.Text = Resources.RIBBON_DOCUMENTS_API_EXPORT_BUTTON_NAME_FOR_NAVISWORKS;
            button.Orientation = Orientation.Horizontal;
            button.Size = RibbonItemSize.Standard;
            return button;
        }

        private RibbonButton CreateDocumentsApiImportRibbonButton()
        {
            var button = CreateRibbonButton("ID_DocsApiImport");
            button.Text = Resources.RIBBON_DOCUMENTS_API_IMPORT_BUTTON_NAME;
            button.Orientation = Orientation.Horizontal;
            button.Size = RibbonItemSize.Standard;
            return button;
        }

        private RibbonButton CreateModelMappingRibbonButton()
        {
            var button = CreateRibbonButton("ID_ModelsMapping");
            button.Text = Resources.RIBBON_BUTTON_MODELS_MAPPING;
            button.Orientation = Orientation.Horizontal;
            button.Size = RibbonItemSize.Standard;
            return button;
        }

        private RibbonButton CreateNewIssueRibbonButton()
        {
            var button = CreateRibbonButton("ID_NewIssue");
            button.Text = Resources.RIBBON_BUTTON_NEW_ISSUE;
            return button;
        }

        private RibbonButton CreateNewIssueSetRibbonButton()
        {
            var button = CreateRibbonButton("ID_NewIssueSet");
            button.Text = Resources.RIBBON_BUTTON_NEW_ISSUE_SET;
            return button;
        }

        private RibbonButton CreateCalsaToRibbonButton()
        {
            var button = CreateRibbonButton("ID_CalsaTo");
            button.Text = Resources.RIBBON_VIEW_EDIT_ISSUES;
            return button;
        }

        private RibbonButton CreatePublishClashIssuesRibbonButton()
        {
            var button = CreateRibbonButton("ID_PublishClashIssues");
            button.Text = Resources.RIBBON_CREATE_CLASH_ISSUES;
            return button;
        }

        private RibbonButton CreatePublishViewpointIssuesRibbonButton()
        {
            var button = CreateRibbonButton("ID_ViewpointIssues");
            button.Text = Resources.RIBBON_CREATE_VIEWPOINT_ISSUES;
            return button;
        }

        /// <summary>
        /// No text is assigned here; enabled and visible repeat the defaults from
        /// CreateRibbonButton.
        /// </summary>
        private RibbonButton CreateConnectRibbonButton()
        {
            var button = CreateRibbonButton("ID_Connect");
            button.IsEnabled = true;
            button.IsVisible = true;
            return button;
        }

        private RibbonButton CreateAboutRibbonButton()
        {
            var button = CreateRibbonButton("ID_About");
            button.IsEnabled = true;
            button.IsVisible = true;
            return button;
        }

        /// <summary>
        /// Refreshes the clash pane only while a model coordination project is selected. As an
        /// async void handler it catches and logs every exception so none escapes to the host.
        /// </summary>
        private async void Application_MainDocumentChanged(object sender, EventArgs e)
        {
            try
            {
                if (_uiConnectionStateController.IsModelCoordinationProjectSelected())
                {
                    await TryRefreshPublishClashesControl();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.ToString());
            }
        }

        /// <summary>
        /// With no open models the mapping button is reset and no synchronization runs; otherwise
        /// synchronization starts only for an authenticated user with a model coordination project
        /// selected.
        /// </summary>
        private void ModelsMappingOnModelsCollectionChanged()
        {
            if (!_hostApplicationService.HasOpenModels())
            {
                UpdateModelsMappingButtonState(ModelsSynchronizationState.NoStateInformation);
                return;
            }

            if (_bimApiService.UserHasAuthenticated && _uiConnectionStateController.IsModelCoordinationProjectSelected())
            {
                _modelsSynchronizationService.Synchronize();
            }
        }

        /// <summary>
        /// Updates mapping state, then sets the connection state to true. The clash pane is
        /// refreshed only when the last model has been closed.
        /// </summary>
        private async void OnModelsCollectionChanged(object s, EventArgs e)
        {
            ModelsMappingOnModelsCollectionChanged();
            _uiConnectionStateController.ChangeState(true);
            if (!_hostApplicationService.HasOpenModels())
            {
                await TryRefreshPublishClashesControl();
            }
        }

        /// <summary>
        /// Reads the culture name from the resource key and applies it to the current thread's UI
        /// culture. An invalid name raises CultureNotFoundException, which is logged and sent to
        /// analytics, and the culture is left as it was.
        /// </summary>
        private void SetCurrentCulture()
        {
            _exceptionService.Execute<CultureNotFoundException>(() =>
            {
                var currentCulture = GetStringSafe("CurrentCultureKey");
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(currentCulture);
            }, ex =>
            {
                _logger.LogError(ex, "CurrentCultureKey contains a value that isn't a valid culture. Please change it to a valid culture string");
                _analytics.RaiseErrorMessage(ErrorType.InvalidCurrentCulture.GetDescription(), ex.Message, ex.ToString(), Areas.Navisworks);
            });
        }

        /// <summary>
        /// Looks up the issues dock pane by the name of its plugin type.
        /// </summary>
        private DockPanePlugin GetCalsaToPlugin()
        {
            var pluginName = nameof(DockPanePlugins.WpfCalsaToDockPanePlugin);
            return GetPlugin(pluginName);
        }

        /// <summary>
        /// Returns null whenever the Clash Detective API is absent, which makes every clash pane
        /// path in this class return early.
        /// </summary>
        private DockPanePlugin GetPublishClashPlugin()
        {
            if (_hostApplicationService.IsClashDetectiveApiAvailable())
            {
                var pluginName = Constants.PluginConstants.PublishClashDockPanePluginName;
                return GetPlugin(pluginName);
            }

            return null;
        }

        /// <summary>
        /// Finds the dock pane record under the id with ".ACX" appended. It returns null when no
        /// record is found, the record is not a dock pane record or it is disabled; otherwise it
        /// returns the loaded plugin or tries to load it.
        /// </summary>
        private DockPanePlugin GetPlugin(string pluginId)
        {
            return _exceptionService.Execute<DockPanePlugin, Exception>(() =>
            {
                var plugin = Application.Plugins.FindPlugin($"{pluginId}.ACX") as DockPanePluginRecord;
                DockPanePlugin dockPanePlugin = null;
                if (plugin is { IsEnabled: true })
                {
                    dockPanePlugin = plugin.LoadedPlugin ?? plugin.TryLoadPlugin();
                }
                return dockPanePlugin;
            }, HandleError);
        }

        /// <summary>
        /// Puts the clash pane control into its loading view, only when the clash pane plugin can
        /// be found.
        /// </summary>
        public void SetPanelsToBeLoadingState()
        {
            _logger.LogInformation("Changing Panels to loading state");
            var publishClashPlugin = GetPublishClashPlugin();
            if (publishClashPlugin != null)
            {
                ContainerProvider.Resolve<PublishClashesControl>().Do(c => c.ViewIsLoading());
            }
        }

        /// <summary>
        /// Switches the clash pane control to its loaded view; HandleError calls this so the pane
        /// does not stay in loading after a failure.
        /// </summary>
        public void SetPanelsToBeLoadedState()
        {
            _logger.LogInformation("Changing Panels to loaded state");
            var publishClashPlugin = GetPublishClashPlugin();
            if (publishClashPlugin != null)
            {
                ContainerProvider.Resolve<PublishClashesControl>().Do(c => c.ViewHasLoaded());
            }
        }

        /// <summary>
        /// Shows or hides both dock panes, skipping any that cannot be found; a logout through the
        /// Connect button hides both first.
        /// </summary>
        public void SetPanelsVisibility(bool visible)
        {
            var calsaToPlugin = GetCalsaToPlugin();
            if (calsaToPlugin != null)
            {
                calsaToPlugin.Visible = visible;
            }


            var publishClashPlugin = GetPublishClashPlugin();
            if (publishClashPlugin != null)
            {
                publishClashPlugin.Visible = visible;
            }
        }

        /// <summary>
        /// Logs the user out, force-closes open dialogs, publishes LogoutEvent for subscribers,
        /// refreshes a visible clash pane and resets the ribbon to the disconnected state, in that
        /// order.
        /// </summary>
        private async Task ExecuteLogout()
        {
            _bimApiService.LogoutUser();
            _dialogService.WindowsForceClose();
            ContainerProvider.Resolve<IEventAggregator>().GetEvent<LogoutEvent>().Publish();
            await TryRefreshPublishClashesControl();
            _uiConnectionStateController.ChangeState(false);
        }

        private bool CurrentUserCanCreateIssues()
        {
            // Resolved on each call, so the current permission value is read every time.
            var permissionService = ContainerProvider.Resolve<IPermissionService>();
            return permissionService.CanCreateIssue;
        }

        /// <summary>
        /// On an unsupported client it records an analytics error, checks the manifest, logs out
        /// and then shows a message chosen from the update check result. Being async void, any
        /// exception is caught and logged.
        /// </summary>
        private async void OnUnsupportedClientDetected()
        {
            try
            {
                _analytics.RaiseErrorMessage(ErrorType.UnsupportedClient.GetDescription(), string.Empty,
                    string.Empty, Areas.Navisworks);
                var updateCheckResult =
                    await CommandHelper.CheckManifestAsync(_uiConnectionStateController, _pluginUpdateService);
                await ExecuteLogout();
                _updateRequiredMessageService.ShowMessageBasedOnUpdateCheckResult(_applicationUiService.MainWindow,
                    updateCheckResult);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.ToString());
            }
        }

        /// <summary>
        /// Resets the auth connection and then runs the Connect command through ExecuteCommand,
        /// which connects or logs out depending on UserHasAuthenticated at that moment.
        /// </summary>
        private void OnTryToConnectUser(object o, EventArgs a)
        {
            _bimApiService.ResetAuthConnection();
            ExecuteCommand("ID_Connect");
        }

        /// <summary>
        /// Forwards each synchronization state change to the mapping button.
        /// </summary>
        private void SynchronizationService_SynchronizationChanged(ModelsSynchronizationArgs args)
        {
            var newState = args.SynchronizationState;
            UpdateModelsMappingButtonState(newState);
        }

        /// <summary>
        /// Looks up tooltip text and the 24x24 and 16x16 icons for the given state and applies them
        /// to the mapping button.
        /// </summary>
        private void UpdateModelsMappingButtonState(ModelsSynchronizationState state)
        {
            var stateValues = _modelsAssociationStateValuesProvider.GetStateValues(state);
            _uiConnectionStateController.ChangeModelsMappingButtonStateValues(
                stateValues.TooltipText,
                stateValues.ButtonIcon24x24,
                stateValues.ButtonIcon16x16);
        }

        /// <summary>
        /// Fires for every exception thrown in the AppDomain, including ones caught later, and logs
        /// it verbosely. The logger may still be null when this fires during construction, and any
        /// failure here is swallowed.
        /// </summary>
        private void CurrentDomain_FirstChanceException(object sender, System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {
            try
            {
                var message = $"{nameof(CurrentDomain_FirstChanceException)}. Sender: '{sender}'\nException:\n{e?.Exception}";

                _logger?.LogVerbose(message);
            }
            catch (Exception)
            {
                // Don't want something out of our control to break the plugin
            }
        }

        /// <summary>
        /// Logs unhandled exceptions verbosely; like the first-chance handler it tolerates a null
        /// logger and swallows its own failures.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                _logger?.LogVerbose($"{sender}, {e.ExceptionObject}");
            }
            catch (Exception)
            {
                // Don't want something out of our control to break the plugin
            }
        }

        /// <summary>
        /// Passes assembly resolution to the shared resolver; _logger is null for any request made
        /// before InitializeDependencies.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            return PluginsAssemblyResolver.TryResolveAssembly(args.Name, _logger);
        }

        /// <summary>
        /// Helper method to handle exceptions.
        /// </summary>
        private void HandleError(Exception ex)
        {
            // Logs the error, disables all ribbon buttons, moves the clash pane out of its loading
            // view and sends an analytics error, in that order.
            _logger.LogError(ex);
            _uiConnectionStateController.EnableRibbonButtons(false);
            SetPanelsToBeLoadedState();
            _analytics.RaiseErrorMessage(ErrorType.UnhandledException.GetDescription(), ex.Message, ex.ToString(), Areas.Navisworks);
        }

        /// <summary>
        /// Acts as a toggle: an unauthenticated user goes through sign-in, an authenticated one has
        /// the panes hidden and is logged out.
        /// </summary>
        private async Task OnButtonConnectClick(CancellationToken cancellationToken)
        {
            if (!_bimApiService.UserHasAuthenticated)
            {
                await Connect(cancellationToken);
            }
            else
            {
                SetPanelsVisibility(false);
                await ExecuteLogout();
            }
        }

        /// <summary>
        /// Reloads the project list from CDE data via the project change handler.
        /// </summary>
        private async Task OnButtonRefreshClick(CancellationToken cancellationToken)
        {
            await _projectChangeHandler.RefreshProjectListWithCdeData(cancellationToken);
        }

        /// <summary>
        /// Refreshes the clash pane control only when the pane exists and is visible; a hidden pane
        /// is left untouched.
        /// </summary>
        public async Task TryRefreshPublishClashesControl()
        {
            var publishClashPlugin = GetPublishClashPlugin();
            if (publishClashPlugin == null)
            {
                return;
            }

            if (!publishClashPlugin.Visible)
            {
                return;
            }

            await ContainerProvider.Resolve<PublishClashesControl>().Do(c =>
            {
                return c.RefreshControl();
            });
        }

        /// <summary>
        /// Same guards as the refresh, but calls the lighter update meant for clash test data
        /// changes.
        /// </summary>
        private async Task TryUpdatePublishClashesControl()
        {
            var publishClashPlugin = GetPublishClashPlugin();
            if (publishClashPlugin == null)
            {
                return;
            }

            if (!publishClashPlugin.Visible)
            {
                return;
            }

            await ContainerProvider.Resolve<PublishClashesControl>().Do(c =>
            {
                return c.UpdateControlOnClashDetectionTestsDataChanged();
            });
        }

        /// <summary>
        /// Shows the sign-in dialog and checks authentication when the call returns; if the user is
        /// not authenticated nothing else happens.
        /// </summary>
        private async Task Connect(CancellationToken cancellationToken)
        {
            var parameters = new DialogParameters
            {
                { "OwnerWindowHandle", Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle },
                { "ISignInManager", new SignInManager(ContainerProvider) }
            };
            _dialogService.ShowManagedDialog("SignInView", parameters, null);

            if (!_bimApiService.UserHasAuthenticated)
            {
                return;
            }

            // Resends the environment message after sign-in, as the constructor did at startup.
            _analytics?.RaiseEnvironmentMessage();
            // With at least one project the stored selected project id is passed on; with none the
            // user is told no projects are enabled and is logged out.
            if (_uiConnectionStateController.AllProjects.Any())
            {
                await _projectChangeHandler.OnUserAuthenticated(_appSettings.SelectedProjectId, cancellationToken);
            }
            else
            {
                // Invoke runs the message box synchronously on the dispatcher captured in the
                // constructor, so the logout below starts after it returns.
                _applicationUiService.UiThreadDispatcher.Invoke(() =>
                {
                    var messageBoxParameters = new DialogParameters
                    {
                        { "OwnerWindowHandle", _applicationUiService.MainWindow.Handle },
                        { MessageBoxViewModel.TitleParameter, Resources.INFORMATION_MESSAGE_TITLE },
                        { MessageBoxViewModel.MessageParameter, Resources.ThereAreNoProjectsEnabledText }
                    };
                    _dialogService.ShowManagedDialog("MessageBoxView", messageBoxParameters, null);
                });
                await ExecuteLogout();
            }
        }

        /// <summary>
        /// Returns the synchronization task so callers can await it, unlike the models-collection
        /// handler.
        /// </summary>
        public Task SynchronizeModelMapping()
        {
            return _modelsSynchronizationService.Synchronize();
        }

        /// <summary>
        /// Builds the project list controls in the connect panel and gives the controller wrappers
        /// for the project name panel and the ellipses button.
        /// </summary>
        private void CreateProjectList(
            UIConnectionStateController uiConnectionStateController,
            RibbonPanelSource connectSource)
        {
            var assemblyDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var (projectListControl, ellipsesButton) = CreateRibbonProjectListControl(connectSource, assemblyDirectory);

            uiConnectionStateController.ProjectNameButton = new RibbonFlowPanelWrapper(projectListControl);
            uiConnectionStateController.ProjectEllipsesButton = new NavisButtonWrapper(ellipsesButton);
        }

        /// <summary>
        /// Adds four flow panels to the connect panel from left to right: a 15-wide spacer, the
        /// project label with its text box, an empty label with the ellipses button, and a second
        /// 15-wide spacer.
        /// </summary>
        private (RibbonFlowPanel projectList, RibbonButton ellipsesButton) CreateRibbonProjectListControl(
            RibbonPanelSource panelSource, string assemblyDirectory)
        {
            // First create a flow panel before the project list to move it to the right.
            var extraSpaceBeforeProjectListLabel = new RibbonFlowPanel
            {
                Items = { new RibbonLabel { Width = 15 } },
            };
            var projectListLabel = new RibbonLabel
            {
                Text = Resources.PROJECT_CHOOSER_TITLE,
            };
            // Starts disabled, showing the choose-project prompt; the controller reaches it
            // through the flow panel wrapper.
            var projectListControl = new RibbonTextBox
            {
                Id = "cbProjectList",
                IsEnabled = false,
                TextValue = Resources.PROJECT_CHOOSER_CHOOSE_PROJECT,
                InvokesCommand = true,
            };

            var ribbonFlowPanelProjectList = new RibbonFlowPanel()
            {
                Items =
                {
                     projectListLabel,
                     projectListControl
                }
            };

            var emptyLabel = new RibbonLabel
            {
                Text = "",
            };

            // This button has its own command handler, so its clicks do not go through
            // ExecuteCommand.
            var ellipsesButton = new RibbonButton
            {
                CommandHandler = new ExternalCommandLaunchProjectList(),
                Id = "Ribbon.CalvarixTab.SelectProjectButton",
            };

            var ribbonFlowPanelQuickAccess = new RibbonFlowPanel
            {
                Items = {
                    emptyLabel,
                    ellipsesButton
                }
            };

            var extraSpaceAfterQuickAccess = new RibbonFlowPanel
            {
                Items = { new RibbonLabel { Width = 15 } },
            };

            // Items are order for display left to right.
            panelSource.Items.Add(extraSpaceBeforeProjectListLabel);
            // The label and text box panel is the one returned as the project list.
            panelSource.Items.Add(ribbonFlowPanelProjectList);
            panelSource.Items.Add(ribbonFlowPanelQuickAccess);
            panelSource.Items.Add(extraSpaceAfterQuickAccess);

            // Returns only the project list panel and the ellipses button; the spacers are not
            // kept.
            return (ribbonFlowPanelProjectList, ellipsesButton);
        }
    }
}
