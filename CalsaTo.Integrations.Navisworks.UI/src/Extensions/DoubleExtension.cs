/*
 * Converts a length in meters to feet using the Navisworks API's meters-to-feet scale factor.
 */
namespace CalsaTo.Integrations.Navisworks.UI.Extensions
{
    internal static class DoubleExtension
    {
        internal static double ConverMetersIntoFeet(this double meters)
        {
            return meters * Autodesk.Navisworks.Api.UnitConversion.ScaleFactor(Autodesk.Navisworks.Api.Units.Meters, Autodesk.Navisworks.Api.Units.Feet);
        }
    }
}
