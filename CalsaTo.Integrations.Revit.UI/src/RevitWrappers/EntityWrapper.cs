/*
 * Declares string key-value access to the fields of a wrapped stored entity.
 */
namespace CalsaTo.Integrations.Revit.UI.RevitWrappers;

public interface EntityWrapper
{
    void SetValue(string key, string value);
    string GetValue(string key);
}
