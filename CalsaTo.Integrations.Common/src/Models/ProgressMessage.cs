/*
 * Settable progress report; the parameterless constructor leaves Current at zero, and
 * RemainingTime stays null until set.
 */
using System;
using CalsaTo.Integrations.Common.Interfaces;

namespace CalsaTo.Integrations.Common.Models
{
    public class ProgressMessage : IProgressMessage
    {
        public ProgressMessage()
        {
        }

        public ProgressMessage(int current)
        {
            Current = current;
        }

        public int Current { get; set; }
        public TimeSpan? RemainingTime { get; set; }
    }
}
