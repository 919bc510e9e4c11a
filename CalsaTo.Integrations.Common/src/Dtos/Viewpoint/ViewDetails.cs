/*
 * Gathers a viewpoint's screenshot, element state defaults, perspective or orthogonal camera,
 * clipping planes and clash centre; any of these may be null.
 */
using System.Collections.Generic;

namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    public class ViewDetails
    {
        public ViewpointScreenshot Screenshot { get; set; }

        public int Version { get; set; }

        public StateModels StateModels { get; set; }

        public PerspectiveCamera PerspectiveCamera { get; set; }

        public OrthogonalCamera OrthogonalCamera { get; set; }

        public List<ClippingPlane> ClippingPlanes { get; set; }

        public PointOrDirection ClashCenter { get; set; }
    }
}
