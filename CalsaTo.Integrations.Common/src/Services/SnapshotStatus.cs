namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// The outcome of fetching one viewpoint with its image.
    /// </summary>
    public enum SnapshotStatus
    {
        Loaded,
        NotAvailable,
        Failed
    }
}
