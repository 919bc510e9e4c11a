/*
 * Successful import of one object: Success is true, with the created issue's id and, when given,
 * its number.
 */
using System;

namespace CalsaTo.Integrations.Common.Models
{
    public class ImportResultSuccess<T> : ImportResult<T>
    {
        public ImportResultSuccess(T importObject, Guid issueId, string issueNumber = null)
            : base(importObject, true)
        {
            IssueId = issueId;
            IssueNumber = issueNumber;
        }

        public Guid IssueId { get; }
        public string IssueNumber { get; }
    }
}
