using System;

namespace CalsaTo.Integrations.Common.Geometry
{
    public static class DegreesConverter
    {
        /// <summary>
        /// E.g. Math.PI / 2 gives 90; results are not wrapped to 0–360.
        /// </summary>
        public static double ConvertFromRadiansToDegrees(double radians) => radians * 180.0 / Math.PI;
    }
}
