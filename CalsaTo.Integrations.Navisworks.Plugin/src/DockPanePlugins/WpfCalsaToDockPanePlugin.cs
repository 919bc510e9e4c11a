using Autodesk.Navisworks.Api.Plugins;
using CalsaTo.Integrations.Mvvm.Issues.Views;
using CalsaTo.Integrations.Navisworks.Plugin.DockPanePlugins.Base;

namespace CalsaTo.Integrations.Navisworks.Plugin.DockPanePlugins
{
	/// <summary>
	///  Base plugin for CalsaTo module
	/// </summary>
	[Plugin("WpfCalsaToDockPanePlugin", "ACX")]
	[Strings("WpfCalsaToDockPanePlugin.name")]
	[DockPanePlugin(500, 500, AutoScroll = false, FixedSize = false, MinimumWidth = 474, MinimumHeight = 400)]
	public class WpfCalsaToDockPanePlugin : WpfDockPanePlugin<IssuesListView>
	{
	}
}
