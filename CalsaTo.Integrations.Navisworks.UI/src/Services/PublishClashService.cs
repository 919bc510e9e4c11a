/*
 * Publishes a batch of clashes by handing each one to the workload service. Each clash is routed
 * to an update of its existing issue or to the creation of a new issue. Creating an issue first
 * builds viewpoints on the UI thread from the Navisworks clash test data, then sends them with the
 * issue. All per-clash runs share the highlight colours set on the viewpoint builder and a
 * processed-clash counter that drives progress reports. The results are gathered in a thread-safe
 * bag. A BIMClientException from any clash escapes instead of becoming a failure result.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Exceptions;
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Interfaces;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using ImportResultFailure = CalsaTo.Integrations.Common.Models.ImportResultFailure<CalsaTo.Integrations.Navisworks.UI.Clashes.ClashSync>;
using ImportResult = CalsaTo.Integrations.Common.Models.ImportResult<CalsaTo.Integrations.Navisworks.UI.Clashes.ClashSync>;
using ImportResultSuccess = CalsaTo.Integrations.Common.Models.ImportResultSuccess<CalsaTo.Integrations.Navisworks.UI.Clashes.ClashSync>;
using IList = System.Collections.Generic.IList<CalsaTo.Integrations.Common.Models.ImportResult<CalsaTo.Integrations.Navisworks.UI.Clashes.ClashSync>>;
using System.Linq;
using System.Threading;
using System.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CalsaTo.Integrations.Navisworks.UI.Clashes;
using Microsoft.Win32;
using System;
using System.Threading.Tasks;
using ApplicationException = System.ApplicationException;

namespace CalsaTo.Integrations.Navisworks.UI.Services
{
    /// <summary>
    /// Publishes clash results as calsato: clashes already on the platform are updated, the
    /// rest are created with viewpoints and snapshots, and each clash yields one import result.
    /// </summary>
    public class PublishClashService : IPublishClashService
    {
        private readonly IssueService _issueService;
        private readonly ICommonProjectDataService _commonProjectDataService;
        private readonly IApplicationLoggingService _applicationLoggingService;
        private readonly IWorkloadService _workloadService;
        private readonly AbstractApplicationUiService _applicationUiService;
        private readonly IAppSettings _appSettings;
        private readonly IClashReporter _clashReporter;
        /// <summary>
        /// Shared by all workload callbacks of one publish call. It is reset at the start of each
        /// call and only advanced through Interlocked, so concurrent completions are all counted.
        /// </summary>
        private volatile int _numberOfClashesProcessed;
        private readonly ClashResultBimViewpointBuilder _clashResultBimViewpointBuilder;

        public PublishClashService(IssueService issueService, 
                                   ICommonProjectDataService commonProjectDataService, 
                                   IApplicationLoggingService applicationLoggingService, 
                                   IWorkloadService workloadService,
                                   AbstractApplicationUiService applicationUiService,
                                   IAppSettings appSettings,
                                   IClashReporter clashReporter,
                                   NavisworksViewer navisworksViewer)
        {
            _issueService = issueService;
            _commonProjectDataService = commonProjectDataService;
            _applicationLoggingService = applicationLoggingService;
            _workloadService = workloadService;
            _applicationUiService = applicationUiService;
            _appSettings = appSettings;
            _clashReporter = clashReporter;
            // The builder is created and owned here and keeps the item colours set on it between
            // calls.
            _clashResultBimViewpointBuilder = new ClashResultBimViewpointBuilder(applicationUiService, navisworksViewer);
        }

        public async Task<IList> PublishOrUpdateClashesAsync(IList<ClashSync> clashesToPublish, ICancellableProgress cancellableProgress, bool canCreateLowerQualitySnapshot)
        {
            // Colours are read once per publish and set before any workload starts, so every
            // viewpoint in the batch uses the same highlighting.
            uint clashItem1Color = RootOptionsProvider.GetClashItem1HighlightingColor();
            uint clashItem2Color = RootOptionsProvider.GetClashItem2HighlightingColor();
            _clashResultBimViewpointBuilder.SetClashedItemsColors(clashItem1Color, clashItem2Color);

            // Resetting and reporting zero before any work starts the progress display at zero for
            // this batch.
            _numberOfClashesProcessed = 0;
            cancellableProgress.Report(new ProgressMessage(_numberOfClashesProcessed));

            // The bag accepts adds from callbacks that may finish on different threads, and its
            // order does not follow the input order.
            var results = new ConcurrentBag<ImportResult>();
            await _workloadService.ProcessWorkloads(clashesToPublish, cancellableProgress, async clash =>
            {
                var result = await PublishClash(clash, cancellableProgress, canCreateLowerQualitySnapshot);
                results.Add(result.importResult);
            });

            // The list has one entry per clash processed, in no guaranteed order.
            return results.ToList();
        }

        /// <summary>
        /// Never returns null as the result: it gives either a success or failure result, or it
        /// throws a BIMClientException.
        /// </summary>
        private async Task<(ClashSync clash, ImportResult importResult)> PublishClash(ClashSync clash, ICancellableProgress cancellableProgress, bool canCreateLowerQualitySnapshot)
        {
            ImportResult result = null;
            try
            {
                // Clashes already on the platform are only updated. The rest go through viewpoint
                // building and issue creation.
                result = clash.InCalvarix ? await PublishClashUpdate(clash) : await CreateAndPublishClashResult(clash, canCreateLowerQualitySnapshot);
            }
            catch (BIMClientException e)
            {
                // BIMClientException is propagated instead of being recorded per clash.
                throw;
            }
            catch (Exception e)
            {
                // Any other exception, including one raised inside the UI-thread work, becomes
                // this clash's failure result so the rest of the batch carries on.
                result = new ImportResultFailure(clash, e);
                _applicationLoggingService.LogError(e, "Error in PublishClash.");
            }
            finally
            {
                // This runs for success, failure and a rethrown BIMClientException alike. For
                // example, when the third clash finishes, 3 is reported.
                Interlocked.Increment(ref _numberOfClashesProcessed);
                cancellableProgress.Report(new ProgressMessage(_numberOfClashesProcessed));
            }
            return (clash, result);
        }

        private async Task<ImportResult> CreateAndPublishClashResult(ClashSync clashTestResult, bool canCreateLowerQualitySnapshot)
        {
            var viewpointsQueue = new ConcurrentQueue<BimViewpoint>();

            // Invoke blocks until the delegate completes, so the queue is fully filled before
            // PublishClashResult reads it. An exception thrown inside the delegate comes back out
            // of Invoke.
            _applicationUiService.UiThreadDispatcher.Invoke(() =>
            {
                // The clash Id is resolved against the active document's clash tests. The resolved
                // item is disposed when the delegate ends.
                using var data = Application.ActiveDocument.GetClash().TestsData.ResolveGuid(clashTestResult.Id);
                // A group yields one viewpoint for itself and then one for each child in child
                // order. For example, a group with 3 results queues 4 viewpoints, with the group's
                // viewpoint first.
                if (data is ClashResultGroup group)
                {
                    // An empty group stops issue creation for this clash. PublishClash records it
                    // as a failure.
                    if (group.Children.Count == 0)
                    {
                        _applicationLoggingService.LogInformation($"Clash result group should contains at least one clash result");
                        throw new InvalidDataException($"Clash result group should contains at least one clash result");
                    }

                    // The reporter gets the owning item and the result before each viewpoint is
                    // built, so each build sees the current clash.
                    _clashReporter.SetClashResult(group.Parent, group);
                    var groupResult = _clashResultBimViewpointBuilder.CreateBimViewpointFromClashResultGroup(group, canCreateLowerQualitySnapshot);
                    viewpointsQueue.Enqueue(groupResult);

                    foreach (ClashResult result in group.Children)
                    {
                        // A child's parent is the group, so its grandparent is passed as the
                        // owner.
                        _clashReporter.SetClashResult(((SavedItem)result.Parent).Parent, result);
                        var clashResult = _clashResultBimViewpointBuilder.CreateBimViewpointFromClashResult(result, canCreateLowerQualitySnapshot);
                        viewpointsQueue.Enqueue(clashResult);
                    }
                }
                else if (data is ClashResult clashResult)
                {
                    _clashReporter.SetClashResult(clashResult.Parent, clashResult);
                    var viewpoint = _clashResultBimViewpointBuilder.CreateBimViewpointFromClashResult(clashResult, canCreateLowerQualitySnapshot);
                    viewpointsQueue.Enqueue(viewpoint);
                }
            });

            return await PublishClashResult(clashTestResult, viewpointsQueue);
        }

        private async Task<ImportResult> PublishClashUpdate(ClashSync clash)
        {
            // The update path takes the project from the common project data service, while
            // creation uses the selected project from app settings.
            var projectId = _commonProjectDataService.CurrentProjectId;
            var issueId = clash.Id;
            // The due date is sent as text only when one is set; otherwise it is null.
            var date = clash.DueDate.HasValue ? clash.DueDateAsString() : null;

            var update = new UpdateIssueDto()
            {
                Title = clash.CalvarixTitle,
                Description = clash.CalvarixDescription,
                Status = clash.Status,
                Priority = clash.Priority,
                DueDate = date,
                Type = clash.Type,
                AssigneeId = clash.Assignee?.userId,
            };

            // When there are no open sets, IssueSetIds is left unset in the update.
            if (clash.CalvarixIssue.OpenSets != null)
            {
                var openSetsIds = clash.CalvarixIssue.OpenSets.Select(i => i.Id).ToList();
                update.IssueSetIds = openSetsIds;
            }

            var issueUpdatedSuccessfully = true;
            var subjectUpdatedSuccessfully = true;

            // When only assignee or status may be edited, the narrower status/assignee call is
            // used. Otherwise the full issue update runs, followed by a subject update.
            if ((clash.CanEditCalvarixIssueAssignee || clash.CanEditCalvarixIssueStatus) && !clash.CanEditCalvarixIssueCommonData && !clash.CanEditCalvarixIssueSubjectModels)
            {
                long? lastUpdatedAssignee = null;
                // A missing or non-numeric original assignee leaves the previous assignee as null.
                if (long.TryParse(clash.AssigneeOriginal, out var parsedId))
                {
                    lastUpdatedAssignee = parsedId;
                }
                issueUpdatedSuccessfully = await _issueService.UpdateStatusAssignee(projectId, clash.Id, clash.Status, clash.StatusOriginal, clash.Assignee?.userId, lastUpdatedAssignee, true);
            }
            else
            {
                issueUpdatedSuccessfully = await _issueService.UpdateDesignIssue(projectId, clash.Id, update, true);
                // Subjects are updated only after the issue update succeeds, so a failed issue
                // update never changes the models.
                if (issueUpdatedSuccessfully)
                {
                    subjectUpdatedSuccessfully = await _issueService.UpdateSubjects(projectId, clash.Id, clash.Models, true);
                }
            }

            // An issue failure is checked first. The subject check only matters when the issue was
            // updated.
            if (!issueUpdatedSuccessfully)
            {
                var ex = new ApplicationException($"Failed to update design issue for clash {clash.Id}");
                return new ImportResultFailure(clash, ex);
            }

            if (!subjectUpdatedSuccessfully)
            {
                var ex = new ApplicationException($"Failed to update subjects on clash {clash.Id}");
                return new ImportResultFailure(clash, ex);
            }

            // A successful update reuses the existing issue's number.
            return new ImportResultSuccess(clash, issueId, clash.CalvarixIssue.issueNumber);
        }

        private async Task<ImportResult> PublishClashResult(ClashSync clash, ConcurrentQueue<BimViewpoint> viewpoints)
        {
            var projectId = _appSettings.SelectedProjectId;

            // Clash metadata is sent only when the Navisworks clash is a ClashTestResultData;
            // otherwise it is null.
            var clashData = clash.NavisworksClash as ClashTestResultData;

            var createIssueDto = new CreateIssueDto
            {
                Id = clash.Id,
                Type = clash.Type,
                Title = clash.CalvarixTitle,
                Description = clash.CalvarixDescription,
                AssigneeUserId = clash.Assignee?.userId,
                Status = clash.Status,
                Priority = clash.Priority == IssuePriority.None ? (IssuePriority?)null : clash.Priority,
                ClashMetadata = clashData?.Metadata,
                IssueSetIds = clash.IssueSets?.Select(s => s.Id).ToList(),
                DueDate = clash.DueDate
            };

            // Creation is not cancellable once it starts, because it runs with
            // CancellationToken.None.
            var result = await _issueService.CreateDesignIssue(projectId, createIssueDto, viewpoints, clash.Models, CancellationToken.None);

            // The success flag decides which concrete result type the result is cast to for its
            // issue Id or exception.
            return result.Success
                ? new ImportResultSuccess(clash, ((CreateCalsaTouccessResult)result).IssueId)
                : new ImportResultFailure(clash, ((CreateDesignIssueFailureResult)result).Exception);
        }
    }
}
