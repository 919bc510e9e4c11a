/*
 * Identifies a clash test result by a Guid together with a name.
 */
using System;

namespace CalsaTo.Integrations.Common.Dtos.Clashes
{
    public class TestResultId
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
