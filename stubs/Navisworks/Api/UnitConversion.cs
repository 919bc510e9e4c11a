// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

namespace Autodesk.Navisworks.Api
{
    public static class UnitConversion
    {
        /// <summary>The factor that turns a length in <paramref name="from"/> into one in <paramref name="to"/>.</summary>
        public static double ScaleFactor(Units from, Units to) => InMeters(from) / InMeters(to);

        private static double InMeters(Units unit) => unit == Units.Feet ? 0.3048 : 1;
    }
}
