/*
 * Turns a COM IPicture into a .NET image through AxHost.GetPictureFromIPicture, which is
 * protected, so a private AxHost subclass exposes it through one shared static instance.
 */
using System;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Navisworks.UI
{
	public static class ImageUtilities
	{
		public static object ConvertFromIPicture(object image)
		{
			return ImageUtilities.ImageOLEConverter.Instance.ConvertFromIPicture(image);
		}

		private class ImageOLEConverter : AxHost
		{
			public static readonly ImageUtilities.ImageOLEConverter Instance = new ImageUtilities.ImageOLEConverter();

			public ImageOLEConverter() : base(new Guid().ToString())
			{
			}

			public object ConvertFromIPicture(object image)
			{
				return AxHost.GetPictureFromIPicture(image);
			}
		}
	}
}
