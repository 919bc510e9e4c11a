/*
 * Carries what is known about one clash: the test result it came from, when it was created, the
 * distance, a level, the two items, a grid intersection and a point.
 */
using System;

namespace CalsaTo.Integrations.Common.Dtos.Clashes
{
    public class ClashMetadata
    {
        /// <summary>
        /// Stores every argument as given with no checks, so any reference argument may stay null.
        /// </summary>
        public ClashMetadata(TestResultId testResultId, DateTime createdUtc, double distance, IfcElement level, Items items, GridIntersection gridIntersection, ClashPoint clashPoint)
        {
            TestResultId = testResultId;
            CreatedUtc = createdUtc;
            Distance = distance;
            Level = level;
            Items = items;
            GridIntersection = gridIntersection;
            ClashPoint = clashPoint;
        }

        public TestResultId TestResultId { get; set; }

        public DateTime CreatedUtc { get; set; }

        /// <summary>
        /// In metres.
        /// </summary>
        public double Distance { get; set; }

        public IfcElement Level { get; set; }

        public Items Items { get; set; }

        public GridIntersection GridIntersection { get; set; }

        public ClashPoint ClashPoint { get; set; }
    }
}
