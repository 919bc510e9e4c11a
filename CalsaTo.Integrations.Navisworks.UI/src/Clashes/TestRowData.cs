/*
 * Holds one clash-test grid row: the test's id, name, tick state and status, plus its clash counts
 * per status. TestToTestRowDataConverter fills it.
 */
using System;

namespace CalsaTo.Integrations.Navisworks.UI.Clashes
{
    /// <summary>
    /// One row of the clash tests grid.
    /// </summary>
    public class TestRowData
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool Selected { get; set; }

        public string Status { get; set; }

        public int Clashes { get; set; }

        public int New { get; set; }

        public int Active { get; set; }

        public int Reviewed { get; set; }

        public int Approved { get; set; }

        public int Resolved { get; set; }
    }
}
