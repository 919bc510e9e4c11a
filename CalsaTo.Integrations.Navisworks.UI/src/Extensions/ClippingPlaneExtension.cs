/*
 * Converts a Navisworks clipping plane into the platform's ClipPlane DTO by flipping its normal
 * and taking the plane's offset along that flipped normal, divided by the given factor.
 */
using Autodesk.Navisworks.Api;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Navisworks.UI.Classes;

namespace CalsaTo.Integrations.Navisworks.UI.Extensions
{
    public static class ClippingPlaneExtension
    {
        public static ClipPlane GetClipPlane(this ClippingPlane clippingPlane, double unitsToMetersScaleFactor)
        {
            // Missing components count as zero, and negating each one flips the plane's side, so a
            // normal of (0, 0, 1) becomes (0, 0, -1).
            var normalX = (clippingPlane.Normal.X ?? 0) * -1d;
            var normalY = (clippingPlane.Normal.Y ?? 0) * -1d;
            var normalZ = (clippingPlane.Normal.Z ?? 0) * -1d;
            var normal = new Vector3D(normalX, normalY, normalZ);;
            var positionVector = new Vector3D(clippingPlane.Position.X ?? 0, clippingPlane.Position.Y ?? 0, clippingPlane.Position.Z ?? 0);
            // A normal of (0, 0, -1), a position with z = 3 and a factor of 0.5 give -3 / 0.5 =
            // -6.
            var distance = normal.Dot(positionVector) / unitsToMetersScaleFactor;

            var plane = new ClipPlane()
            {
                Distance = distance,
                Normal = new [] { normalX , normalY, normalZ }
            };
            return plane;
        }
    }
}
