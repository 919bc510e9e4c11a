using System.Windows.Forms;
using CalsaTo.Integrations.WinFormsIntegration.Extensions;

namespace CalsaTo.Integrations.Navisworks.Plugin.DockPanePlugins.Base
{
	/// <summary>
	///  This is base class for all navisworks plugins, which use WinForms controls and are initialized through shell
	/// </summary>
	public abstract class WinFormsDockPanePlugin<TPaneControl> : ShellBasedDockPanePlugin where TPaneControl : Control
	{
		protected sealed override void RequestNavigation()
		{
			// The region manager is null until the pane control is created, so navigation before
			// that does nothing.
			RegionManager?.RequestNavigateWinForms(nameof(Constants.CalsaToShellViewRegions.ShellContent), typeof(TPaneControl));
		}
	}
}
