namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// The outcome of IssueService.CreateDesignIssue: a CreateCalsaTouccessResult or a
    /// CreateDesignIssueFailureResult.
    /// </summary>
    public abstract class CreateDesignIssueResult
    {
        public abstract bool Success { get; }
    }
}
