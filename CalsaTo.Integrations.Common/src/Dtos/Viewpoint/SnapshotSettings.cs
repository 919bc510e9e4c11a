/*
 * Offers two 16:9 presets: a 1920 by 1080 image at JPEG quality 90, and a 960 by 540 image at
 * quality 60.
 */
namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    /// <summary>
    /// Size and quality of a viewpoint screenshot.
    /// </summary>
    public class SnapshotSettings
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public long JpegQuality { get; set; }

        public static SnapshotSettings CreateHighQuality() => new SnapshotSettings { Width = 1920, Height = 1080, JpegQuality = 90 };

        public static SnapshotSettings CreateLowQuality() => new SnapshotSettings { Width = 960, Height = 540, JpegQuality = 60 };
    }
}
