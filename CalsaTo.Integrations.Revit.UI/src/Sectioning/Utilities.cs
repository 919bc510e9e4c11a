using Autodesk.Revit.DB;
using System;
using System.Linq;

namespace CalsaTo.Integrations.Revit.UI.Sectioning
{
    public static class Utilities
    {
        /// <summary>
        /// Applies the basis vectors as matrix columns and then adds the origin. With ignoreOrigin
        /// set, only the rotation and scale are applied, for direction vectors.
        /// </summary>
        public static XYZ Transform(XYZ pointOrVector, Transform transform, bool ignoreOrigin = false)
        {
            var x = pointOrVector.X;
            var y = pointOrVector.Y;
            var z = pointOrVector.Z;

            var q = transform.get_Basis(0);
            var w = transform.get_Basis(1);
            var e = transform.get_Basis(2);

            var xRes = x * q.X + y * w.X + z * e.X;
            var yRes = x * q.Y + y * w.Y + z * e.Y;
            var zRes = x * q.Z + y * w.Z + z * e.Z;

            if (!ignoreOrigin)
            {
                xRes += transform.Origin.X;
                yRes += transform.Origin.Y;
                zRes += transform.Origin.Z;
            }

            return new XYZ(xRes, yRes, zRes);
        }

        /// <summary>
        ///     Comparison of two doubles numbers with the specified precision.
        /// </summary>
        /// <param name="left">The first doubles number.</param>
        /// <param name="right">The second doubles number.</param>
        /// <param name="epsilon">Comparison precision.</param>
        /// <returns>0 if numbers are equal; -1 if right greater than left; 1 if right less than left.</returns>
        public static int DoubleCompare(double left, double right, double epsilon)
        {
            // The difference must be strictly below epsilon to count as equal. A difference of
            // exactly epsilon compares as unequal.
            if (Math.Abs(left - right) < epsilon) return 0;
            return left < right ? -1 : 1;
        }

        public enum PlaneOrientation
        {
            Default,
            Invalid,
            OXOrthogonal,
            OYOrthogonal,
            OZOrthogonal,
            XOYOrthogonal,
            General,
        }
        
        public enum MinMax
        {
            Max,
            Min,
        }

        /// <summary>
        /// Classifies a plane normal to one of orientation values.
        /// </summary>
        /// <param name="normal">A plane normal. It must be the unit vector.</param>
        /// <param name="epsilon">Precision for distinguishing vector coordinate value as zero.</param>
        /// <returns>Plane orientation.</returns>
        public static PlaneOrientation ClassifyPlaneOrientation(XYZ normal, double epsilon)
        {
            // Check orthogonal planes first
            var zeroCoords = Enumerable.Range(0, 3)
                .Select(i => DoubleCompare(normal[i], 0, epsilon) == 0)
                .ToList();
            var zeroCoordsCount = zeroCoords.Count(v => v);
            // A normal with every component near zero has no orientation.
            if (zeroCoordsCount == 3) return PlaneOrientation.Invalid;
            if (zeroCoordsCount == 2)
            {
                // With two components near zero, the remaining nonzero component names the axis
                // the normal lies along.
                if (!zeroCoords[0]) return PlaneOrientation.OXOrthogonal;
                if (!zeroCoords[1]) return PlaneOrientation.OYOrthogonal;
                return PlaneOrientation.OZOrthogonal;
            }
            if (zeroCoordsCount == 1)
            {
                // Only a near-zero Z qualifies as XOYOrthogonal. A single near-zero X or Y falls
                // through to General.
                if (zeroCoords[2]) return PlaneOrientation.XOYOrthogonal;
            }
            
            return PlaneOrientation.General;
        }

        /// <summary>
        /// XYZ is treated as a value here: a new instance is returned and the input is not changed.
        /// </summary>
        public static XYZ SetCoordinate(XYZ point, int index, double value)
        {
            switch (index)
            {
                case 0:
                    return new XYZ(value, point.Y, point.Z);
                case 1:
                    return new XYZ(point.X, value, point.Z);
                case 2:
                    return new XYZ(point.X, point.Y, value);
                default:
                    throw new ArgumentException($"Invalid index: {index}");
            }
        }
    }
}
