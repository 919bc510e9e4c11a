// Stand-in for the Autodesk.Revit.DB geometry types (RevitAPI.dll): plain vector maths, written from the calls the project makes.
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() : this(0, 0, 0) { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public static XYZ Zero => new XYZ();
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double this[int index] => index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new ArgumentOutOfRangeException(nameof(index));

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double f) => a.Multiply(f);
        public static XYZ operator /(XYZ a, double f) => a.Divide(f);

        public XYZ Add(XYZ other) => this + other;
        public XYZ Subtract(XYZ other) => this - other;
        public XYZ Multiply(double f) => new XYZ(X * f, Y * f, Z * f);
        public XYZ Divide(double f) => new XYZ(X / f, Y / f, Z / f);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public double DistanceTo(XYZ o) => (this - o).GetLength();
        public XYZ Normalize() { var l = GetLength(); return l == 0 ? new XYZ() : Divide(l); }
        public bool IsZeroLength() => GetLength() < 1e-9;
        public bool IsAlmostEqualTo(XYZ o) => DistanceTo(o) < 1e-9;

        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public class Transform
    {
        private readonly XYZ[] basis = { XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ };

        public static Transform Identity => new Transform();

        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ BasisX { get => basis[0]; set => basis[0] = value; }
        public XYZ BasisY { get => basis[1]; set => basis[1] = value; }
        public XYZ BasisZ { get => basis[2]; set => basis[2] = value; }

        public XYZ get_Basis(int index) => basis[index];
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
    }

    public class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition; UpDirection = upDirection; ForwardDirection = forwardDirection;
        }

        public XYZ EyePosition { get; }
        public XYZ UpDirection { get; }
        public XYZ ForwardDirection { get; }
    }

    public class ProjectPosition
    {
        public ProjectPosition(double eastWest, double northSouth, double elevation, double angle)
        {
            EastWest = eastWest; NorthSouth = northSouth; Elevation = elevation; Angle = angle;
        }

        public double EastWest { get; set; }
        public double NorthSouth { get; set; }
        public double Elevation { get; set; }
        public double Angle { get; set; }
    }

    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId) { TypeId = typeId; }
        public string TypeId { get; }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("autodesk.unit.unit:meters-1.0.1");
    }

    public static class UnitUtils
    {
        private const double MetersPerFoot = 0.3048;

        // Internal units are feet.
        public static double ConvertToInternalUnits(double value, ForgeTypeId unit) => unit == UnitTypeId.Meters ? value / MetersPerFoot : value;
        /// <summary>
        /// Only the exact ForgeTypeId object held by UnitTypeId.Meters is converted, since it is
        /// compared by reference: 1 m becomes 1 / 0.3048 ≈ 3.2808 ft, and back. Any other unit
        /// passes through unchanged in this stub, unlike Revit, which converts every unit it
        /// supports.
        /// </summary>
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unit) => unit == UnitTypeId.Meters ? value * MetersPerFoot : value;
    }
}
