using Autodesk.Navisworks.Api.Plugins;
using CalsaTo.Integrations.Navisworks.Plugin.DockPanePlugins.Base;
using CalsaTo.Integrations.Navisworks.UI.Controls.PublishClashes;


namespace CalsaTo.Integrations.Navisworks.Plugin.DockPanePlugins
{
	/// <summary>
	///  Base plugin for CalsaTo module
	/// </summary>
	[Plugin("PublishClashDockPanePlugin", "ACX")]
	[Strings("PublishClashDockPanePlugin.name")]
	[DockPanePlugin(351, 200, AutoScroll = true, FixedSize = false)]
	public class CalsaToDockPanePublishPlugin : WinFormsDockPanePlugin<PublishClashesControl>
	{
	}
}
