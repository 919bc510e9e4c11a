/*
 * Holds the two elements that clash with each other.
 */
namespace CalsaTo.Integrations.Common.Dtos.Clashes
{
    public class Items
    {
        public Item Item1 { get; set; }

        public Item Item2 { get; set; }
    }
}
