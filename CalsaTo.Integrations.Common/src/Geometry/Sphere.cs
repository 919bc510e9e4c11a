namespace CalsaTo.Integrations.Common.Geometry
{
    public class Sphere
    {
        /// <summary>
        /// Radius is kept as given, zero or negative included.
        /// </summary>
        public Sphere(Vector3D position, double radius)
        {
            Position = position;
            Radius = radius;
        }

        public Vector3D Position { get; }

        public double Radius { get; }
    }
}
