/*
 * Failed issue-creation result that keeps the caught exception so the caller can inspect or report
 * it.
 */
using System;

namespace CalsaTo.Integrations.Common.Services
{
    public class CreateDesignIssueFailureResult : CreateDesignIssueResult
    {
        public CreateDesignIssueFailureResult(Exception exception)
        {
            Exception = exception;
        }

        public override bool Success => false;
        public Exception Exception { get; }
    }
}
