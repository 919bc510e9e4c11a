/*
 * Declares the handler signature for progress-change events: a sender plus event arguments.
 */
namespace CalsaTo.Integrations.OpenCde
{
    public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);
}
