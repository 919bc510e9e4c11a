/*
 * Fills the WinFormHost view after navigation. It finds the region's IWinFormHost view, reads the
 * control type from the navigation parameters, resolves an instance from the container and passes
 * it to the host. The container creates the control, so that type must be resolvable there.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CalsaTo.Integrations.Mvvm.ViewModels;

using CalsaTo.Integrations.WinFormsIntegration.Extensions;
using CalsaTo.Integrations.WinFormsIntegration.Views;

using Prism.Ioc;
using Prism.Regions;

namespace CalsaTo.Integrations.WinFormsIntegration.ViewModels
{
    /// <summary>
    /// KeepAlive = false makes Prism remove this view from the region when navigation moves away.
    /// </summary>
    [RegionMemberLifetime(KeepAlive = false)]
    public class WinFormHostViewModel : NavigationAwareViewModel
    {
        private readonly IContainerProvider _containerProvider;

        public WinFormHostViewModel(IContainerProvider containerProvider)
            : base(false)
        {
            _containerProvider = containerProvider ?? throw new ArgumentNullException(nameof(containerProvider));
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            var winFormHost = navigationContext.NavigationService.Region.Views.FirstOrDefault(x => x is IWinFormHost) as IWinFormHost;

            if (winFormHost != null)
            {
                var controlType = navigationContext.GetControlType();
                var control = _containerProvider.Resolve(controlType) as Control;
                winFormHost.SetChild(control);
            }
        }
    }
}
