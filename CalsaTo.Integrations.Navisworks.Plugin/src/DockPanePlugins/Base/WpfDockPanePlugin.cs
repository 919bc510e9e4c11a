using System.Windows;
using Prism.Regions;
using CalsaTo.Integrations.Mvvm.Prism.Regions.Constants;

namespace CalsaTo.Integrations.Navisworks.Plugin.DockPanePlugins.Base
{
	/// <summary>
	///  This is base class for all navisworks plugins, which use WPF controls and are initialized through shell
	/// </summary>
	public abstract class WpfDockPanePlugin<TPaneControl> : ShellBasedDockPanePlugin where TPaneControl : UIElement
	{
		protected sealed override void RequestNavigation()
		{
			if (RegionManager == null)
			{
				return;
			}

			// The pane itself is passed as a navigation parameter so that the view can call back
			// into it, for example to set the title.
			var navigationParameters = new NavigationParameters
			{
				{ ShellRegionNavigationParameters.DockPaneController, this }
			};

			// The view is located by its type name, so the view must be registered under that
			// exact name.
			RegionManager.RequestNavigate(nameof(Constants.CalsaToShellViewRegions.ShellContent), typeof(TPaneControl).Name, navigationParameters);
		}
	}
}
