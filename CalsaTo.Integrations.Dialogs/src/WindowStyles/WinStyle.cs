/*
 * Choices for the WindowStyle.Style attached property; Ignore applies nothing.
 */
namespace CalsaTo.Integrations.Dialogs.WindowStyles;

public enum WinStyle
{
	Ignore,
	NoMaximizeMinimize,
	NoSystemButtons,
	Toast
}
