/*
 * Where LoadingSpinner places its image on the host control.
 */
namespace CalsaTo.Integrations.Common.UI.Controls
{
    public enum SpinnerLocation
    {
        Centre,
        TopRight
    }
}
