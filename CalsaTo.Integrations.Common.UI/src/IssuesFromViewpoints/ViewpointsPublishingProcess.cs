/*
 * Runs one viewpoint publish through ISavedViewpointService and keeps its outcome for a later
 * GetResult call. StartAsync hands the shared progress provider to the service, then records
 * success, cancellation or failure in a task completion source and ends the provider with Complete
 * or Abort. GetResult only waits on that completion source, so it can be awaited before or after
 * StartAsync finishes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.UI.Interfaces;

namespace CalsaTo.Integrations.Common.UI.IssuesFromViewpoints
{
    public class ViewpointsPublishingProcess
    {
        private readonly PublishViewpointsUiProgressDataProvider _publishViewpointsUiProgressDataProvider;
        private readonly ISavedViewpointService _savedViewpointService;
        private readonly IApplicationLoggingService _applicationLoggingService;
        private readonly ErrorHandingService _errorHandingService;
        /// <summary>
        /// Completed once per instance, so an instance serves a single publish run; awaiting it
        /// yields the stored results, a cancellation or the stored error.
        /// </summary>
        private readonly TaskCompletionSource<IList<ImportResult<SavedViewpoint>>> _processResults =
            new TaskCompletionSource<IList<ImportResult<SavedViewpoint>>>();

        public ViewpointsPublishingProcess(
            PublishViewpointsUiProgressDataProvider publishViewpointsUiProgressDataProvider,
            ISavedViewpointService savedViewpointService,
            IApplicationLoggingService applicationLoggingService,
            ErrorHandingService errorHandingService)
        {
            _publishViewpointsUiProgressDataProvider = publishViewpointsUiProgressDataProvider;
            _savedViewpointService = savedViewpointService;
            _applicationLoggingService = applicationLoggingService;
            _errorHandingService = errorHandingService;
        }
        
        public async Task StartAsync(
            long selectedProjectId, 
            List<SavedViewpoint> savedViewpoints,
            IssueType issueType,
            List<ModelStack> selectedModelStacks,
            DateTime? dueDate,
            long? assigneeId,
            List<Guid> selectedIssueSets,
            IssuePriority? issuePriority,
            CancellationToken cancellationToken)
        {
            // Checked before the try block, so this exception reaches StartAsync's caller directly
            // instead of through GetResult, and no progress event is raised.
            if (issuePriority == IssuePriority.None)
            {
                throw new ArgumentException($"{nameof(issuePriority)} must be null instead of {IssuePriority.None}.");
            }
            try
            {
                // ConfigureAwait(false) lets the rest of the method run off the calling context,
                // so Complete and Abort may raise their events on a thread-pool thread.
                var results = await  _savedViewpointService.PublishSavedViewpoints(
                    _publishViewpointsUiProgressDataProvider,
                    selectedProjectId,
                    savedViewpoints, 
                    issueType,
                    selectedModelStacks,
                    dueDate,
                    assigneeId,
                    selectedIssueSets, 
                    issuePriority,
                    cancellationToken)
                    .ConfigureAwait(false);
                // The result is set before Complete, so a ProgressCompleted handler that awaits
                // GetResult finds the results already available.
                _processResults.SetResult(results);
                _publishViewpointsUiProgressDataProvider.Complete();
            }
            catch (Exception exception) when (
                exception is TaskCanceledException || exception is OperationCanceledException)
            {
                // Cancellation is logged, GetResult is cancelled and the progress is aborted.
                _applicationLoggingService.LogInformation($"Publish viewpoints. {exception.GetType()}.\n" +
                                                          $" StackTrace {exception.StackTrace}");
                // TrySetCanceled makes any later await of GetResult throw TaskCanceledException.
                _processResults.TrySetCanceled();
                _publishViewpointsUiProgressDataProvider.Abort();
            }
            catch (Exception exception)
            {
                // Other errors are not rethrown, so StartAsync finishes normally; GetResult
                // rethrows the error.
                _errorHandingService.HandleError(exception);
                _processResults.TrySetException(exception);
                _publishViewpointsUiProgressDataProvider.Abort();
            }
        }

        public async Task<IList<ImportResult<SavedViewpoint>>> GetResult()
        {
            // Only waits on the stored outcome and never starts a publish itself; on failure the
            // await rethrows the exception that StartAsync caught.
            return await _processResults.Task.ConfigureAwait(false);
        }
    }
}
