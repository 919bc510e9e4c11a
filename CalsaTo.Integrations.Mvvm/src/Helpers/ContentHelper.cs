/*
 * Turns raw image bytes into a frozen WPF BitmapImage. Null or empty input gives null.
 */
using System.Windows.Media.Imaging;

namespace CalsaTo.Integrations.Mvvm.Helpers;

public static class ContentHelper
{
    public static BitmapImage CreateImageFromByteArray(byte[] imageData)
    {
        if (imageData == null || imageData.Length == 0) 
            return null;

        var image = new BitmapImage();
        using (var mem = new System.IO.MemoryStream(imageData))
        {
            mem.Position = 0;
            image.BeginInit();
            image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
            // OnLoad decodes the whole stream during EndInit, so the image stays usable after the
            // MemoryStream is disposed at the end of the using block.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = null;
            image.StreamSource = mem;
            image.EndInit();
        }
        // Freezing makes the bitmap read-only, so it can be handed across threads.
        image.Freeze();
        return image;
    }
}
