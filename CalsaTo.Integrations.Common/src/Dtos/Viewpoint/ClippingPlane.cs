/*
 * Defines a clipping plane by a point on it and its normal direction.
 */
namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    public class ClippingPlane
    {
        public PointOrDirection Position { get; set; }
        public PointOrDirection Normal { get; set; }
    }
}
