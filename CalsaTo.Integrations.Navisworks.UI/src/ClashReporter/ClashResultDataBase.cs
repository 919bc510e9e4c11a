/*
 * Common fields for a clash result or group read from a test; Status has already been translated
 * to the DTO enum.
 */
using CalsaTo.Integrations.Common.Dtos.Clashes;
using CalsaTo.Integrations.Common.Dtos.Clashes.Enums;
using System;

namespace CalsaTo.Integrations.Navisworks.UI.ClashReporter
{
    public abstract class ClashResultDataBase
    {
        public Guid TestId { get; set; }

        public Guid Id { get; set; }

        public string AssignedTo { get; set; }

        public string Description { get; set; }

        public string DisplayName { get; set; }

        public ClashResultStatus Status { get; set; }
    }
}
