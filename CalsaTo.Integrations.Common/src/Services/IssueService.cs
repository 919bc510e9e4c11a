/*
 * Wraps the API service's issue calls. CreateDesignIssue runs a fixed sequence: it creates the
 * issue, attaches each viewpoint, then links the model revisions, and it turns any failure into a
 * failure result. The update methods go through Run, which returns true on success; only when
 * handleErrors is set does it log a failure and return false instead of rethrowing. Subjects are
 * built the same way for creation and for updates, skipping stacks that have no current revision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Models;

namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// Creates and updates design issues on the server; with handleErrors set, a failure is
    /// logged and reported as false instead of thrown.
    /// </summary>
    public class IssueService
    {
        private readonly IBimApiService _bimApiService;
        private readonly IApplicationLoggingService _logger;

        public IssueService(IBimApiService bimApiService, IApplicationLoggingService logger)
        {
            _bimApiService = bimApiService;
            _logger = logger;
        }

        /// <summary>
        /// Raised with the id of each issue created here.
        /// </summary>
        public event Action<Guid> IssuesAdded;

        /// <summary>
        /// Creates the issue with its viewpoints and relates it to the current revision of each model
        /// stack that has one.
        /// </summary>
        public async Task<CreateDesignIssueResult> CreateDesignIssue(long projectId, CreateIssueDto createIssueDto,
            IEnumerable<BimViewpoint> viewpoints, List<ModelStack> modelStacks, CancellationToken cancellationToken)
        {
            try
            {
                // The later steps need issue.id, so creation must succeed first; if a later step
                // fails, the issue stays on the server without its remaining viewpoints or
                // subjects, and a failure result is still returned.
                var issue = await _bimApiService.CreateDesignIssue(projectId, createIssueDto, cancellationToken).ConfigureAwait(false);
                foreach (var viewpoint in viewpoints ?? Enumerable.Empty<BimViewpoint>())
                {
                    // Viewpoints are added one at a time in input order; a null sequence adds
                    // none.
                    await _bimApiService.AddViewpointToIssue(projectId, issue.id, viewpoint, cancellationToken).ConfigureAwait(false);
                }

                var subjects = ToSubjects(modelStacks);
                if (subjects.Any())
                {
                    // Skipped when no stack has a revision, so creation never sends an empty
                    // subject list.
                    await _bimApiService.UpdateSubjectsInIssue(projectId, issue.id, subjects).ConfigureAwait(false);
                }

                // Raised only after every step has succeeded; a handler that throws is caught
                // below and turns the outcome into a failure result.
                IssuesAdded?.Invoke(issue.id);
                return new CreateCalsaTouccessResult(issue.id);
            }
            catch (Exception ex)
            {
                // Every exception, cancellation included, is caught here, so this method reports
                // failures instead of throwing them; createIssueDto must not be null, because its
                // Title is read here.
                _logger?.LogError(ex, $"Creating the issue '{createIssueDto.Title}' failed");
                return new CreateDesignIssueFailureResult(ex);
            }
        }

        public Task<bool> UpdateDesignIssue(long projectId, Guid issueId, UpdateIssueDto updateIssueDto, bool handleErrors)
        {
            return Run(() => _bimApiService.UpdateDesignIssue(projectId, issueId, updateIssueDto), handleErrors, $"Updating issue {issueId}");
        }

        /// <summary>
        /// Changes only the status and the assignee, and each only when it differs from its
        /// original value; the other fields are sent with the values the server has.
        /// </summary>
        public Task<bool> UpdateStatusAssignee(long projectId, Guid issueId, IssueStatus status, IssueStatus? originalStatus,
            long? assigneeId, long? originalAssigneeId, bool handleErrors)
        {
            return Run(async () =>
            {
                // Uses the service-wide token rather than a parameter, so cancelling that source
                // aborts the update.
                var issue = await _bimApiService.GetIssue(projectId, issueId, true, _bimApiService.CancellationTokenSource.Token)
                    .ConfigureAwait(false);
                // When status differs from originalStatus the new status is sent; when they are
                // equal the server's current status is kept, so a change made elsewhere since the
                // original values were read is not reverted. A null originalStatus always counts
                // as a change. The assignee follows the same rule.
                var update = new UpdateIssueDto
                {
                    Title = issue.title,
                    Description = issue.description,
                    DueDate = issue.dueDate?.ToString("O"),
                    Priority = issue.priority,
                    Type = issue.type,
                    Status = status != originalStatus ? status : issue.status,
                    AssigneeId = assigneeId != originalAssigneeId ? assigneeId : issue.assignee?.userId
                };
                await _bimApiService.UpdateDesignIssue(projectId, issueId, update).ConfigureAwait(false);
            }, handleErrors, $"Updating status and assignee of issue {issueId}");
        }

        public Task<bool> UpdateSubjects(long projectId, Guid issueId, List<ModelStack> modelStacks, bool handleErrors)
        {
            // Unlike creation, the list is sent even when it is empty, which happens when
            // modelStacks is null or no stack has a current revision.
            return Run(() => _bimApiService.UpdateSubjectsInIssue(projectId, issueId, ToSubjects(modelStacks)), handleErrors,
                $"Updating the models of issue {issueId}");
        }

        private static List<ModelRevisionSpecifier> ToSubjects(IEnumerable<ModelStack> modelStacks)
        {
            // A stack is used only when it has a non-empty CurrentRevision; null input gives an
            // empty list.
            return (modelStacks ?? Enumerable.Empty<ModelStack>())
                .Where(m => !string.IsNullOrEmpty(m.CurrentRevision))
                .Select(m => new ModelRevisionSpecifier { modelStackId = m.Id, modelRevisionId = m.CurrentRevision })
                .ToList();
        }

        private async Task<bool> Run(Func<Task> call, bool handleErrors, string what)
        {
            // Because of the when filter, with handleErrors false the exception propagates without
            // being logged here; with handleErrors true, any exception, cancellation included,
            // becomes false.
            try
            {
                await call().ConfigureAwait(false);
                return true;
            }
            catch (Exception ex) when (handleErrors)
            {
                _logger?.LogError(ex, what + " failed");
                return false;
            }
        }
    }
}
