/*
 * Identifies an issue set by its Guid and name alone.
 */
using System;

namespace CalsaTo.Integrations.Common.Dtos
{
    public class IssueSetSummaryDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
