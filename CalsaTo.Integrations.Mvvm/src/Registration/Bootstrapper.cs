/*
 * Fills the Prism DryIoc container in one pass: the base registers Prism's own types first, then
 * come the optional UI context, the services, the dialog window, the region adapters and finally
 * the named views. Services built by Made.Of factories look up their dependencies only when first
 * resolved, so the host can register those after this method. OnInitialized then hands the
 * finished container to ControllerRegionManager, which must not be created before that.
 */
using System.Threading;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Configuration;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Dialogs;
using CalsaTo.Integrations.Mvvm.Issues.Collections;
using CalsaTo.Integrations.Mvvm.Issues.Services;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels;
using CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails.EventLog;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;
using CalsaTo.Integrations.Mvvm.Prism.Adapters;
using CalsaTo.Integrations.Mvvm.Prism.Regions;
using CalsaTo.Integrations.Mvvm.Services;
using DryIoc;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Registration;

/// <summary>
/// The container set-up every host shares: the services, the region adapters and the dialog
/// window. The host's bootstrapper adds what only it has, such as its IHostApplicationService and
/// IViewer, which the services here are given when they are first resolved.
/// </summary>
public abstract class Bootstrapper : PrismBootstrapper
{
    /// <summary>
    /// May be null; then no SynchronizationContext is put in the container.
    /// </summary>
    private readonly SynchronizationContext _uiSynchronizationContext;

    protected Bootstrapper(SynchronizationContext uiSynchronizationContext)
    {
        _uiSynchronizationContext = uiSynchronizationContext;
    }

    protected override void RegisterRequiredTypes(IContainerRegistry containerRegistry)
    {
        base.RegisterRequiredTypes(containerRegistry);

        // The DryIoc container under the Prism registry, used for the Made.Of factory
        // registrations below.
        var container = containerRegistry.GetContainer();
        if (_uiSynchronizationContext != null)
        {
            // Registered as an instance, so every resolve hands out this one captured context.
            containerRegistry.RegisterInstance(typeof(SynchronizationContext), _uiSynchronizationContext);
        }

        // Common
        containerRegistry.RegisterSingleton<IExeConfigurationFileMapProvider, ExeConfigurationFileMapProvider>();
        containerRegistry.RegisterSingleton<IAppSettings, AppSettings>();
        // The lambda calls container.Resolve, so AppSettings and the host's
        // IHostApplicationService are looked up when the logging service is first needed, not now;
        // Reuse.Singleton keeps the one created object.
        container.RegisterMany(Made.Of(() => LoggingConfiguration.CreateLoggingService(
            (IAppSettings)container.Resolve(typeof(IAppSettings), null),
            (IHostApplicationService)container.Resolve(typeof(IHostApplicationService), null))), Reuse.Singleton);
        containerRegistry.RegisterSingleton<ExceptionService, ExceptionService>();
        containerRegistry.RegisterSingleton<ErrorHandingService, ErrorHandingService>();
        containerRegistry.RegisterSingleton<IBimApiService, BimApiService>();
        container.RegisterMany(Made.Of(() => new BimServerInfoService((IBimApiService)container.Resolve(typeof(IBimApiService), null))), Reuse.Singleton);
        containerRegistry.RegisterSingleton<ICommonProjectDataService, CommonProjectDataService>();
        containerRegistry.RegisterSingleton<IPermissionService, PermissionService>();
        containerRegistry.RegisterSingleton<LegacyFeatureEnabledService, LegacyFeatureEnabledService>();
        containerRegistry.RegisterSingleton<PluginUpdateService, PluginUpdateService>();
        containerRegistry.RegisterSingleton<MessageBoxService, MessageBoxService>();
        containerRegistry.RegisterSingleton<IProcessService, ProcessService>();
        containerRegistry.RegisterSingleton<Analytics, Analytics>();
        containerRegistry.RegisterSingleton<IssueService, IssueService>();
        containerRegistry.RegisterSingleton<ViewpointService, ViewpointService>();

        // Dialogs: a new window for every dialog
        containerRegistry.RegisterSingleton<IDesignIssueDialogService, CalsaToDialogService>();
        // Registered without Singleton, unlike the services around it, so each resolve builds a
        // fresh DialogWindow.
        containerRegistry.Register(typeof(IDialogWindow), typeof(DialogWindow));

        // Regions
        containerRegistry.RegisterSingleton<StackPanelRegionAdapter, StackPanelRegionAdapter>();
        // One shared adapter; IssueNavigationView is given this instance and uses it to add the
        // IssueDetails region.
        containerRegistry.RegisterSingleton<TabControlRegionAdapter, TabControlRegionAdapter>();

        // Mvvm services
        containerRegistry.RegisterSingleton<IDataRefreshingService, DataRefreshingService>();
        containerRegistry.RegisterSingleton<IProjectChangedService, ProjectChangedNotificationService>();
        // IViewer comes from the host and is resolved only when ViewerService is first needed.
        container.RegisterMany(Made.Of(() => new ViewerService((IViewer)container.Resolve(typeof(IViewer), null))), Reuse.Singleton);
        containerRegistry.RegisterSingleton<ViewpointPreviewService, ViewpointPreviewService>();

        // Issues
        containerRegistry.RegisterSingleton<IIssuesListFilterService, IssuesListFilterService>();
        containerRegistry.RegisterSingleton<IssuesDataSource, IssuesDataSource>();
        containerRegistry.RegisterSingleton<IIssuesSourceProvider, IssuesSourceProvider>();
        // Every IssuesListView resolved gets this same view model and sets itself as its
        // ScrollController, so the last view built is the one it scrolls.
        containerRegistry.RegisterSingleton<IssuesListViewModel, IssuesListViewModel>();
        containerRegistry.RegisterSingleton<IEventLogTextBuilder, EventLogTextBuilder>();

        // Models association; the host registers its IModelsProvider
        containerRegistry.RegisterSingleton<IModelsMappingStorage, ModelsMappingStorage>();
        // ModelsMappingStorage works out its file path and creates the folder in its constructor,
        // so as a singleton this happens once, on first resolve.
        containerRegistry.RegisterSingleton<IModelsMappingService, ModelsMappingService>();
        containerRegistry.RegisterSingleton<IModelsSynchronizationService, ModelsSynchronizationService>();
        containerRegistry.RegisterSingleton<IModelsAssociationService, ModelsAssociationService>();
        containerRegistry.RegisterSingleton<IModelsAssociationStateValuesProvider, ModelsAssociationStateValuesProvider>();

        // Views come last; resolving one later also resolves the singletons above for its
        // constructor.
        ViewRegistrations.RegisterViews(containerRegistry);
    }

    /// <summary>
    /// From here on the region managers of the dock panes resolve their views from this container.
    /// </summary>
    protected override void OnInitialized()
    {
        // ContainerProvider is static and shared by every ControllerRegionManager, whose
        // constructor hands it to the RegionManager base; one built before this assignment gets
        // null.
        base.OnInitialized();
        ControllerRegionManager.ContainerProvider = Container;
    }
}
