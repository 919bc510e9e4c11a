/*
 * Refers to a model element by name alone; the empty constructor leaves Name null.
 */
namespace CalsaTo.Integrations.Common.Dtos.Clashes
{
    public class IfcElement
    {
        public IfcElement()
        {
        }

        public IfcElement(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
