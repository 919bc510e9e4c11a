/*
 * Loads the plugin into Revit: it builds a Prism container, resolves the shared services into
 * properties, builds the ribbon tab, registers the dockable panes and routes errors to logging.
 * The constructor runs first: it hooks the global exception events, runs the bootstrapper and
 * wires the reconnect hook. Revit then calls OnStartup, which depends on the resolved services to
 * log the host version, create the pane-hide external event, register panes and hand the created
 * ribbon buttons to UIConnectionStateController. OnShutdown undoes the handler subscription and
 * disposes the external event. Other code reaches the live object through the static Instance.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Mvvm.Revit.Providers;
using CalsaTo.Integrations.Revit.Plugin.Commands;
using CalsaTo.Integrations.Revit.Plugin.ExternalEventHandlers;
using CalsaTo.Integrations.Revit.UI;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Services;
using CalsaTo.Integrations.Common.UI.Forms;
using CalsaTo.Integrations.Revit.UI.Services;
using CalsaTo.Integrations.Mvvm.Services;
using CalsaTo.Integrations.Revit.Plugin.OpenCdeProto;
using CalsaTo.Integrations.Common.HeapAnalytics;
using Prism.Ioc;
using ApplicationServices = Autodesk.Revit.ApplicationServices;
using CalsaTo.Integrations.Mvvm;
using CalsaTo.Integrations.Mvvm.Revit;
using CalsaTo.Integrations.Mvvm.Prism.Regions;
using CalsaTo.Integrations.Revit.Plugin;
using CalsaTo.Integrations.Common.UI;
using System.Runtime.ExceptionServices;
using Autodesk.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using System.Threading.Tasks;
using System.Threading;
using RestSharp;
using CalsaTo.Integrations.Common.UI.Commands;
using System.IO;
using System.ComponentModel;
using CalsaTo.Integrations.Dialogs;
using CalsaTo.Integrations.Mvvm.Events;
using Prism.Events;
using RibbonButton = Autodesk.Windows.RibbonButton;


namespace CalsaTo.Integrations.Revit.Plugin {
    /// <summary>
    ///     CalsaTo plugin
    /// </summary>
    public class CalsaTo {
        /// <summary>
        /// Set by the constructor so that Instance returns the object Revit created; a later
        /// construction would replace it.
        /// </summary>
        private static CalsaTo _instance;
        private UIControlledApplication _application;
        private ExternalEvent _calsaToPaneHideEvent;
        private ICalsaToDockablePaneHostProvider _calsaToDockPaneHostProvider;
        private readonly RevitApplicationUiService _revitApplicationUiService;
        /// <summary>
        /// Fixed pane id shared by the pane registration in OnStartup and by
        /// DockablePaneHideEventHandler, so the hide event targets the same pane that was
        /// registered.
        /// </summary>
        public readonly DockablePaneId UserDockablePaneId = new DockablePaneId(new Guid("{3BAFCF52-AC5C-4CF8-B1CB-D0B1D0E90237}"));

        /// <summary>
        ///     Gets the instance of the CalsaTo class wrapping the plugin.
        /// </summary>
        public static CalsaTo Instance => _instance;

        /// <summary>
        /// These services stay null until InitializeDependencies runs inside the constructor, so
        /// any use earlier than that (such as the exception hooks) has to tolerate null.
        /// </summary>
        internal IAppSettings AppSettings { get; private set; }
        internal IApplicationLoggingService Logger { get; private set; }
        internal IBimApiService BimApiService { get; private set; }
        internal MessageBoxService MessageBoxService { get; private set; }
        internal PluginUpdateService PluginUpdateService { get; private set; }
        internal ExceptionService ExceptionService { get; private set; }
        internal ICommonProjectDataService CommonProjectDataService { get; private set; }
        internal UIConnectionStateController UiConnectionStateController { get; private set; }
        internal IDataRefreshingService DataRefreshingService { get; private set; }
        internal IProjectChangedService ProjectChangedService { get; private set; }
        public RevitProjectChangeHandler ProjectChangeHandler { get; private set; }
        internal RevitHostApplicationService RevitHostApplicationService { get; private set; }
        internal Analytics Analytics { get; private set; }

        /// <summary>
        /// Pulls each service from the Prism container once, so the rest of the class uses the same
        /// instances the container hands to other code.
        /// </summary>
        private void InitializeDependencies()
        {
            AppSettings = ContainerProvider.Resolve<IAppSettings>();
            // Runs right after AppSettings is resolved, so that feature checks such as the OpenCDE
            // prototype test in OnStartup read initialized settings.
            DevelopmentFeaturesEnabledState.Initialize(AppSettings);
            Logger = ContainerProvider.Resolve<IApplicationLoggingService>();
            BimApiService = ContainerProvider.Resolve<IBimApiService>();
            MessageBoxService = ContainerProvider.Resolve<MessageBoxService>();
            PluginUpdateService = ContainerProvider.Resolve<PluginUpdateService>();
            ExceptionService = ContainerProvider.Resolve<ExceptionService>();
            CommonProjectDataService = ContainerProvider.Resolve<ICommonProjectDataService>();
            UiConnectionStateController = ContainerProvider.Resolve<UIConnectionStateController>();
            DataRefreshingService = ContainerProvider.Resolve<IDataRefreshingService>();
            // The cast ties the plugin to the Revit implementation; if the container maps
            // IHostApplicationService to another type, this throws InvalidCastException and the
            // bootstrap fails.
            RevitHostApplicationService = (RevitHostApplicationService)ContainerProvider.Resolve<IHostApplicationService>();
            Analytics = ContainerProvider.Resolve<Analytics>();
            ProjectChangedService = ContainerProvider.Resolve<IProjectChangedService>();
            // Built directly with the container rather than resolved; its constructor subscribes
            // to connection state changes, which OnShutdown reverses.
            ProjectChangeHandler = new RevitProjectChangeHandler(ContainerProvider);
        }

        /// <summary>
        /// Exposed as a delegate so ExceptionService can be given it as the global handler; each
        /// call forwards to HandleErrorCleanup.
        /// </summary>
        internal Action<Exception> HandleError => (ex) => HandleErrorCleanup(ex);
        /// <summary>
        /// Logs the exception and then disables the ribbon buttons, leaving the user without active
        /// commands after an unexpected failure.
        /// </summary>
        private Action<Exception> HandleErrorCleanup => (ex) => {
            Logger.LogError(ex);
            UiConnectionStateController.EnableRibbonButtons(false);
        };

        /// <summary>
        ///     Provides access to Prism dependency injection container.
        /// </summary>
        public IContainerProvider ContainerProvider { get; private set; }

        /// <summary>
        /// The order matters: exception hooks first, container next, then everything that needs
        /// resolved services.
        /// </summary>
        public CalsaTo() {
            _instance = this;

            var appDomain = AppDomain.CurrentDomain;
            // Hooked before the bootstrapper runs so that exceptions during container setup are
            // still observed; Logger is still null then, which is why the handlers use the
            // null-conditional call.
            appDomain.FirstChanceException += CurrentDomain_FirstChanceException;
            appDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.ThreadException += Application_ThreadException;
            
            InitAndRunBootstrapper();

            // Can only be assigned after InitAndRunBootstrapper, because ExceptionService is
            // resolved there.
            ExceptionService.GlobalHandleError = HandleError;

            // When the message box asks to connect, the stored auth state is reset and the connect
            // ribbon command is triggered programmatically.
            MessageBoxService.OnTryToConnectUser += (o, a) => {
                BimApiService.ResetAuthConnection();

                // Before OnStartup assigns ConnectButton, or if it holds another wrapper type, the
                // pattern does not match and nothing is invoked.
                if (UiConnectionStateController.ConnectButton is RevitButtonWrapper revitButtonWrapper) {
                    revitButtonWrapper.TryInvoke();
                }
            };

            _revitApplicationUiService = ContainerProvider.Resolve<RevitApplicationUiService>();
            // Captures the dispatcher of the thread running the constructor so UI work can later
            // be marshalled back to that thread.
            _revitApplicationUiService.UiThreadDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }

        private void InitAndRunBootstrapper() {
            // The bootstrapper receives the synchronization context of the constructing thread,
            // which may be null if none is installed.
            var bootstrapper = new RevitBootstrapper(System.Threading.SynchronizationContext.Current);
            bootstrapper.Run();
            // ContainerProvider must be set before InitializeDependencies, which resolves every
            // service through it.
            ContainerProvider = bootstrapper.Container;

            InitializeDependencies();
        }

        /// <summary>
        /// Only writes the sender and exception object at verbose level; it does not stop the
        /// process from terminating.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try {
                // Logger is null if this fires before the bootstrapper completes, so the call is
                // skipped rather than throwing inside the handler.
                Logger?.LogVerbose($"{sender}, {e.ExceptionObject}");
            }
            catch (Exception) {
                // NOTE: We don't care to save the errors if logging is failing
            }
        }

        /// <summary>  
        ///     Shut down and clean up the add-in.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application) {
            // This mirrors the subscription made in the handler's constructor, so the handler does not
            // outlive the add-in.
            UiConnectionStateController.ConnectionStateChanged -= ProjectChangeHandler.OnConnectionStateChanged;

            // The event exists only after OnStartup; the null-conditional covers a shutdown
            // without a completed startup.
            _calsaToPaneHideEvent?.Dispose();

            return Result.Succeeded;
        }
        /// <summary>
        /// Registers a second, prototype pane under its own fixed id; it is called only when the
        /// OpenCDE prototype feature is enabled.
        /// </summary>
        private void OpenCdeRegisterProtoPane(UIControlledApplication application) {
            // Initialize a new guid
            var dockablePaneProtoId = new Guid("3df0a886-29f9-4ecc-9c55-74ec651cc8a3");

            // Convert guid to Revit DockablePaneId type
            var dockablePaneId = new DockablePaneId(dockablePaneProtoId);

            // Create new dockable pane
            var pane = new OpenCdeProtoPage();

            // Register new dockable pane with the assigned id
            application.RegisterDockablePane(
                dockablePaneId,
                "OpenCDE proto",
                pane
        );

            // On every view activation the prototype pane is shown again if it exists, so closing
            // it lasts only until the next view switch.
            application.ViewActivated += (sender, args) => {
                if (!DockablePane.PaneExists(dockablePaneId)) {
                    return;
                }

                application.GetDockablePane(dockablePaneId).Show();
            };
        }

        /// <summary>
        ///     Start up and initialize the add-in.
        /// </summary>
        public Result OnStartup(UIControlledApplication application) {
            // Stored so later code in the class can reach the controlled application after startup
            // returns.
            _application = application;
            // The combined string and the numeric VersionNumber are both handed to the host
            // service for use elsewhere.
            var version = BuildRevitApplicationVersionString(application.ControlledApplication);
            RevitHostApplicationService.SetVersion(version, application.ControlledApplication.VersionNumber);
            var applicationVersionMsg = $"Autodesk Revit Application:\n" +
                $"The name of the Revit application: {application.ControlledApplication.VersionName}\n" +
                $"The internal build number of the Autodesk Revit application: {application.ControlledApplication.VersionBuild}\n" +
                $"The language used in the current session of Revit: {application.ControlledApplication.Language}\n";
            Logger.LogInformation(applicationVersionMsg);
            // Sent after the host version is set, so the environment message can include it.
            Analytics.RaiseEnvironmentMessage();

            // View events
            var revitViewer = (RevitViewer)ContainerProvider.Resolve<IViewer>();
            // Routes Revit's view-activating notifications to the resolved viewer, which must be
            // the RevitViewer implementation or the cast throws.
            application.ViewActivating += revitViewer.App_ViewActivating;
            // Completion of Revit's initialization is handled in ApplicationInitialized, which
            // passes the application object to the UI service.
            application.ControlledApplication.ApplicationInitialized += ApplicationInitialized;

            //EVENTS CORE
            var dockablePaneHideEventHanlder = new DockablePaneHideEventHandler(UserDockablePaneId);
            // One external event is shared by ProjectChangeHandler, the pane host provider and
            // Logout; Raise only queues the hide request, and Revit runs the handler later in an
            // API context.
            _calsaToPaneHideEvent = ExternalEvent.Create(dockablePaneHideEventHanlder);
            ProjectChangeHandler.CalsaToPaneHideEvent = _calsaToPaneHideEvent;
            if(DevelopmentFeaturesEnabledState.IsFeatureEnabled(DevelopmentFeatures.OpenCDEProto)) {
                OpenCdeRegisterProtoPane(application);
            }
            

            // The provider is both the content of the main dockable pane and the owner of its
            // region manager.
            _calsaToDockPaneHostProvider = ContainerProvider.Resolve<ICalsaToDockablePaneHostProvider>();

            var paneController = new RevitDockPaneController();
            var controllerRegionManager = new ControllerRegionManager(paneController);

            // The provider is given a controller-backed region manager and a callback that hides
            // the pane through the shared external event.
            _calsaToDockPaneHostProvider.SetParameters(
                controllerRegionManager,
                () => _calsaToPaneHideEvent?.Raise());

            // Revit accepts dockable pane registration during startup, so this has to happen in
            // OnStartup rather than later.
            application.RegisterDockablePane(Instance.UserDockablePaneId, "CalsaTo", _calsaToDockPaneHostProvider);

            // The returned tuple names do not always match the panel a button came from; the
            // assignments below follow the tuple as BuildRibbonTab fills it.
            var createdButtons = BuildRibbonTab(application);
            // ConnectButton is the connect button from the help panel, while RefreshButton is the
            // button created by CreateConnectPanel.
            UiConnectionStateController.ConnectButton = new RevitButtonWrapper(createdButtons.connectDisconnectButton);
            UiConnectionStateController.RefreshButton = new RevitButtonWrapper(createdButtons.createdProjectListStackedButtons.refreshButton);
            UiConnectionStateController.UploadModelButton = new RevitButtonWrapper(createdButtons.uploadModelButton);
            UiConnectionStateController.CalsaToButton = new RevitButtonWrapper(createdButtons.openIssuesButton);
            UiConnectionStateController.CreateIssueButton = new RevitButtonWrapper(createdButtons.newIssueButton);
            UiConnectionStateController.CreateIssueSetButton = new RevitButtonWrapper(createdButtons.newIssueSetButton);
            UiConnectionStateController.Publish3DViewButton = new RevitButtonWrapper(createdButtons.publish3DViewButton);
            UiConnectionStateController.AboutButton = new RevitButtonWrapper(createdButtons.aboutButton);
            // The project name area is a flow panel and the ellipsis button is a raw ribbon
            // button, so they get wrappers for those types instead of RevitButtonWrapper.
            UiConnectionStateController.ProjectNameButton = new RibbonFlowPanelWrapper(createdButtons.createdProjectListStackedButtons.projectNameArea);
            UiConnectionStateController.ProjectEllipsesButton = new AutodeskRibbonButtonWrapper(createdButtons.createdProjectListStackedButtons.projectEllipsesButton);
            UiConnectionStateController.DocumentsApiExportButton = new RevitButtonWrapper(createdButtons.createdProjectListStackedButtons.documentsApiExportButton);
            UiConnectionStateController.DocumentsApiImportButton = new RevitButtonWrapper(createdButtons.createdProjectListStackedButtons.documentsApiImportButton);

            // Icons and tooltips are applied only after every wrapper is assigned, then the ribbon
            // starts in the disconnected state.
            UiConnectionStateController.SetRibbonIconsAndTooltips();
            UiConnectionStateController.ChangeState(false);

            // Runs last, when the controller already holds all buttons it may need to update.
            CommandHelper.CheckManifestSync(UiConnectionStateController, PluginUpdateService);

            return Result.Succeeded;
        }


        /// <summary>
        /// Revit passes the application as the sender; the handler unsubscribes itself so it runs
        /// only once.
        /// </summary>
        private void ApplicationInitialized(object sender, ApplicationInitializedEventArgs e) {
            var uiApplication = (ApplicationServices.Application) sender;
            uiApplication.ApplicationInitialized -= ApplicationInitialized;
            // Gives the UI service the application object once Revit is fully initialized, which
            // is later than OnStartup.
            _revitApplicationUiService.SetApplication(uiApplication);
        }

        /// <summary>
        ///  Occurs when exception is thrown on the main thread inside message consumption loop.
        /// </summary>
        private void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e) {
            // Shows the exception message to the user; if showing it fails, HandleError logs that
            // failure and disables the ribbon.
            ExceptionService.Execute(
                () => MessageBoxDialog.ShowError(e.Exception.Message), 
                HandleError);
        }

        /// <summary>
        ///     Occurs when an exception is thrown in managed code, before any handler is searched for.
        /// </summary>
        private void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e) {
            // Fires for every thrown exception, including ones caught later, so it only logs at
            // verbose level and never rethrows.
            try {
                var operation = $"{nameof(CurrentDomain_FirstChanceException)}. Sender: '{sender}'\nException:\n{e?.Exception}";

                // Logger is null until the bootstrapper has run, and exceptions thrown during
                // bootstrapping reach this handler too.
                Logger?.LogVerbose(operation);
            }
            catch (Exception) {
                // NOTE: We don't care to save the errors if logging is failing
            }
        }

        /// <summary>
        /// Joins the version name, sub-version number and build with separators, giving for example
        /// "&lt;name&gt;; Version: &lt;sub&gt;; Build: &lt;build&gt;".
        /// </summary>
        private string BuildRevitApplicationVersionString(ApplicationServices.ControlledApplication app)
        {
            string version = app.VersionName + "; " +
            $"Version: {app.SubVersionNumber}; " +
            $"Build: {app.VersionBuild}";
            
            return version;
        }

        /// <summary>
        /// Awaits the handler so that its exceptions and cancellation reach the caller instead of
        /// being lost.
        /// </summary>
        public async Task OnUserAuthenticated(long projectId, CancellationToken cancellationToken)
        {
            await ProjectChangeHandler.OnUserAuthenticated(projectId, cancellationToken);
        }

        /// <summary>
        /// Reloads the project list through the project change handler, passing the caller's
        /// cancellation token.
        /// </summary>
        public async Task OnButtonRefreshClick(CancellationToken cancellationToken)
        {
            await ProjectChangeHandler.RefreshProjectListWithCdeData(cancellationToken);
        }

        /// <summary>
        /// Hides the pane, signs the user out, closes the open dialogs and puts the ribbon into the disconnected state.
        /// </summary>
        internal void Logout()
        {
            // The hide is only queued here; the remaining steps run at once, before Revit
            // processes the external event.
            ProjectChangeHandler.CalsaToPaneHideEvent?.Raise();
            BimApiService.LogoutUser();
            ContainerProvider.Resolve<IDesignIssueDialogService>().WindowsForceClose();
            // Other components subscribed to LogoutEvent through the event aggregator react to the
            // sign-out.
            ContainerProvider.Resolve<IEventAggregator>().GetEvent<LogoutEvent>().Publish();
            UiConnectionStateController.ChangeState(false);
        }

        /// <summary>
        /// Returns every ribbon control that UIConnectionStateController needs, grouped into a
        /// nested tuple for the project list row.
        /// </summary>
        private (
            PushButton connectDisconnectButton,
            PushButton uploadModelButton,
            PushButton openIssuesButton,
            PushButton aboutButton,
            PushButton newIssueButton,
            PushButton publish3DViewButton,
            PushButton newIssueSetButton,
            (
                PushButton refreshButton,
                RibbonFlowPanel projectNameArea,
                RibbonButton projectEllipsesButton,
                PushButton documentsApiExportButton,
                PushButton documentsApiImportButton
            ) createdProjectListStackedButtons) BuildRibbonTab(UIControlledApplication application) {
            // Checked before any ribbon work, and the assembly location is taken from the
            // executing assembly, so each PushButtonData points at this plugin's DLL.
            PluginAssemblyLoadContext.CheckAssemblyLoadContext(this);
            var assemblyPath = Assembly.GetExecutingAssembly().Location;
            var assemblyDirectory = System.IO.Path.GetDirectoryName(assemblyPath);

            // The tab must exist before the panels, and CreateProjectList later finds it by this
            // name.
            application.CreateRibbonTab(Common.UI.Properties.Resources.RIBBON_TAB_NAME);

            // The connect panel has to be created first: CreateProjectList places its controls
            // into Panels[0] of the tab, which is assumed to be this panel.
            var connectPanel = CreateConnectPanel(application, assemblyPath, assemblyDirectory);
            var modelPanel = CreateModelPanel(application, assemblyPath, assemblyDirectory);
            var createPanel = CreateCreatePanel(application, assemblyPath, assemblyDirectory);
            var investigatePanel = CreateInvestigatePanel(application, assemblyPath, assemblyDirectory);
            var managePanel = CreateManagePanel(application, assemblyPath, assemblyDirectory);
            var aboutPanel = CreateAboutPanel(application, assemblyPath, assemblyDirectory);
            
            // Maps panel results into the tuple positions; the help panel's connect button fills
            // connectDisconnectButton and the connect panel's button fills refreshButton.
            return (aboutPanel.connectDisconnectButton, modelPanel.uploadModelButton, investigatePanel, aboutPanel.aboutButton, createPanel.createIssueButton, managePanel, createPanel.createIssueSetButton, (connectPanel.connectButton, connectPanel.projectNameArea, connectPanel.projectEllipsesButton, modelPanel.documentsApiExportButton, modelPanel.documentsApiImportButton));
        }

        private (PushButton connectButton, RibbonFlowPanel projectNameArea, RibbonButton projectEllipsesButton) CreateConnectPanel(UIControlledApplication application, string assemblyPath, string assemblyDirectory) {
            var connectPanel = application.CreateRibbonPanel(Common.UI.Properties.Resources.RIBBON_TAB_NAME, Common.UI.Properties.Resources.RIBBON_PANEL_NAME);
            connectPanel.Title = Common.UI.Properties.Resources.RIBBON_CONNECT_SOURCE_TITLE;
            // The project list controls are added to the panel source before the push button below
            // is added through AddItem.
            var ribbonProjectList = CreateProjectList(assemblyDirectory);

            // The same proxy type serves as both the command class and the availability class, so
            // Revit asks it whether the button is enabled.
            var connectDisconnectButtonData = new PushButtonData("butRefresh", Common.UI.Properties.Resources.RIBBON_BUTTON_REFRESH, assemblyPath, typeof(ExternalCommandRefreshLoadProxy).FullName) {
                AvailabilityClassName = typeof(ExternalCommandRefreshLoadProxy).FullName
            };
            // AddItem returns a RibbonItem; the as cast yields null if the item is not a
            // PushButton.
            var connectDisconnectButton = connectPanel.AddItem(connectDisconnectButtonData) as PushButton;

            return (connectDisconnectButton, ribbonProjectList.ribbonFlowPanel, ribbonProjectList.projectEllipsesButton);
        }

        private (PushButton uploadModelButton, PushButton documentsApiExportButton, PushButton documentsApiImportButton) CreateModelPanel(UIControlledApplication application, string assemblyPath, string assemblyDirectory) {
            var modelPanel = application.CreateRibbonPanel(Common.UI.Properties.Resources.RIBBON_TAB_NAME, Common.UI.Properties.Resources.RIBBON_MODELS_PANEL_NAME);

            var publishModelSplitButtonData = new PulldownButtonData("publishModelGroup", Common.UI.Properties.Resources.RIBBON_MODELS_UPLOAD_GROUP_NAME);

            var importDocumentsButtonData = new PushButtonData("docApiImportButton", Common.UI.Properties.Resources.RIBBON_DOCUMENTS_API_IMPORT_BUTTON_NAME, assemblyPath, typeof(ExternalCommandDocumentsApiImportLoadProxy).FullName);

            // Revit returns stacked items in the order passed, so index 0 is the pulldown and
            // index 1 the import button.
            var stackedButtons = modelPanel.AddStackedItems(publishModelSplitButtonData, importDocumentsButtonData);
            var publishModelSplitButton = (PulldownButton)stackedButtons[0];

            // Named as publishing but holds the documents import button, which is returned in the
            // third tuple position.
            var publishDocumentsButton = (PushButton)stackedButtons[1];
            publishDocumentsButton.AvailabilityClassName = typeof(ExternalCommandDocumentsApiImportLoadProxy).FullName;

            // Images are set on the pulldown itself; the push buttons added below get no image
            // here.
            publishModelSplitButton.LargeImage = UIConnectionStateController.GetRibbonImageAsBitmapSource("publish_model_group_24x24.png");
            publishModelSplitButton.Image = UIConnectionStateController.GetRibbonImageAsBitmapSource("publish_model_group_16x16.png");

            var docApiExportButtonData = new PushButtonData("docApiExportButton", Common.UI.Properties.Resources.RIBBON_DOCUMENTS_API_EXPORT_BUTTON_NAME_FOR_REVIT, assemblyPath, typeof(ExternalCommandDocumentsApiExportLoadProxy).FullName);
            // The pulldown holds the export command and the model upload command, in that order.
            var documentsApiExportButton = publishModelSplitButton.AddPushButton(docApiExportButtonData);
            documentsApiExportButton.AvailabilityClassName = typeof(ExternalCommandDocumentsApiExportLoadProxy).FullName;

            var uploadModelButtonData = new PushButtonData("uploadToCalvarixModelStackButton", Common.UI.Properties.Resources.RIBBON_UPLOAD_MODEL_BUTTON_NAME, assemblyPath, typeof(ExternalCommandPublishToCalvarixLoadProxy).FullName);
            var publishDesignModelButton = publishModelSplitButton.AddPushButton(uploadModelButtonData);
            publishDesignModelButton.AvailabilityClassName = typeof(ExternalCommandPublishToCalvarixLoadProxy).FullName;

            // The upload button comes first because the tuple maps it to UploadModelButton in
            // OnStartup.
            return (publishDesignModelButton, documentsApiExportButton, publishDocumentsButton);
        }

        /// <summary>
        /// Adds the new issue and new issue set buttons, each enabled through its own proxy
        /// availability class.
        /// </summary>
        private (PushButton createIssueButton, PushButton createIssueSetButton) CreateCreatePanel(UIControlledApplication application, string assemblyPath, string assemblyDirectory) {
            var createPanel = application.CreateRibbonPanel(Common.UI.Properties.Resources.RIBBON_TAB_NAME, Common.UI.Properties.Resources.RIBBON_CREATE_PANEL_NAME);

            var createIssueButtonData = new PushButtonData("butNewIssue", Common.UI.Properties.Resources.RIBBON_BUTTON_NEW_ISSUE, assemblyPath, typeof(ExternalCommandNewIssueLoadProxy).FullName);
            var createIssueButton = createPanel.AddItem(createIssueButtonData) as PushButton;
            createIssueButton.AvailabilityClassName = typeof(ExternalCommandNewIssueLoadProxy).FullName;

            var createIssueSetButtonData = new PushButtonData("butNewIssueSet", Common.UI.Properties.Resources.RIBBON_BUTTON_NEW_ISSUE_SET, assemblyPath, typeof(ExternalCommandNewIssueSetLoadProxy).FullName);
            var createIssueSetButton = createPanel.AddItem(createIssueSetButtonData) as PushButton;
            createIssueSetButton.AvailabilityClassName = typeof(ExternalCommandNewIssueSetLoadProxy).FullName;

            return (createIssueButton, createIssueSetButton);
        }

        /// <summary>
        /// Builds the manage panel with the single publish-3D-view button, which is returned alone
        /// rather than as a tuple.
        /// </summary>
        private PushButton CreateManagePanel(UIControlledApplication application, string assemblyPath, string assemblyDirectory) {
            var managePanel = application.CreateRibbonPanel(Common.UI.Properties.Resources.RIBBON_TAB_NAME, Common.UI.Properties.Resources.RIBBON_MANAGE_PANEL_NAME);

            var publish3DViewButtonData = new PushButtonData("butPublish3DView", Common.UI.Properties.Resources.RIBBON_BUTTON_PUBLISH_3D_VIEW, assemblyPath, typeof(ExternalCommandPublish3DViewLoadProxy).FullName);
            var publish3DViewButton = managePanel.AddItem(publish3DViewButtonData) as PushButton;
            publish3DViewButton.AvailabilityClassName = typeof(ExternalCommandPublish3DViewLoadProxy).FullName;

            return publish3DViewButton;
        }

        /// <summary>
        /// Uses a resource string as the internal button name, unlike the other panels, which use
        /// fixed name literals.
        /// </summary>
        private PushButton CreateInvestigatePanel(UIControlledApplication application, string assemblyPath, string assemblyDirectory) {
            var investigatePanel = application.CreateRibbonPanel(Common.UI.Properties.Resources.RIBBON_TAB_NAME, Common.UI.Properties.Resources.RIBBON_VIEW_ISSUE_SOURCE_TITLE);

            var openIssuesButtonData = new PushButtonData(Common.UI.Properties.Resources.RIBBON_CALSATO_BUTTON_NAME, Common.UI.Properties.Resources.RIBBON_VIEW_EDIT_ISSUES, assemblyPath, typeof(ExternalCommandCalsaToLoadProxy).FullName);
            var openIssuesButton = investigatePanel.AddItem(openIssuesButtonData) as PushButton;
            openIssuesButton.AvailabilityClassName = typeof(ExternalCommandCalsaToLoadProxy).FullName;
            return openIssuesButton;
        }

        /// <summary>
        /// Builds the help panel; its connect/disconnect button is the one assigned to
        /// ConnectButton in OnStartup.
        /// </summary>
        private (PushButton connectDisconnectButton, PushButton aboutButton) CreateAboutPanel(UIControlledApplication application, string assemblyPath, string assemblyDirectory) {
            var helpPanel = application.CreateRibbonPanel(Common.UI.Properties.Resources.RIBBON_TAB_NAME, Common.UI.Properties.Resources.RIBBON_HELP_SOURCE_TITLE);

            var connectDisconnectButtonData = new PushButtonData("butConnectDisconnect", Common.UI.Properties.Resources.RIBBON_CONNECT_BUTTON_NAME, assemblyPath, typeof(ExternalCommandConnectLoadProxy).FullName);
            var connectDisconnectButton = helpPanel.AddItem(connectDisconnectButtonData) as PushButton;
            connectDisconnectButton.AvailabilityClassName = typeof(ExternalCommandConnectLoadProxy).FullName;

            var aboutButtonData = new PushButtonData("butAbout", Common.UI.Properties.Resources.RIBBON_ABOUT_BUTTON_NAME, assemblyPath, typeof(ExternalCommandAboutLoadProxy).FullName);
            var aboutButton = helpPanel.AddItem(aboutButtonData) as PushButton;
            aboutButton.ItemText = Common.UI.Properties.Resources.RIBBON_ABOUT_BUTTON_DISPLAY_TEXT;
            // The image path is resolved against the assembly directory, so the image file must
            // ship in that relative folder next to the DLL.
            aboutButton.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(System.IO.Path.Combine(assemblyDirectory, "Images\\Ribbon\\update-available_24x24.png")));
            aboutButton.AvailabilityClassName = typeof(ExternalCommandAboutLoadProxy).FullName;

            return (connectDisconnectButton, aboutButton);
        }

        /// <summary>
        /// Reads the tab through the lower-level ComponentManager ribbon, which allows raw controls
        /// that the Revit UI API cannot create.
        /// </summary>
        private RibbonTab GetPluginRibbonTab() {
            // First throws InvalidOperationException if no tab id contains the tab name, so this
            // must run after CreateRibbonTab.
            var viewModelsTab = ComponentManager.Ribbon.Tabs.First(t => t.Id.Contains(Common.UI.Properties.Resources.RIBBON_TAB_NAME));
            return viewModelsTab;
        }

        private (RibbonFlowPanel ribbonFlowPanel, RibbonButton projectEllipsesButton) CreateProjectList(string assemblyDirectory) {
            var ribbon = ComponentManager.Ribbon;

            var pluginRibbonTab = GetPluginRibbonTab();
            // Uses the first panel of the tab, which relies on CreateConnectPanel having created
            // its panel before any other.
            var panel = pluginRibbonTab.Panels[0];
            var projectListElements = CreateRibbonProjectListControl(panel.Source, assemblyDirectory);

            return (projectListElements.ribbonFlowPanel, projectListElements.projectEllipsesButton);
        }

        /// <summary>
        /// Builds four flow panel rows: spacer, project title with read-only text box, empty label
        /// with the project list launcher button, and another spacer.
        /// </summary>
        private (RibbonFlowPanel ribbonFlowPanel, RibbonButton projectEllipsesButton) CreateRibbonProjectListControl(RibbonPanelSource panelSource, string assemblyDirectory) {
            var refreshButtonContainerFlowPanel = new RibbonFlowPanel();
            var refreshButtonContainerRowElements = refreshButtonContainerFlowPanel.Items;
            var refreshButtonContainerEmptyLabel = new RibbonLabel();
            // A 15-unit empty label acts as a horizontal spacer in the row.
            refreshButtonContainerEmptyLabel.Width = 15;
            refreshButtonContainerRowElements.Add(refreshButtonContainerEmptyLabel);

            var projectTitleRowFlowPanel = new RibbonFlowPanel();
            var projectTitleRowElements = projectTitleRowFlowPanel.Items;
            var projectTitleLabel = new RibbonLabel();
            projectTitleLabel.Text = Common.UI.Properties.Resources.PROJECT_CHOOSER_TITLE;
            projectTitleRowElements.Add(projectTitleLabel);

            // The text box starts disabled and shows the choose-project prompt until a project is
            // selected.
            var projectNameLabel = new RibbonTextBox() {
                Id = "cbProjectList",
                IsEnabled = false,
                TextValue = Common.UI.Properties.Resources.PROJECT_CHOOSER_CHOOSE_PROJECT,
                InvokesCommand = true,
            };
            projectTitleRowElements.Add(projectNameLabel);

            var projectChangeButtonFlowPanel = new RibbonFlowPanel();
            var projectChangeButtonRowElements = projectChangeButtonFlowPanel.Items;
            var projectNameEmptyLabel = new RibbonLabel();
            projectNameEmptyLabel.Text = "";
            projectChangeButtonRowElements.Add(projectNameEmptyLabel);

            var launchProjectListButton = new RibbonButton();
            // Clicking the button runs ExternalCommandLaunchProjectList as its command handler,
            // outside Revit's PushButton command mechanism.
            launchProjectListButton.CommandHandler = new ExternalCommandLaunchProjectList();

            projectChangeButtonRowElements.Add(launchProjectListButton);

            var refreshProjectsFlowPanel = new RibbonFlowPanel();
            var refreshProjectsRowElements = refreshProjectsFlowPanel.Items;

            var refreshButtonEmptyLabel = new RibbonLabel();
            refreshButtonEmptyLabel.Width = 15;
            refreshProjectsRowElements.Add(refreshButtonEmptyLabel);

            // Rows are appended in the order they should appear in the panel.
            panelSource.Items.Add(refreshButtonContainerFlowPanel);
            panelSource.Items.Add(projectTitleRowFlowPanel);
            panelSource.Items.Add(projectChangeButtonFlowPanel);
            panelSource.Items.Add(refreshProjectsFlowPanel);

            // Returns the title row flow panel, wrapped as ProjectNameButton in OnStartup, and the
            // launcher button, wrapped as ProjectEllipsesButton.
            return (projectTitleRowFlowPanel, launchProjectListButton);
        }
    }
}
