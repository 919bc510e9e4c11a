using System.Diagnostics;

namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// Opens links in the user's default browser.
    /// </summary>
    public class ProcessService : IProcessService
    {
        public void LaunchUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
