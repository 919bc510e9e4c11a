/*
 * Downloads the installer descriptor, reads the resulting update availability, pushes it into the
 * UI about-state and returns it. The sync variant runs the same path on a thread-pool task and
 * blocks until it completes.
 */
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Services;

namespace CalsaTo.Integrations.Common.UI.Commands;

public class CommandHelper
{
    public static async Task<UpdateAvailability> CheckManifestAsync(UIConnectionStateController uiConnectionStateController, PluginUpdateService pluginUpdateService)
    {
        // The descriptor must be downloaded first, because GetUpdateAvailability is read right
        // after it.
        await pluginUpdateService.DownloadInstallerDescriptor();
        var updateAvailability = pluginUpdateService.GetUpdateAvailability();
        uiConnectionStateController.UpdateAboutState(updateAvailability);
        return updateAvailability;
    }

    public static UpdateAvailability CheckManifestSync(UIConnectionStateController uiConnectionStateController, PluginUpdateService pluginUpdateService)
    {
        // Running inside Task.Run means the awaits resume on the thread pool rather than on a
        // caller's blocked thread. Any failure surfaces from Result wrapped in an
        // AggregateException.
        return Task.Run(async () => await CheckManifestAsync(uiConnectionStateController, pluginUpdateService)).Result;
    }
}
