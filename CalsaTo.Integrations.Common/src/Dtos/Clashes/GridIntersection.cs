/*
 * Pairs two grid lines, each an IfcElement that carries only a name.
 */
namespace CalsaTo.Integrations.Common.Dtos.Clashes
{
    public class GridIntersection
    {
        public IfcElement Line1 { get; set; }

        public IfcElement Line2 { get; set; }
    }
}
