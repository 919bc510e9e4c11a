/*
 * Picks the spinner image; any value but Small uses the large image.
 */
namespace CalsaTo.Integrations.Common.UI.Controls
{
    public enum SpinnerSize
    {
        Small,
        Medium
    }
}
