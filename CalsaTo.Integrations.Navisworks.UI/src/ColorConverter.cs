/*
 * Packs a Navisworks color into a 0xRRGGBB integer and unpacks it back, clamping each channel to a
 * byte on the way in.
 */
using Autodesk.Navisworks.Api;

namespace CalsaTo.Integrations.Navisworks.UI
{
	public static class ColorConverter
	{
		public static uint ColorToUint(Color color)
		{
			byte r = color.GetClampedByteValue(0);
			byte g = color.GetClampedByteValue(1);
			byte b = color.GetClampedByteValue(2);
			return ((uint)r << 16) + ((uint)g << 8) + ((uint)b);
		}
		
		public static Color ColorFromUint(uint color)
		{
			byte r = (byte)(color >> 16);
			byte g = (byte)(color >> 8);
			byte b = (byte)(color);
			return Color.FromByteRGB(r, g, b);
		}
	}
}
