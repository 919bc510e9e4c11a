namespace CalsaTo.Integrations.Common.Services
{
    /// <summary>
    /// How the installed plug-in stands against the update descriptor.
    /// </summary>
    public enum UpdateAvailability
    {
        NoUpdate,
        UpdateAvailable,
        MandatoryUpdate,
        UpdateDeadlineReached,
        ForcedUpdate,
        CriticalUpdate
    }
}
