/*
 * Holds a clash position, converting the coordinates to metres when it is built from host units.
 */
namespace CalsaTo.Integrations.Common.Dtos.Clashes
{
    /// <summary>
    /// A clash position in metres.
    /// </summary>
    public class ClashPoint
    {
        public ClashPoint()
        {
        }

        /// <summary>
        /// Multiplies each coordinate by scaleToMetres; for example, x 2500 with scale 0.001 gives
        /// X 2.5.
        /// </summary>
        public ClashPoint(double x, double y, double z, double scaleToMetres)
        {
            X = x * scaleToMetres;
            Y = y * scaleToMetres;
            Z = z * scaleToMetres;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }
    }
}
