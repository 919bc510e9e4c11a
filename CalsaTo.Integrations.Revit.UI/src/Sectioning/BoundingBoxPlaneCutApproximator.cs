using Autodesk.Revit.DB;
using CalsaTo.Integrations.Revit.UI.Extensions;
using System;

namespace CalsaTo.Integrations.Revit.UI.Sectioning
{
    /// <summary>
    /// Finds approximation of bounding box cut by a plane.
    /// </summary>
    internal class BoundingBoxPlaneCutApproximator
    {
        /// <summary>
        /// The upper limit of bounding box minimal corner.
        /// </summary>
        public XYZ BoundingBoxMin { get; set; }

        /// <summary>
        /// The lower limit of bounding box maximal corner.
        /// </summary>
        public XYZ BoundingBoxMax { get; set; }

        /// <summary>
        /// Non-zero positive angle threshold in radians below
        /// which angle between plane and line is defined to be small.
        /// </summary>
        public double SmallAngleThreshold { get; set; }

        private double _planeLineThresholdCos;

        /// <summary>
        /// Constructs bounding box.
        /// </summary>
        /// <param name="boundingBoxMin">Bounding box minimum.</param>
        /// <param name="boundingBoxMax">Bounding box maximum.</param>
        public BoundingBoxPlaneCutApproximator(XYZ boundingBoxMin, XYZ boundingBoxMax)
        {
            BoundingBoxMin = boundingBoxMin;
            BoundingBoxMax = boundingBoxMax;
        }

        private void PrecalculateForPlaneLineAngleSmall()
        {
            // Zero or negative thresholds are refused here, before any cut is computed.
            if (SmallAngleThreshold <= 0)
            {
                throw new InvalidOperationException("SmallAngleThreshold should be greater than 0");
            }

            // The plane-line angle is the complement of the normal-line angle, so a small
            // plane-line angle means |cos| of the normal-line angle below cos(pi/2 - threshold).
            // For a threshold of 0.1 rad the cutoff is about 0.0998.
            _planeLineThresholdCos = Math.Cos(0.5 * Math.PI - SmallAngleThreshold);
        }

        /// <summary>
        /// Checks by threshold if angle between plane and edge isn't sharp.
        /// </summary>
        /// <param name="lineDirection">Line direction vector.</param>
        /// <param name="planeUnitNormal">Unit plane normal.</param>
        /// <returns>True if the angle is smaller than threshold.</returns>
        private bool IsPlaneLineAngleSmall(XYZ lineDirection, XYZ planeUnitNormal)
        {
            // A zero-length edge gives no direction, so it counts as nearly parallel and the axis
            // is skipped.
            if (lineDirection.IsZeroLength()) return true;

            // Dividing by the edge length turns the dot product into the cosine against the unit
            // normal, so the edge direction need not be normalized.
            return Math.Abs(lineDirection.DotProduct(planeUnitNormal) / lineDirection.GetLength()) < _planeLineThresholdCos;
        }

        private double CalculateEdgePlaneIntersectionCoefficient(
            XYZ pointOnPlane,
            XYZ planeUnitNormal,
            XYZ edgeStart,
            XYZ edgeEnd)
        {
            var projEdgeStart = (pointOnPlane - edgeStart).DotProduct(planeUnitNormal);
            var projEdgeLine = (edgeEnd - edgeStart).DotProduct(planeUnitNormal);
            // Parameter t of the intersection along the edge: 0 is at edgeStart, 1 at edgeEnd, and
            // values outside [0, 1] lie beyond the edge. An edge parallel to the plane divides by
            // zero and gives an infinity or NaN.
            return projEdgeStart / projEdgeLine;
        }

