/*
 * Rescales a sphere from meters to feet, converting its position and its radius by the same unit
 * change.
 */
using CalsaTo.Integrations.Common.Geometry;
using CalsaTo.Integrations.Revit.UI.Extensions;

namespace CalsaTo.Integrations.Revit.UI.Converters
{
    internal static class SphereConverter
    {
        internal static Sphere ConvertFromMetersIntoFeet(Sphere sphere)
        {
            // The position is multiplied by the feet value of one meter, so every component scales
            // by one shared factor.
            var positionInFeet = sphere.Position * DoubleExtension.ConvertMetersIntoFeet(1.0);
            var radiusInFeet = sphere.Radius.ConvertMetersIntoFeet();
            
            return new Sphere(positionInFeet, radiusInFeet);
        }
    }
}
