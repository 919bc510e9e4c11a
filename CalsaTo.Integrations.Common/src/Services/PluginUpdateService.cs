using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.Logging;
using Newtonsoft.Json.Linq;

namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// Reads the installer descriptor named by the PluginUpdateSource setting (a URL or a file) and
    /// compares the plug-in's version with the versions it gives.
    /// </summary>
    public class PluginUpdateService
    {
        private static readonly IHttpClientProvider HttpClients = new HttpClientProvider();
        private readonly IAppSettings _appSettings;
        private readonly IApplicationLoggingService _logger;
        private JObject _descriptor;

        public PluginUpdateService(IAppSettings appSettings, IApplicationLoggingService logger)
        {
            _appSettings = appSettings;
            _logger = logger;
        }

        public Version PluginVersion => typeof(PluginUpdateService).Assembly.GetName().Version;

        /// <summary>
        /// A descriptor that cannot be read is logged and counts as no update.
        /// </summary>
        public async Task DownloadInstallerDescriptor()
        {
            _descriptor = null;
            var source = _appSettings.PluginUpdateDataSource;
            if (!source.Enabled)
            {
                return;
            }

            try
            {
                string json;
                if (source.UrlSourceType == UrlSourceType.File)
                {
                    json = File.ReadAllText(source.Url);
                }
                else
                {
                    json = await HttpClients.GetClient().GetStringAsync(source.Url).ConfigureAwait(false);
                }

                _descriptor = JObject.Parse(json);
                _logger?.LogInformation($"Installer descriptor read from {source.Url}: latest version {_descriptor["latestVersion"]}");
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is IOException || ex is Newtonsoft.Json.JsonException)
            {
                _logger?.LogError(ex, $"The installer descriptor could not be read from {source.Url}");
            }
        }

        /// <summary>
        /// Below the critical version: CriticalUpdate. Below the minimum version: MandatoryUpdate until
        /// the update deadline, UpdateDeadlineReached after it, ForcedUpdate when there is none. Below
        /// the latest version: UpdateAvailable.
        /// </summary>
        public UpdateAvailability GetUpdateAvailability()
        {
            if (_descriptor == null)
            {
                return UpdateAvailability.NoUpdate;
            }

            if (IsBelow("criticalVersion"))
            {
                return UpdateAvailability.CriticalUpdate;
            }

            if (IsBelow("minimumVersion"))
            {
                var deadline = (DateTime?)_descriptor["updateDeadline"];
                if (deadline == null)
                {
                    return UpdateAvailability.ForcedUpdate;
                }

                return DateTime.UtcNow < deadline.Value.ToUniversalTime()
                    ? UpdateAvailability.MandatoryUpdate
                    : UpdateAvailability.UpdateDeadlineReached;
            }

            return IsBelow("latestVersion") ? UpdateAvailability.UpdateAvailable : UpdateAvailability.NoUpdate;
        }

        private bool IsBelow(string versionProperty)
        {
            return Version.TryParse((string)_descriptor[versionProperty], out var version) && PluginVersion < version;
        }
    }
}
