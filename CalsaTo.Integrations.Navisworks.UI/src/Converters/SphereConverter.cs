/*
 * Rescales a sphere from meters into model units by dividing its position and radius by the camera
 * manager's units-to-meters factor.
 */
using CalsaTo.Integrations.Common.Geometry;

namespace CalsaTo.Integrations.Navisworks.UI.Converters
{
    internal static class SphereConverter
    {
        internal static Sphere ConvertFromMetersIntoUnits(Sphere sphere, NavisworksCameraManager cameraManager)
        {
            // E.g. a factor of 0.5 turns a 2 m radius into 4 units.
            var scaleFactor = 1 / cameraManager.GetUnitsToMetersScaleFactor();
            var position = sphere.Position * scaleFactor;
            var radius = sphere.Radius * scaleFactor;
            return new Sphere(position, radius);
        }
    }
}
