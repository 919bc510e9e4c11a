/*
 * Summary of one clash test: its identity, its translated test status, the total child count, and
 * per-status counters filled from raw Navisworks result statuses.
 */
using CalsaTo.Integrations.Common.Dtos.Clashes;
using CalsaTo.Integrations.Common.Dtos.Clashes.Enums;
using System;


namespace CalsaTo.Integrations.Navisworks.UI.ClashReporter
{
    public class ClashTestData
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public ClashTestStatus Status { get; set; }

        public int ClashesCount { get; set; }

        public int NewClashesCount { get; set; }

        public int ActiveClashesCount { get; set; }

        public int ReviewedClashesCount { get; set; }

        public int ApprovedClashesCount { get; set; }

        public int ResolvedClashesCount { get; set; }
    }
}
