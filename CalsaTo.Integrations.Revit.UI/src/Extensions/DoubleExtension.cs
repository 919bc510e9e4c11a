/*
 * Converts lengths between meters and Revit's internal length unit, feet; for example, 1.0 meter
 * becomes about 3.2808 feet.
 */
using Autodesk.Revit.DB;

namespace CalsaTo.Integrations.Revit.UI.Extensions;

internal static class DoubleExtension
{
	private static ForgeTypeId Meters => UnitTypeId.Meters;

	internal static double ConvertMetersIntoFeet(this double meters)
	{
		return UnitUtils.ConvertToInternalUnits(meters, Meters);
	}

	internal static double ConvertFeetIntoMeters(this double feet)
	{
		return UnitUtils.ConvertFromInternalUnits(feet, Meters);
	}
}
