using System;
using System.Linq;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace CalsaTo.Integrations.Common.HeapAnalytics
{
    /// <summary>
    /// Sends usage events to the analytics endpoint of the Calvarix server: the signed-in server,
    /// or the selected data source before sign-in. Each event is posted in the background; a failed
    /// post is logged and dropped. The returned task ends when the post has.
    /// </summary>
    public class Analytics
    {
        private readonly IAppSettings _appSettings;
        private readonly IHostApplicationService _hostApplicationService;
        private readonly IBimApiService _bimApiService;
        private readonly IApplicationLoggingService _logger;

        /// <summary>
        /// No argument is checked for null; each use below tolerates a missing service or logger.
        /// </summary>
        public Analytics(IAppSettings appSettings, IHostApplicationService hostApplicationService, IBimApiService bimApiService,
            IApplicationLoggingService logger)
        {
            _appSettings = appSettings;
            _hostApplicationService = hostApplicationService;
            _bimApiService = bimApiService;
            _logger = logger;
        }

        /// <summary>
        /// Sent without an area. pluginVersion is that of the assembly holding Analytics;
        /// hostVersion is null with no host service.
        /// </summary>
        public Task RaiseEnvironmentMessage() => Track(nameof(RaiseEnvironmentMessage), null, new
        {
            hostVersion = _hostApplicationService?.Version,
            pluginVersion = typeof(Analytics).Assembly.GetName().Version.ToString(),
            os = Environment.OSVersion.ToString(),
            clr = Environment.Version.ToString()
        });

        /// <summary>
        /// Texts are sent as given, with no trimming or length limit.
        /// </summary>
        public Task RaiseErrorMessage(string errorType, string error, string fullMessage, Areas area) =>
            Track(nameof(RaiseErrorMessage), area, new { errorType, error, fullMessage });

        /// <summary>
        /// Event names come from nameof, so renaming one of these methods renames its event.
        /// </summary>
        public Task ViewAndEditIssuesMessage(Areas area) => Track(nameof(ViewAndEditIssuesMessage), area);
        public Task CreateIssuesFromClashesMessage(Areas area) => Track(nameof(CreateIssuesFromClashesMessage), area);
        public Task CreateIssuesFromViewpointsMessage(Areas area) => Track(nameof(CreateIssuesFromViewpointsMessage), area);
        public Task CreateNewIssuesMessage(Areas area) => Track(nameof(CreateNewIssuesMessage), area);
        public Task CreateNewIssueSetsMessage(Areas area) => Track(nameof(CreateNewIssueSetsMessage), area);
        public Task CreateNewIssueSetCreateMessage(Areas area) => Track(nameof(CreateNewIssueSetCreateMessage), area);
        public Task ModelsAssociationMessage(Areas area) => Track(nameof(ModelsAssociationMessage), area);

        /// <summary>
        /// Anonymous member names become the JSON keys, so renaming a parameter renames the key.
        /// </summary>
        public Task CreateIssuesFromClashesPublishMessage(Areas area, object summary) =>
            Track(nameof(CreateIssuesFromClashesPublishMessage), area, new { summary });

        public Task IssuesFromClashesClickedSnapshotMessage(Areas area, string snapshotSize) =>
            Track(nameof(IssuesFromClashesClickedSnapshotMessage), area, new { snapshotSize });

        public Task IssuesFromClashesClickedFilterIssueMessage(Areas area, string columnHeader) =>
            Track(nameof(IssuesFromClashesClickedFilterIssueMessage), area, new { columnHeader });

        public Task IssuesFromClashesClickedChooseColumnMessage(Areas area, string columnHeader) =>
            Track(nameof(IssuesFromClashesClickedChooseColumnMessage), area, new { columnHeader });

        public Task IssuesFromClashesEditClashStatusMessage(Areas area, string status) =>
            Track(nameof(IssuesFromClashesEditClashStatusMessage), area, new { status });

        public Task IssuesFromClashesEditIssueStatusMessage(Areas area, string status) =>
            Track(nameof(IssuesFromClashesEditIssueStatusMessage), area, new { status });

        public Task IssuesFromClashesEditIssueAssigneeMessage(Areas area, bool isSameOrganization) =>
            Track(nameof(IssuesFromClashesEditIssueAssigneeMessage), area, new { isSameOrganization });

        public Task IssuesFromClashesEditRelatedItemsMessage(Areas area, int count) =>
            Track(nameof(IssuesFromClashesEditRelatedItemsMessage), area, new { count });

        public Task IssuesFromClashesSelectedMultiSelectMessage(Areas area) => Track(nameof(IssuesFromClashesSelectedMultiSelectMessage), area);

        public Task BimViewpointApplyingHiddenSelectedElementsProgressDialogOpened(Areas area) =>
            Track(nameof(BimViewpointApplyingHiddenSelectedElementsProgressDialogOpened), area);

        /// <summary>
        /// Elapsed time is sent as fractional seconds, e.g. 1.5 for 1500 ms.
        /// </summary>
        public Task BimViewpointApplyingHiddenSelectedElementsProgressDialogClickedCancel(Areas area, TimeSpan elapsed) =>
            Track(nameof(BimViewpointApplyingHiddenSelectedElementsProgressDialogClickedCancel), area, new { elapsedSeconds = elapsed.TotalSeconds });

        public Task BimViewpointCapturingHiddenSelectedElementsProgressDialogOpened(Areas area) =>
            Track(nameof(BimViewpointCapturingHiddenSelectedElementsProgressDialogOpened), area);

        public Task BimViewpointCapturingHiddenSelectedElementsProgressDialogClickedCancel(Areas area, TimeSpan elapsed) =>
            Track(nameof(BimViewpointCapturingHiddenSelectedElementsProgressDialogClickedCancel), area, new { elapsedSeconds = elapsed.TotalSeconds });

        public Task CalsaToPanelSearchEnteredMessage(Areas area) => Track(nameof(CalsaToPanelSearchEnteredMessage), area);
        public Task CalsaToPanelClickedFilterIssueMessage(Areas area) => Track(nameof(CalsaToPanelClickedFilterIssueMessage), area);
        public Task CalsaToPanelClickedIssueCardMessage(Areas area) => Track(nameof(CalsaToPanelClickedIssueCardMessage), area);
        /// <summary>
        /// Events with no area still send an area key, set to null.
        /// </summary>
        public Task RaiseViewIssuesPanelClickedEventLog() => Track(nameof(RaiseViewIssuesPanelClickedEventLog), null);
        public Task RaiseViewIssuesPanelClickedClashData() => Track(nameof(RaiseViewIssuesPanelClickedClashData), null);
        public Task RaiseViewIssuesPanelClickedThumbnail() => Track(nameof(RaiseViewIssuesPanelClickedThumbnail), null);
        public Task RaiseViewIssuesPanelClickedFlipView() => Track(nameof(RaiseViewIssuesPanelClickedFlipView), null);
        public Task EditIssuesPanelChangedSetMessage(Areas area) => Track(nameof(EditIssuesPanelChangedSetMessage), area);
        public Task EditIssuesPanelClickCancelMessage(Areas area) => Track(nameof(EditIssuesPanelClickCancelMessage), area);
        public Task EditIssuesPanelClickUpdateMessage(Areas area) => Track(nameof(EditIssuesPanelClickUpdateMessage), area);
        public Task EditIssuesPanelChangedTypeMessage(Areas area) => Track(nameof(EditIssuesPanelChangedTypeMessage), area);
        public Task EditIssuesPanelChangedStatusMessage(Areas area) => Track(nameof(EditIssuesPanelChangedStatusMessage), area);
        public Task EditIssuesPanelChangedAssigneeMessage(Areas area) => Track(nameof(EditIssuesPanelChangedAssigneeMessage), area);
        public Task EditIssuesPanelChangedDueDateMessage(Areas area) => Track(nameof(EditIssuesPanelChangedDueDateMessage), area);
        public Task EditIssuesPanelChangedPriorityMessage(Areas area) => Track(nameof(EditIssuesPanelChangedPriorityMessage), area);
        public Task EditIssuesPanelSearchMessage(Areas area) => Track(nameof(EditIssuesPanelSearchMessage), area);
        public Task ModelsClickedAddMessage(Areas area) => Track(nameof(ModelsClickedAddMessage), area);
        public Task ModelClickedRemoveMessage(Areas area) => Track(nameof(ModelClickedRemoveMessage), area);
        public Task RaiseModelsSearchTriggered() => Track(nameof(RaiseModelsSearchTriggered), null);
        public Task RaiseCommentsClickedPostComment() => Track(nameof(RaiseCommentsClickedPostComment), null);
        public Task ModelsAssociationCancelMessage(Areas area) => Track(nameof(ModelsAssociationCancelMessage), area);
        public Task ModelsAssociationConfirmMessage(Areas area) => Track(nameof(ModelsAssociationConfirmMessage), area);
        public Task ModelsAssociationConfirmSelectionMessage(Areas area) => Track(nameof(ModelsAssociationConfirmSelectionMessage), area);
        public Task DocumentsApiUploadClicked(Areas area) => Track(nameof(DocumentsApiUploadClicked), area);

        /// <summary>
        /// A null duration gives a null durationSeconds; otherwise fractional seconds.
        /// </summary>
        public Task DocumentsApiUploadingEnded(Areas area, bool isSuccessful, long? totalBytes, TimeSpan? duration) =>
            Track(nameof(DocumentsApiUploadingEnded), area, new { isSuccessful, totalBytes, durationSeconds = duration?.TotalSeconds });

        public Task DocumentsApiDownloadClicked(Areas area) => Track(nameof(DocumentsApiDownloadClicked), area);
        public Task DocumentsApiDownloadingCancelledByUser(Areas area) => Track(nameof(DocumentsApiDownloadingCancelledByUser), area);

        /// <summary>
        /// Seconds arrive already whole here, unlike the upload event, which converts a TimeSpan.
        /// </summary>
        public Task DocumentsApiDownloadingEnded(Areas area, bool isSuccessful, long? totalBytes, int? durationSeconds) =>
            Track(nameof(DocumentsApiDownloadingEnded), area, new { isSuccessful, totalBytes, durationSeconds });

        /// <summary>
        /// Task.Run puts body building and sending on the thread pool, off the caller's thread.
        /// </summary>
        private Task Track(string eventName, Areas? area, object properties = null)
        {
            return Task.Run(() => PostAsync(eventName, area, properties));
        }

        private async Task PostAsync(string eventName, Areas? area, object properties)
        {
            try
            {
                // properties is always an object, empty when none are given, so every payload has
                // the same shape.
                var body = new JObject
                {
                    ["event"] = eventName,
                    ["properties"] = properties == null ? new JObject() : JObject.FromObject(properties),
                    ["area"] = area?.ToString(),
                    ["host"] = _hostApplicationService?.HostApplication.ToString()
                };
                // A non-null client counts as signed in and is used instead of any base URL.
                var signedIn = _bimApiService?.RestClient;
                // The server URI wins; otherwise the first data source whose Name matches the
                // selected name. A null source list throws and is logged below.
                var baseUrl = _bimApiService?.ResourceServerUri ?? _appSettings?.PluginDataSources
                    .FirstOrDefault(s => s.Name == _appSettings.SelectedPluginDataSourceName)?.InstanceUrl;
                // Neither client nor URL: the event is dropped without logging.
                if (signedIn == null && baseUrl == null)
                {
                    return;
                }

                // Relative resource, resolved against the base URL of whichever client sends it.
                var request = new RestRequest("analytics/events", Method.Post)
                    .AddStringBody(body.ToString(Formatting.None), ContentType.Json);
                RestResponse response;
                if (signedIn != null)
                {
                    // ConfigureAwait(false): no context to resume on, as this already runs on the
                    // pool.
                    response = await signedIn.ExecuteAsync(request).ConfigureAwait(false);
                }
                else
                {
                    // A client made for this one post and disposed when it returns.
                    using (var client = new RestClient(baseUrl))
                    {
                        response = await client.ExecuteAsync(request).ConfigureAwait(false);
                    }
                }

                // RestSharp reports transport errors in the response rather than throwing, so they
                // land here too. Not retried.
                if (!response.IsSuccessful)
                {
                    _logger?.LogDebug($"Analytics event {eventName} not accepted ({(int)response.StatusCode})");
                }
            }
            catch (Exception ex)
            {
                // Catches everything from building to sending, so failures reach the log, not the
                // caller.
                _logger?.LogError(ex, $"Analytics event {eventName} not sent");
            }
        }
    }
}
