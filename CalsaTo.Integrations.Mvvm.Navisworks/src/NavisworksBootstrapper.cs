/*
 * Fills the dependency container for the Navisworks host. The base bootstrapper's shared
 * registrations go in first. This host's dialogs, the WinForms navigation view and the Navisworks
 * implementations of shared services are added after them. Most services are singletons. The host
 * application service and the viewer are built from DryIoc factory expressions so they can receive
 * arguments: a version string read from Application.Version, and logging and analytics services
 * taken from the container.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ApplicationParts;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Common.UI.IssuesFromViewpoints.Views;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;
using CalsaTo.Integrations.Mvvm.Navisworks.ModelsAssociation.Dialogs.Views;
using CalsaTo.Integrations.Mvvm.Navisworks.ModelsAssociation.Services;
using CalsaTo.Integrations.Mvvm.Navisworks.Providers;
using CalsaTo.Integrations.Navisworks.UI;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using CalsaTo.Integrations.Navisworks.UI.Controls.PublishClashes;
using CalsaTo.Integrations.Navisworks.UI.Services;
using CalsaTo.Integrations.Registration;
using CalsaTo.Integrations.WinFormsIntegration.ViewModels;
using CalsaTo.Integrations.WinFormsIntegration.Views;
using DryIoc;
using Prism.DryIoc;
using Prism.Ioc;
using System.Threading;

namespace CalsaTo.Integrations.Mvvm.Navisworks
{
    public class NavisworksBootstrapper : Bootstrapper
    {
        public NavisworksBootstrapper(SynchronizationContext uiSynchronizationContext)
            : base(uiSynchronizationContext)
        { }

        protected override void RegisterRequiredTypes(global::Prism.Ioc.IContainerRegistry containerRegistry)
        {
            // Runs the shared registrations first, so the host-specific ones below are added on
            // top of them.
            base.RegisterRequiredTypes(containerRegistry);

            // The dialogs only this host opens, under the names its ribbon and dialogs use.
            containerRegistry.Register(typeof(object), typeof(ModelsAssociationView), nameof(ModelsAssociationView));
            // Registering as object under the view's name is the form Prism's name-based dialog
            // and view lookup resolves.
            containerRegistry.Register(typeof(object), typeof(MappingsConfirmationView), nameof(MappingsConfirmationView));
            containerRegistry.Register(typeof(object), typeof(IssuesFromViewpointsView), nameof(IssuesFromViewpointsView));
            // The view the WinForms panes navigate to; its view model puts the pane's control into it.
            containerRegistry.RegisterForNavigation<WinFormHost, WinFormHostViewModel>();

            // The version is read once, while the container is being set up. The captured string
            // is then reused for the singleton.
            var buildNavisworksApplicationVersionString = BuildNavisworksApplicationVersionString(Application.Version);

            //  Register singleton instance of NavisworksHostApplicationService.
            //  We can pass application version during NavisworksHostApplicationService instantiation.
            containerRegistry.GetContainer().RegisterMany<NavisworksHostApplicationService>(Made.Of(
                () => new NavisworksHostApplicationService(buildNavisworksApplicationVersionString)), Reuse.Singleton);

            // The host's own services; the viewer, the publish pane and the ribbon controller are
            // single instances, because they keep state between calls.
            var container = containerRegistry.GetContainer();
            // The viewer's constructor gets the logging and analytics services from this same
            // container. RegisterMany exposes the single viewer instance under the service types
            // it implements.
            container.RegisterMany(Made.Of(() => new NavisworksViewer(
                (IApplicationLoggingService)container.Resolve(typeof(IApplicationLoggingService), null),
                (Analytics)container.Resolve(typeof(Analytics), null))), Reuse.Singleton);
            containerRegistry.RegisterSingleton<AbstractApplicationUiService, NavisworksApplicationUiService>();
            // Model association resolves IModelsProvider to the Navisworks tree-walking provider.
            containerRegistry.RegisterSingleton<IModelsProvider, NavisworksModelsProvider>();
            containerRegistry.RegisterSingleton<IDockablePaneHostProvider, DockablePaneHostProvider>();
            containerRegistry.RegisterSingleton<ISavedViewpoint, SavedViewpoints>();
            containerRegistry.RegisterSingleton<ISavedViewpointService, SavedViewpointService>();
            containerRegistry.RegisterSingleton<IWorkloadService, WorkloadService>();
            containerRegistry.RegisterSingleton<IClashReporter, ClashReporter>();
            containerRegistry.RegisterSingleton<IPublishClashService, PublishClashService>();
            // The concrete control type is registered as itself, so every resolution returns the
            // same pane control.
            containerRegistry.RegisterSingleton<PublishClashesControl, PublishClashesControl>();
            containerRegistry.RegisterSingleton<UIConnectionStateController, UIConnectionStateController>();
            containerRegistry.RegisterSingleton<UpdateRequiredMessageService, UpdateRequiredMessageService>();
        }

        /// <summary>
        /// With RuntimeMajor 1, RuntimeMinor 2, ApiMajor 3, ApiMinor 4 and Build 5, this yields
        /// "&lt;product&gt;, Runtime:1.2, Api: 3.4, Build:5". There is a space after "Api:" but
        /// none after "Runtime:" or "Build:".
        /// </summary>
        private string BuildNavisworksApplicationVersionString(ApplicationVersion applicationVersion)
        {
            var versionString = $"{applicationVersion.RuntimeProductName}, Runtime:{applicationVersion.RuntimeMajor}.{applicationVersion.RuntimeMinor}, Api: {applicationVersion.ApiMajor}.{applicationVersion.ApiMinor}, Build:{applicationVersion.Build}";

            return versionString;
        }
    }
}
