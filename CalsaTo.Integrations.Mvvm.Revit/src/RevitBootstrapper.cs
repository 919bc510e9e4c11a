/*
 * Extends the shared bootstrapper with Revit-specific registrations in a Prism container. The
 * shared registrations run first, then this override adds host, viewer, viewpoint,
 * connection-state, dockable-pane and model-provider services. It also adds one dialog view under
 * a name, and one UI service instance under two types.
 */
using System.Threading;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.UI;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Common.UI.IssuesFromViewpoints.Views;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;
using CalsaTo.Integrations.Mvvm.Revit.ModelsAssociation.Services;
using CalsaTo.Integrations.Mvvm.Revit.Providers;
using CalsaTo.Integrations.Registration;
using CalsaTo.Integrations.Revit.UI;
using CalsaTo.Integrations.Revit.UI.ExternalEventHandlers;
using CalsaTo.Integrations.Revit.UI.ModelStack;
using CalsaTo.Integrations.Revit.UI.Services;
using Prism.Events;
using Prism.Ioc;

namespace CalsaTo.Integrations.Mvvm.Revit;

/// <summary>
/// The UI synchronization context goes straight to the base bootstrapper unchanged.
/// </summary>
public class RevitBootstrapper(SynchronizationContext uiSynchronizationContext) : Bootstrapper(uiSynchronizationContext)
{
    protected override void RegisterRequiredTypes(IContainerRegistry containerRegistry)
    {
        // Runs the shared registrations before the Revit ones, so the Revit mappings are added
        // last.
        base.RegisterRequiredTypes(containerRegistry);
        
        containerRegistry.RegisterSingleton<IHostApplicationService, RevitHostApplicationService>();

        // The dialog the "Publish 3D view" button opens, under the name it uses.
        containerRegistry.Register(typeof(object), typeof(IssuesFromViewpointsView), nameof(IssuesFromViewpointsView));

        // One Revit UI service for the plug-in and the shared UI code; the plug-in gives it the application.
        var applicationUiService = new RevitApplicationUiService();
        // The same instance goes under both the concrete and the abstract type, so resolving
        // either one yields one shared object.
        containerRegistry.RegisterInstance(typeof(RevitApplicationUiService), applicationUiService);
        containerRegistry.RegisterInstance(typeof(AbstractApplicationUiService), applicationUiService);
        // Singletons: each service type resolves to one shared instance for the container's
        // lifetime.
        containerRegistry.RegisterSingleton<IViewer, RevitViewer>();
        containerRegistry.RegisterSingleton<ISavedViewpoint, SavedViewpoints>();
        containerRegistry.RegisterSingleton<ISavedViewpointService, SavedViewpointService>();
        // Registered under its own concrete type, so consumers resolve the class directly.
        containerRegistry.RegisterSingleton<UIConnectionStateController, UIConnectionStateController>();
        containerRegistry.RegisterSingleton<ICalsaToDockablePaneHostProvider, CalsaToDockablePaneHostProvider>();
        containerRegistry.RegisterSingleton<IModelsProvider, RevitModelsProvider>();
    }
}
