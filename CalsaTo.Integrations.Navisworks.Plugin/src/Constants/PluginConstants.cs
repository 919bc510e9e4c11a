namespace CalsaTo.Integrations.Navisworks.Plugin.Constants
{
	public static class PluginConstants
	{
		/// <summary>
		/// This must match the developer id given in the Plugin attributes, because plugin lookup
		/// uses it.
		/// </summary>
		public const string CalvarixDeveloperId = "ACX";
		/// <summary>
		/// When updating please update all references to plugin name in CalsaTo solution, 
		/// as it is used in Navisworks for plugins resolving
		/// </summary>
		public const string WpfCalsaToDockPanePluginName = "WpfCalsaToDockPanePlugin";
		public const string CalsaToDockPanePluginName = "CalsaToDockPanePlugin";
		public const string PublishClashDockPanePluginName = "PublishClashDockPanePlugin";
		public const string CalsaToRibbonCommandHandlerName = "CalsaToRibbonCommandHandler";
		/// <summary>
		/// This evaluates to "CalsaToRibbonCommandHandler.ACX", the id Navisworks uses to find
		/// the plugin, so it must match that plugin's name and developer id.
		/// </summary>
		public const string CalsaToPluginId = CalsaToRibbonCommandHandlerName + "." + CalvarixDeveloperId;
	}
}
