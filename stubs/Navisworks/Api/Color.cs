// Stand-in for the Autodesk Navisworks API (Autodesk.Navisworks.Api.dll), written from the plug-in's calls:
// plain in-memory data that a test or host example fills in; no CAD behaviour.

using System;

namespace Autodesk.Navisworks.Api
{
    public class Color
    {
        private readonly double[] _rgb;

        public Color(double r, double g, double b) => _rgb = new[] { r, g, b };

        public static Color FromByteRGB(byte r, byte g, byte b) => new Color(r / 255.0, g / 255.0, b / 255.0);

        /// <summary>Channel 0, 1 or 2 as a byte.</summary>
        public byte GetClampedByteValue(int index) => (byte)Math.Round(Math.Max(0, Math.Min(1, _rgb[index])) * 255);
    }
}
