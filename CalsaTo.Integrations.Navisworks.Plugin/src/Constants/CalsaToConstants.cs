/*
 * Holds the string identifiers the ribbon uses: the layout and UI string resource names, plus the
 * ids of the tab, panel sources and buttons.
 */
namespace CalsaTo.Integrations.Navisworks.Plugin.Constants
{
	public static class CalsaToConstants
	{
		/// <summary>
		/// Appended to the ribbon name to form UiStringsSource, so changing it also changes that
		/// resource name.
		/// </summary>
		public const string UiStringFilenameExtension = ".name";
		/// <summary>
		/// This evaluates to "CalsaToRibbon.name".
		/// </summary>
		public const string UiStringsSource = "CalsaToRibbon" + UiStringFilenameExtension;
		public const string LayoutSource = "CalsaToRibbon.xaml";
		public const string SourceConnect = "ID_CalsaToConnectSource";
		/// <summary>
		/// The project change handler keeps the panel with this source visible even when the user
		/// is not authenticated.
		/// </summary>
		public const string SourceAbout = "ID_HelpPanelSource";
		public const string SourceManage = "ID_ManagePanelSource";
		public const string SourceInvestigate = "ID_InvestigatePanelSource";
		public const string SourceCreate = "ID_CreatePanelSource";
		public const string SourceManageModels = "ID_ManageModelsPanelSource";
		/// <summary>
		/// Matched with Contains against ribbon tab ids, so any tab whose id includes this text is
		/// treated as the plugin's tab.
		/// </summary>
		public const string CalvarixTabId = "ID_CalsaToTab";
		public const string ButtonViewCalsaTo = "ID_CalsaTo";
		public const string ButtonPublishClashIssues = "ID_PublishClashIssues";
		public const string ButtonPublishViewpointIssues = "ID_ViewpointIssues";
		public const string ButtonConnect = "ID_Connect";
		public const string ButtonNewIssue = "ID_NewIssue";
		public const string ButtonNewIssueSet = "ID_NewIssueSet";
		public const string ButtonRefresh = "ID_Refresh";
		public const string ButtonAbout = "ID_About";
		public const string ButtonModelsMapping = "ID_ModelsMapping";
		public const string ButtonDocumentsApiExport = "ID_DocsApiExport";
		public const string ButtonDocumentsApiImport = "ID_DocsApiImport";
	}
}