        /// <summary>
        /// Shrinks the box along axis dirCoord to the part on the kept side of the plane, using the
        /// four box edges that run parallel to that axis.
        /// </summary>
        private void HandleCoordinate(int dirCoord, XYZ pointOnPlane, XYZ planeUnitNormal)
        {
            // Other existing coordinate indices.
            var rightCoord = (dirCoord + 1) % 3;
            var leftCoord = (dirCoord + 2) % 3;

            var edgeIntersectionCoefMin = -1.0;
            // For the line of the edge check if the angle with plane normal isn't sharp.
            // If this is a case, skip this line, otherwise, point not on plane may be returned.
            var firstEdge = true;
            // true if all edges are on the negative side of plane,
            // in other words, a plane normal starts negatively directional edges.
            var allNegative = false;
            XYZ edgeStart = new();
            XYZ edgeEnd = new();
            // Two values for each of the other two axes give the four parallel edges, for example
            // the x edges at (ymin,zmin), (ymin,zmax), (ymax,zmin) and (ymax,zmax).
            var minMaxValues = Enum.GetValues(typeof(Utilities.MinMax));
            foreach (Utilities.MinMax rightCoordMinMax in minMaxValues)
            {
                foreach (Utilities.MinMax leftCoordMinMax in minMaxValues)
                {
                    var edgeBoundingBoxMin = new double[] { 0, 0, 0 };
                    edgeBoundingBoxMin[rightCoord] = rightCoordMinMax == Utilities.MinMax.Min ? BoundingBoxMin[rightCoord] : BoundingBoxMax[rightCoord];
                    edgeBoundingBoxMin[leftCoord] = leftCoordMinMax == Utilities.MinMax.Min ? BoundingBoxMin[leftCoord] : BoundingBoxMax[leftCoord];
                    edgeBoundingBoxMin[dirCoord] = BoundingBoxMin[dirCoord];
                    edgeStart = new XYZ(edgeBoundingBoxMin[0], edgeBoundingBoxMin[1], edgeBoundingBoxMin[2]);

                    edgeBoundingBoxMin[dirCoord] = BoundingBoxMax[dirCoord];
                    edgeEnd = new XYZ(edgeBoundingBoxMin[0], edgeBoundingBoxMin[1], edgeBoundingBoxMin[2]);

                    // Use the first edge to define approach to the intersection
                    // so that other edges can participate in the calculations and redefine boundaries
                    if (firstEdge)
                    {
                        var edgeLine = edgeEnd - edgeStart;
                        // All four edges share one direction, so checking the first edge covers
                        // all of them. A plane nearly parallel to the axis leaves that axis uncut.
                        if (IsPlaneLineAngleSmall(edgeLine, planeUnitNormal))
                        {
                            return;
                        }

                        // All edges point the same way, so one sign test sets the side for all
                        // four. The starting value -1 or 2 sits outside [0, 1], so the first real
                        // t always replaces it in the Max or Min below.
                        allNegative = planeUnitNormal.DotProduct(edgeEnd - edgeStart) > 0;
                        edgeIntersectionCoefMin = allNegative ? -1 : 2;
                        firstEdge = false;
                    }

                    var edgeIntersectionCoef = CalculateEdgePlaneIntersectionCoefficient(
                        pointOnPlane,
                        planeUnitNormal,
                        edgeStart,
                        edgeEnd);
                    // The extreme t over the four edges is used, so the cut keeps a box that lies
                    // inside the exact cut region and never past it.
                    edgeIntersectionCoefMin = allNegative
                        ? Math.Max(edgeIntersectionCoefMin, edgeIntersectionCoef)
                        : Math.Min(edgeIntersectionCoefMin, edgeIntersectionCoef);
                }
            }

            // After the loop edgeStart and edgeEnd hold the last edge. Only their dirCoord values
            // are read, and those are the same for every edge.
            var newCoordValue = edgeStart[dirCoord] + (edgeEnd[dirCoord] - edgeStart[dirCoord]) * edgeIntersectionCoefMin;
            if (allNegative)
            {
                // When t is 1 or more the plane misses the box on this side and the max is left
                // unchanged. Likewise, t of 0 or less below leaves the min unchanged.
                if (edgeIntersectionCoefMin < 1)
                {
                    BoundingBoxMax = Utilities.SetCoordinate(BoundingBoxMax, dirCoord, newCoordValue);
                }
            }
            else
            {
                if (edgeIntersectionCoefMin > 0)
                {
                    BoundingBoxMin = Utilities.SetCoordinate(BoundingBoxMin, dirCoord, newCoordValue);
                }
            }
        }

        /// <summary>
        /// Cuts this bounding box by a plane. The result may be used as an approximation for bounding box being cut by a plane.
        /// This approximation always defines a subset of the exact definition of bounding box being cut by a plane.
        /// </summary>
        /// <param name="pointOnPlane">A point on plane.</param>
        /// <param name="unitNormal">Unit normal vector.</param>
        public void CutByPlane(
            XYZ pointOnPlane,
            XYZ unitNormal)
        {
            // A degenerate box of zero size has nothing to cut.
            if (BoundingBoxMin.IsAlmostEqualTo(BoundingBoxMax)) return;

            // The threshold cosine must be refreshed before the axes are handled, because
            // SmallAngleThreshold can change between calls.
            PrecalculateForPlaneLineAngleSmall();

            // Axes are handled in order, and each one reads bounds already narrowed by the
            // previous axes.
            for (var i = 0; i <= 2; ++i)
            {
                HandleCoordinate(i, pointOnPlane, unitNormal);
            }
        }
    }
}
