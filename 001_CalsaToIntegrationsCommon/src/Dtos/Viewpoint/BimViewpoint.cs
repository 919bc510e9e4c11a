namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    /// <summary>
    /// A saved view of the model as the server keeps it.
    /// </summary>
    public class BimViewpoint
    {
        public ViewDetails ViewDetails { get; set; }
    }
}
