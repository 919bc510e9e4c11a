/*
 * Event data carrying a progress percentage, stored as given with no range enforced.
 */
using System;

namespace CalsaTo.Integrations.Common
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int percentage)
        {
            Percentage = percentage;
        }

        public int Percentage { get; }
    }
}
