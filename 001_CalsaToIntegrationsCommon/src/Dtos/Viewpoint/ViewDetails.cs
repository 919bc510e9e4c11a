namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    public class ViewDetails
    {
        public ViewpointScreenshot Screenshot { get; set; }
    }
}
