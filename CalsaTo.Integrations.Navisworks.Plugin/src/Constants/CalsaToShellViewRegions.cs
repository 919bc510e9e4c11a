namespace CalsaTo.Integrations.Navisworks.Plugin.Constants
{
	/// <summary>
	/// The regions of the dock-pane shell; panes navigate by the member name.
	/// </summary>
	public enum CalsaToShellViewRegions
	{
		ShellContent
	}
}
