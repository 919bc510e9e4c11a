/*
 * Declares reading saved viewpoints, applying one, and publishing a list of them to a project
 * asynchronously with progress reporting and cancellation.
 */
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.Models;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Common.UI.Interfaces
{
    public interface ISavedViewpointService
    {
        IEnumerable<SavedViewpoint> GetSavedViewPoints();
        void SetViewPoint(SavedViewpoint savedViewpoint);

        /// <summary>
        /// Due date, assignee and priority are nullable, so each can be left unset; type, model
        /// stacks and issue sets are passed once for the whole list.
        /// </summary>
        Task<IList<ImportResult<SavedViewpoint>>> PublishSavedViewpoints(IProgress<IProgressMessage> progress, long projectId, List<SavedViewpoint> savedViewpoints, IssueType type,
            List<ModelStack> modelStacks, DateTime? dueDate, long? assignToUser, List<Guid> issueSets, IssuePriority? issuePriority, CancellationToken cancellationToken);
    }
}
