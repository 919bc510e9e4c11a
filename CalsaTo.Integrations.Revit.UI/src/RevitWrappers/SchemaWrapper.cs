namespace CalsaTo.Integrations.Revit.UI.RevitWrappers;

public interface SchemaWrapper
{
}
