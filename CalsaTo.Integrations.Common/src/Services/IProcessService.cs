/*
 * Contract for opening a URL outside the plug-in, for example in a browser.
 */
namespace CalsaTo.Integrations.Common.Services
{
    public interface IProcessService
    {
        void LaunchUrl(string url);
    }
}
