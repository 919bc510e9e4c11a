using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Services;

namespace CalsaTo.Integrations.Revit.UI
{
    public partial class SavedViewpointService
    {
        /// <summary>
        /// Creates one issue per saved 3D view, capturing each view after restoring it; the user's view is put back
        /// at the end. Views after a cancellation are absent from the list.
        /// </summary>
        public async Task<IList<ImportResult<SavedViewpoint>>> PublishSavedViewpoints(
            IProgress<IProgressMessage> progress,
            long projectId,
            List<SavedViewpoint> savedViewpoints,
            IssueType type,
            List<global::CalsaTo.Integrations.Common.Models.ModelStack> modelStacks,
            DateTime? dueDate,
            long? assigneeId,
            List<Guid> issueSets,
            IssuePriority? issuePriority,
            CancellationToken cancellationToken)
        {
            var finalResults = new List<ImportResult<SavedViewpoint>>();
            var currentIssue = 0;
            try
            {
                _viewer.SaveCurrentViewpoint();

                foreach (var viewpoint in savedViewpoints)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }

                    _viewer.RestoreViewpointFromSavedViewpoint(viewpoint);

                    List<BimViewpoint> bimViewpointsList = new() { _viewer.GetViewpoint(includeSectionPlanes: true, includeMarkups: true, includeFilterVisibility: false) };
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

                    if (assigneeId.HasValue && assigneeId != 0)
                    {
                        createIssue.AssigneeUserId = assigneeId;
                    }

                    var result = await _issueService.CreateDesignIssue(projectId, createIssue, bimViewpointsList, modelStacks, cancellationToken);

                    if (cancellationToken.IsCancellationRequested && !result.Success)
                    {
                        break;
                    }

                    if (result.Success)
                    {
                        var issueId = ((CreateCalsaTouccessResult)result).IssueId;
                        var issueDto = await _bimApiService.GetIssue(projectId, issueId, false, CancellationToken.None);
                        finalResults.Add(new ImportResultSuccess<SavedViewpoint>(viewpoint, issueId, issueDto.issueNumber));
                    }
                    else
                    {
                        finalResults.Add(new ImportResultFailure<SavedViewpoint>(viewpoint, ((CreateDesignIssueFailureResult)result).Exception));
                    }

                    progress.Report(new ProgressMessage(++currentIssue));
                }
            }
            finally
            {
                _viewer.RestoreSavedViewpoint();
            }

            return finalResults;
        }

        /// <summary>
        /// Shows the given saved 3D view in Revit.
        /// </summary>
        public void SetViewPoint(SavedViewpoint savedViewpoint)
        {
            _viewer.RestoreViewpointFromSavedViewpoint(savedViewpoint);
        }
    }
}
