/*
 * Declares an entry point that runs the publish interaction for a wrapped Revit document.
 */
using CalsaTo.Integrations.Revit.UI.RevitWrappers;

namespace CalsaTo.Integrations.Revit.UI.ModelStack;

public interface IPublishInteractionFlow
{
    void ExecuteFlow(DocumentWrapper document);
}
