/*
 * Publishes a list of saved viewpoints as design issues, creating one issue for each viewpoint in
 * list order. It saves the viewer's current view first. For each viewpoint it restores that view
 * on the UI thread, captures the resulting viewpoint and creates an issue through IssueService,
 * then looks up the issue number when creation succeeds. One success or failure result is
 * collected per processed viewpoint. The saved view is restored in a finally block, so the user's
 * original view comes back after cancellation or an exception.
 */
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Navisworks.UI
{
    /// <summary>
    /// Turns saved views into calsato one at a time, driving the viewer to each view to
    /// capture it.
    /// </summary>
    public class SavedViewpointService : ISavedViewpointService
    {
        /// <summary>
        /// Used only to fetch the created issue so its issue number can be included in the success
        /// result.
        /// </summary>
        private readonly IBimApiService bimApiService;
        private readonly IssueService issueService;
        private readonly ISavedViewpoint savedViewpoints;
        private readonly IViewer viewer;
        private readonly AbstractApplicationUiService _applicationUiService;
        public SavedViewpointService(IBimApiService bimApiService, IssueService issueService, ISavedViewpoint savedViewpoints, IViewer viewer, AbstractApplicationUiService applicationUiService)
        {
            this.bimApiService = bimApiService;
            this.issueService = issueService;
            this.savedViewpoints = savedViewpoints;
            this.viewer = viewer;
            _applicationUiService = applicationUiService;
        }


        /// <summary>
        /// Returns one result per processed viewpoint, in input order. The list is shorter than
        /// savedViewpoints when cancellation stops the loop early. Exceptions from issue creation
        /// or lookup propagate after the original view is restored.
        /// </summary>
        public async Task<IList<ImportResult<SavedViewpoint>>> PublishSavedViewpoints(
            IProgress<IProgressMessage> progress,
            long projectId,
            List<SavedViewpoint> savedViewpoints,
            IssueType type,
            List<ModelStack> modelStacks,
            DateTime? dueDate,
            long? assigneeId,
            List<Guid> issueSets,
            IssuePriority? issuePriority,
            CancellationToken cancellationToken)
        {
            var finalResults = new List<ImportResult<SavedViewpoint>>();
            // Count of viewpoints processed so far. It is pre-incremented for each report, so the
            // first report carries 1.
            var currentIssue = 0;
            try
            {
                // Saves the view here, before any viewpoint is applied, so the finally block can
                // put the user's original view back.
                _applicationUiService.UiThreadDispatcher.Invoke(() =>
                {
                    viewer.SaveCurrentViewpoint();
                });

                foreach (var viewpoint in savedViewpoints)
                {
                    // The token is checked before the viewer moves, so cancellation stops the loop
                    // before it changes the view or creates another issue.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    _applicationUiService.UiThreadDispatcher.Invoke(() =>
                    {
                        viewer.RestoreViewpointFromSavedViewpoint(viewpoint);
                    });
                    
                    // Captures what the viewer now shows after the restore, including section
                    // planes and markups but not filter visibility. The result is wrapped as the
                    // single viewpoint of the issue.
                    List<BimViewpoint> bimViewpointsList = new() { viewer.GetViewpoint(includeSectionPlanes: true, includeMarkups: true, includeFilterVisibility: false) };
                    // The saved viewpoint's name becomes the issue title. Every issue starts Open
                    // with an empty description and shares the same type, due date, priority and
                    // issue sets.
                    var createIssue = new CreateIssueDto
                    {
                        Title = viewpoint.Name,
                        Type = type,
                        Description = string.Empty,
                        DueDate = dueDate,
                        Status = IssueStatus.Open,
                        Priority = issuePriority,
                        IssueSetIds = issueSets
                    };

                    // An assignee id of 0 is handled like no assignee, so AssigneeUserId is left
                    // unset.
                    if (assigneeId.HasValue && assigneeId != 0)
                    {
                        createIssue.AssigneeUserId = assigneeId;
                    }

                    var result = await issueService.CreateDesignIssue(
                        projectId,
                        createIssue,
                        bimViewpointsList,
                        modelStacks,
                        cancellationToken);

                    // A failed creation after cancellation ends the loop without adding a failure
                    // result. A creation that succeeded is still recorded, even if cancellation
                    // was requested meanwhile.
                    if (cancellationToken.IsCancellationRequested && !result.Success)
                    {
                        break;
                    }

                    if (result.Success)
                    {
                        // The success and failure branches cast to their concrete result types, so
                        // CreateDesignIssue must return these types to match result.Success.
                        var issueId = ((CreateCalsaTouccessResult)result).IssueId;
                        // This call passes CancellationToken.None, so the number lookup for an
                        // issue that already exists is not cut short by the caller's token.
                        var issueDto = await bimApiService.GetIssue(projectId, issueId, false, CancellationToken.None);
                        finalResults.Add(new ImportResultSuccess<SavedViewpoint>(viewpoint, issueId, issueDto.issueNumber));
                    }
                    else
                    {
                        var exceptopn = ((CreateDesignIssueFailureResult)result).Exception;
                        finalResults.Add(new ImportResultFailure<SavedViewpoint>(viewpoint, exceptopn));
                    }

                    // Progress is reported after every processed viewpoint, whether it succeeded
                    // or failed.
                    progress.Report(new ProgressMessage(++currentIssue));
                }
            }
            finally
            {
                // This runs on success, cancellation or exception, and returns the viewer to the
                // view saved before the loop.
                _applicationUiService.UiThreadDispatcher.Invoke(() =>
                {
                    viewer.RestoreSavedViewpoint();
                });
            }

            return finalResults;
        }

        /// <summary>
        /// Get saved viewpoints
        /// </summary>
        /// <returns>The container of saved viewpoints</returns>
        public IEnumerable<SavedViewpoint> GetSavedViewPoints()
        {
            // Delegates to the injected ISavedViewpoint, which in this integration builds the tree
            // from the active document.
            return savedViewpoints.GetSavedViewpoints();
        }

        /// <summary>
        /// Restore the given saved viewpoint in Navisworks
        /// </summary>
        public void SetViewPoint(SavedViewpoint savedViewpoint)
        {
            // Unlike PublishSavedViewpoints, this calls the viewer directly and not through the UI
            // thread dispatcher.
            viewer.RestoreViewpointFromSavedViewpoint(savedViewpoint);
        }
    }
}
