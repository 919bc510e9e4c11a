namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    /// <summary>
    /// The image of a viewpoint: the encoded picture (PNG or JPEG) and its name.
    /// </summary>
    public class ViewpointScreenshot
    {
        public byte[] Screenshot { get; set; }

        public string Name { get; set; }
    }
}
