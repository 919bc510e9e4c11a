using Autodesk.Revit.DB;
using CalsaTo.Integrations.Revit.UI.Geometry;
using System.Collections.Generic;
using System.Linq;

namespace CalsaTo.Integrations.Revit.UI.Sectioning
{
    /// <summary>
    /// Holds the extents of the document's model elements, with their XY corners rotated by the given parameters,
    /// and tells whether a clipping plane removes any part of them.
    /// </summary>
    public class BoundingBoxManager
    {
        private const double Epsilon = 1e-9;

        private readonly List<XYZ> _corners;

        public BoundingBoxManager(Document document, AngleRotationParameters rotationParameters)
        {
            var boxes = RevitApiUtilities.GetElementsCollectorByDocumentCategories(document)
                                         .Select(element => element.get_BoundingBox(null))
                                         .Where(box => box != null)
                                         .ToList();
            _corners = new List<XYZ>();
            if (boxes.Count == 0)
            {
                return;
            }

            var min = new XYZ(boxes.Min(b => b.Min.X), boxes.Min(b => b.Min.Y), boxes.Min(b => b.Min.Z));
            var max = new XYZ(boxes.Max(b => b.Max.X), boxes.Max(b => b.Max.Y), boxes.Max(b => b.Max.Z));
            foreach (var x in new[] { min.X, max.X })
            {
                foreach (var y in new[] { min.Y, max.Y })
                {
                    var rotated = rotationParameters.Rotate(new Point2D(x, y));
                    _corners.Add(new XYZ(rotated.X, rotated.Y, min.Z));
                    _corners.Add(new XYZ(rotated.X, rotated.Y, max.Z));
                }
            }
        }

        /// <summary>
        /// True when some part of the model lies on the side of the plane its normal points to, i.e. the plane
        /// clips something away. Without model extents every plane is kept.
        /// </summary>
        public bool CanPlaneCutBoundingBox(XYZ point, XYZ normal)
        {
            return _corners.Count == 0 || _corners.Any(corner => (corner - point).DotProduct(normal) > Epsilon);
        }
    }
}
