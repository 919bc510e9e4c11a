using System.Collections.Generic;

namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    /// <summary>
    /// A saved view of the model as the server keeps it.
    /// </summary>
    public class BimViewpoint
    {
        public ViewDetails ViewDetails { get; set; }

        public GuidBatch VisibilityGuidBatch { get; set; }

        public GuidBatch SelectionGuidBatch { get; set; }

        public GuidBatch TransparencyGuidBatch { get; set; }

        public GuidBatch WireframeGuidBatch { get; set; }

        public List<ColorGroup> ColorGroups { get; set; }
    }
}
