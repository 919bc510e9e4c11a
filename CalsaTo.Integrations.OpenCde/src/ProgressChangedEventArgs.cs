/*
 * Carries one progress update: a percentage and an optional remaining-time estimate.
 */
using System;


namespace CalsaTo.Integrations.OpenCde
{
    public class ProgressChangedEventArgs
    {
        public float ProgressPercentage { get; set; }

        public TimeSpan? RemainingTime { get; set; }
    }
}
