/*
 * Looks up the project in the full project list and wraps its legacy-feature map in
 * LegacyFeatureAccess. An unknown project id sets the property to null, and each call replaces the
 * previous project's value.
 */
using System.Linq;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.LegacyFeatures;
using CalsaTo.Integrations.Common.Logging;

namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// Reads which legacy features the selected project offers; null until a project is loaded.
    /// </summary>
    public class LegacyFeatureEnabledService
    {
        private readonly IBimApiService _bimApiService;
        private readonly IApplicationLoggingService _logger;

        public LegacyFeatureEnabledService(IBimApiService bimApiService, IApplicationLoggingService logger)
        {
            _bimApiService = bimApiService;
            _logger = logger;
        }

        public LegacyFeatureAccess LegacyFeatureAccess { get; private set; }

        public async Task LoadLegacyFeature(long projectId)
        {
            // Uses the service-wide token; a cancelled or failed request throws before
            // LegacyFeatureAccess changes.
            var projects = await _bimApiService.GetAllProjectsForRibbonProjectList(_bimApiService.CancellationTokenSource.Token)
                .ConfigureAwait(false);
            var project = projects.FirstOrDefault(p => p.Id == projectId);
            LegacyFeatureAccess = project == null ? null : new LegacyFeatureAccess(project.LegacyFeatures);
            // Logs only the feature names; a missing project or a null map logs an empty list.
            _logger?.LogDebug($"Legacy features of project {projectId}: {string.Join(", ", project?.LegacyFeatures?.Keys ?? Enumerable.Empty<string>())}");
        }
    }
}
