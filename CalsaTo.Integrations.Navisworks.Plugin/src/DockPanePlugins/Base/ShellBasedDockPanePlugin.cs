/*
 * Base for dock panes whose content is hosted in a shell. The constructor finds the ribbon command
 * handler plugin and resolves services from its container. CreateControlPane sets the initial
 * visibility, builds the host control with a region manager and has the subclass navigate once the
 * shell has loaded. DestroyControlPane disposes the pane. Visibility starts from whether the
 * plugin is enabled and the user is authenticated, and is reset to hidden when the GUI is being
 * destroyed.
 */
using System;
using System.Windows.Forms;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Mvvm;
using CalsaTo.Integrations.Mvvm.Navisworks.Providers;
using CalsaTo.Integrations.Mvvm.Prism.Regions;
using Prism.Ioc;
using Application = Autodesk.Navisworks.Api.Application;

namespace CalsaTo.Integrations.Navisworks.Plugin.DockPanePlugins.Base
{
	/// <summary>
	///  This is base class for all navisworks plugins initialized through shell
	/// </summary>
	public abstract class ShellBasedDockPanePlugin : DockPanePlugin, IDockPaneController
	{
		private readonly IBimApiService _bimApiService;
		private readonly PluginRecord _pluginRecord;
		private readonly IDockablePaneHostProvider _dockablePaneHostProvider;

		private Control _paneControl;

		protected IControllerRegionManager RegionManager { get; set; }

		protected ShellBasedDockPanePlugin()
		{
			_pluginRecord = Application.Plugins.FindPlugin(Constants.PluginConstants.CalsaToPluginId);

			// Uses the already loaded handler instance if there is one, otherwise loads it,
			// because its container provider supplies the services resolved below.
			var handler = (CalsaToRibbonCommandHandler)_pluginRecord.LoadedPlugin ?? (CalsaToRibbonCommandHandler)_pluginRecord.TryLoadPlugin();

			_bimApiService = handler.ContainerProvider.Resolve<IBimApiService>();
			_dockablePaneHostProvider = handler.ContainerProvider.Resolve<IDockablePaneHostProvider>();
		}

		public sealed override Control CreateControlPane()
		{
			// Subscribed here and removed in DestroyControlPane, so the subscription lasts as long
			// as the pane does.
			Application.GuiDestroying += ApplicationGuiDestroying;

			// Init visibility
			Visible = GetIsPluginAvailable();

			RegionManager = new ControllerRegionManager(this);

			_paneControl = _dockablePaneHostProvider.CreateHostControl(RegionManager, OnShellLoaded);

			return _paneControl;
		}

		public sealed override void DestroyControlPane(Control pane)
		{
			Application.GuiDestroying -= ApplicationGuiDestroying;

			pane.Dispose();
			_paneControl = null;
		}

		public void SetTitle(string title)
		{
			// The dock window is looked for two parents above the pane control; the title is set
			// only when that ancestor is the Navisworks dock window type, and otherwise the call
			// does nothing.
			var shellControl = _paneControl?.Parent?.Parent;
			var controlFullType = shellControl?.GetType().FullName;

			if (shellControl != null && controlFullType == "Autodesk.Navisworks.Gui.ToolkitWrappers.NWDockWindow")
			{
				shellControl.Text = title;
			}
		}

		private bool GetIsPluginAvailable()
		{
			return _pluginRecord.IsEnabled && _bimApiService.UserHasAuthenticated;
		}

		private void OnShellLoaded()
		{
			RequestNavigation();
		}

		private void ApplicationGuiDestroying(object sender, EventArgs e)
		{
			// Update visibility to visible = false, to change the checkbox state next time when it will be shown
			Visible = false;
		}

		protected abstract void RequestNavigation();
	}
}
