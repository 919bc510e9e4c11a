/*
 * Holds a 3D point or vector whose coordinates are each nullable.
 */
namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    public class PointOrDirection
    {
        public double? X { get; set; }
        public double? Y { get; set; }
        public double? Z { get; set; }
    }
}
