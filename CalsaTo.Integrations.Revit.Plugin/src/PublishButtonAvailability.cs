using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CalsaTo.Integrations.Revit.Plugin;

/// <summary>
/// Decides whether the publish command is enabled, given the active Revit document.
/// </summary>
public class PublishButtonAvailability : IExternalCommandAvailability
{
    /// <summary>
    /// Returns false with no active document or for a family document; true for any other open
    /// document.
    /// </summary>
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
    {
        // Only available when a document is active and it's not a family document
        if (applicationData.ActiveUIDocument == null || 
            applicationData.ActiveUIDocument.Document == null ||
            applicationData.ActiveUIDocument.Document.IsFamilyDocument)
        {
            return false;
        }
        
        return true;
    }
}
