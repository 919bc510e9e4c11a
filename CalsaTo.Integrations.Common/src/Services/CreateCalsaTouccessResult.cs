/*
 * Successful issue-creation result carrying the id of the issue the server created.
 */
using System;

namespace CalsaTo.Integrations.Common.Services
{
    public class CreateCalsaTouccessResult : CreateDesignIssueResult
    {
        public CreateCalsaTouccessResult(Guid issueId)
        {
            IssueId = issueId;
        }

        public override bool Success => true;
        public Guid IssueId { get; }
    }
}
