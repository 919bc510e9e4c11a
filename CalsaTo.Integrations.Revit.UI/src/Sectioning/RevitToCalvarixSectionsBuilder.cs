/*
 * Turns a Revit section box into at most six clipping planes, one per box face. Each plane passes
 * through the box's max or min corner, with a normal along one box axis pointing away from the
 * opposite corner. The box transform maps it to model coordinates. It may be dropped when it
 * cannot cut the bounding box, may be re-expressed against the active project position, and has
 * its position converted from feet to meters.
 */
using Autodesk.Revit.DB;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Revit.UI.Extensions;
using CalsaTo.Integrations.Revit.UI.Geometry;
using System;
using System.Collections.Generic;

namespace CalsaTo.Integrations.Revit.UI.Sectioning
{
    public class RevitToCalvarixSectionsBuilder
    {
        /// <summary>
        /// When true, planes that the bounding box manager says cannot cut are left out of the
        /// result.
        /// </summary>
        public bool FilterRedundantPlanes { get; set; } = true;
        /// <summary>
        /// When true, planes stay in the document's internal coordinates instead of being
        /// inverse-transformed by the project position.
        /// </summary>
        public bool SkipSharedCoordinatesHandling { get; set; }

        private class CalculationParameters
        {
            public Transform Transform;
            public BoundingBoxManager BoundingBoxManager;
            public ProjectPosition ProjectPosition;
        }

        /// <summary>
        /// Transforms point coordinates from feet to meters
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private static XYZ FeetToMeters(XYZ point)
        {
            var result = new XYZ(point.X.ConvertFeetIntoMeters(),
                point.Y.ConvertFeetIntoMeters(),
                point.Z.ConvertFeetIntoMeters());

            return result;
        }

        private ClippingPlane BuildClippingPlane(XYZ point,
            XYZ normalStartSource,
            int normalStartCoordinateIndex,
            CalculationParameters parameters)
        {
            var normalDirectionSource = new XYZ();
            // Only the coordinate at the given index is set, so the normal lies along one box
            // axis; for example, index 2 with point z 10 and source z 0 gives (0, 0, 10).
            normalDirectionSource = Utilities.SetCoordinate(normalDirectionSource,
                normalStartCoordinateIndex,
                point[normalStartCoordinateIndex] - normalStartSource[normalStartCoordinateIndex]);
            // A zero extent on this axis, as in a flat box, gives no direction, so no plane is
            // built.
            if (normalDirectionSource.IsZeroLength()) return null;

            var internalPoint = Utilities.Transform(point, parameters.Transform);
            // Directions ignore the transform origin, so only the basis turns them, and
            // normalizing keeps the result a unit normal.
            var normalDirection = Utilities.Transform(normalDirectionSource, parameters.Transform, true);
            normalDirection = normalDirection.Normalize();

            if (FilterRedundantPlanes)
            {
                if (!parameters.BoundingBoxManager.CanPlaneCutBoundingBox(internalPoint, normalDirection))
                {
                    return null;
                }
            }

            if (!SkipSharedCoordinatesHandling)
            {
                // Uses the project position taken at the origin in BuildClippingPlanes.
                internalPoint = internalPoint.InverseTransformEyePosition(parameters.ProjectPosition);
                normalDirection = normalDirection.InverseTransformDirection(parameters.ProjectPosition.Angle);
            }            

            // Only the position changes units; the normal is a direction and is left as is.
            var position = FeetToMeters(internalPoint);
            
            if (normalDirection.IsZeroLength()) return null;

            return new ClippingPlane
            {
                Position = new PointOrDirection
                {
                    X = position.X,
                    Y = position.Y,
                    Z = position.Z
                },
                Normal = new PointOrDirection
                {
                    X = normalDirection.X,
                    Y = normalDirection.Y,
                    Z = normalDirection.Z,
                }
            };
        }

        /// <summary>
        /// Builds all planes that represent sectioning box.
        /// Plane directions are defined so that the section can cut out an artifact from the corresponding direction
        /// Sectioning box is represented by lower-left corner and upper-right corner of the box.
        /// </summary>
        /// <param name="document">Document with active project location.</param>
        /// <param name="sectionBox">Given cutting section box.</param>
        /// <returns>Collection of all planes that represent sectioning box.</returns>
        public List<ClippingPlane> BuildClippingPlanes(Document document, BoundingBoxXYZ sectionBox)
        {
            if (sectionBox == null)
            {
                throw new ArgumentNullException(nameof(sectionBox));
            }

            // One manager, transform and project position are shared by all six plane builds.
            var parameters = new CalculationParameters
            {
                BoundingBoxManager = new BoundingBoxManager(document, new AngleRotationParameters()),
                Transform = sectionBox.Transform,
                ProjectPosition = document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero)
            };

            // With false, planes pass through Max with normals of Max minus Min; with true the
            // roles swap, giving planes through Min that point the other way. Max-corner planes
            // therefore come first, each pass in x, y, z order.
            var boxMinEqualsMax = new List<bool> {false, true};
            var clippingPlanes = new List<ClippingPlane>();
            foreach (var boxMinEqualsMaxValue in boxMinEqualsMax)
            {
                var minTuple = boxMinEqualsMaxValue ? sectionBox.Min : sectionBox.Max;
                var maxTuple = boxMinEqualsMaxValue ? sectionBox.Max : sectionBox.Min;
                for (var i = 0; i <= 2; ++i)
                {
                    var clippingPlane = BuildClippingPlane(minTuple,
                        maxTuple,
                        i,
                        parameters);
                    if (null != clippingPlane)
                    {
                        clippingPlanes.Add(clippingPlane);
                    }
                }
            }

            return clippingPlanes;
        }
    }
}
