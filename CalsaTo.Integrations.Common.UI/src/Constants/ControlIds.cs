/*
 * Holds the identifier string for the project list combo box control.
 */
namespace CalsaTo.Integrations.Common.UI.Constants
{
    public static class ControlIds
    {
        public const string ComboboxProjectListId = "cbProjectList";
    }
}
