using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Logging;

namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// Reads saved viewpoints, with their snapshot images, from the server.
    /// </summary>
    public class ViewpointService
    {
        private readonly IBimApiService _bimApiService;
        private readonly IApplicationLoggingService _logger;

        public ViewpointService(IBimApiService bimApiService, IApplicationLoggingService logger)
        {
            _bimApiService = bimApiService;
            _logger = logger;
        }

        /// <summary>
        /// Reads the viewpoints one after the other and hands each to onLoaded: an empty id as
        /// NotAvailable, a viewpoint the server does not give, or gives without an image, as Failed.
        /// </summary>
        public async Task DownloadViewpoints(IEnumerable<string> ids, long projectId, Action<string, BimViewpoint, SnapshotStatus> onLoaded,
            CancellationToken cancellationToken)
        {
            foreach (var id in ids)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (string.IsNullOrEmpty(id))
                {
                    onLoaded(id, null, SnapshotStatus.NotAvailable);
                    continue;
                }

                BimViewpoint viewpoint = null;
                try
                {
                    viewpoint = await _bimApiService.GetViewpoint(projectId, id, cancellationToken);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    _logger?.LogError(ex, $"Viewpoint {id} could not be read");
                }

                onLoaded(id, viewpoint, viewpoint?.ViewDetails?.Screenshot?.Screenshot != null ? SnapshotStatus.Loaded : SnapshotStatus.Failed);
            }
        }
    }
}
