/*
 * Carries one progress report: items done out of a total, and an estimated time left when one is
 * known.
 */
using System;

namespace CalsaTo.Integrations.Common.UI.Forms
{
    public class ProgressInformationChangedEventArgs : EventArgs
    {
        public ProgressInformationChangedEventArgs(int total, int current, TimeSpan? remainingTime)
        {
            Total = total;
            Current = current;
            RemainingTime = remainingTime;
        }

        public int Total { get; }
        public int Current { get; }
        /// <summary>
        /// Null when the sender gives no estimate; Percent does not use it.
        /// </summary>
        public TimeSpan? RemainingTime { get; }

        /// <summary>
        /// Fraction done, from 0 to 1; 0 while the total is 0.
        /// </summary>
        public double Percent => Total == 0 ? 0 : (double)Current / Total;
    }
}
