/*
 * Identifies one element in a clash by its IFC GUID string and its name.
 */
namespace CalsaTo.Integrations.Common.Dtos.Clashes
{
    public class Item
    {
        public string IfcGuid { get; set; }

        public string Name { get; set; }
    }
}
