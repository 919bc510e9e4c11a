using System;
using CalsaTo.Integrations.Common.Geometry;

namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// Camera placement maths shared by the host viewers; angles are in radians.
    /// </summary>
    public static class CameraHelpers
    {
        /// <summary>
        /// The distance at which a perspective camera with the given vertical field of view sees
        /// exactly the frustum height.
        /// </summary>
        public static double CalculatePerspectiveCameraDistance(double frustumHeight, double fieldOfView)
            => frustumHeight / 2 / Math.Tan(fieldOfView / 2);

        /// <summary>
        /// The camera position that looks along the view direction at the point from the given
        /// distance.
        /// </summary>
        public static Vector3D CalculateTranslatedCameraPosition(Vector3D viewDirection, Vector3D pointToLook, double distance)
        {
            var length = Math.Sqrt(viewDirection.X * viewDirection.X + viewDirection.Y * viewDirection.Y + viewDirection.Z * viewDirection.Z);
            var offset = viewDirection * (distance / length);
            return new Vector3D(pointToLook.X - offset.X, pointToLook.Y - offset.Y, pointToLook.Z - offset.Z);
        }

        public static double CalculateHorizontalFieldOfView(double verticalFieldOfView, double aspectRatio)
            => 2 * Math.Atan(Math.Tan(verticalFieldOfView / 2) * aspectRatio);
    }
}
