using System;

namespace CalsaTo.Integrations.Revit.UI.Geometry
{
    /// <summary>
    /// Counter-clockwise rotation about the origin in the XY plane by an angle in radians.
    /// </summary>
    public class AngleRotationParameters
    {
        private readonly double _cos;
        private readonly double _sin;

        public AngleRotationParameters() : this(0)
        {
        }

        public AngleRotationParameters(double angle)
        {
            _cos = Math.Cos(angle);
            _sin = Math.Sin(angle);
        }

        public Point2D Rotate(Point2D point)
        {
            return new Point2D(point.X * _cos - point.Y * _sin, point.X * _sin + point.Y * _cos);
        }
    }
}
