/*
 * Declares a strategy that supplies model revision upload parameters without taking any input.
 */
namespace CalsaTo.Integrations.Revit.UI.ModelStack;

public interface ModelRevisionUploadParametersRetrievalStrategy
{
    ModelRevisionUploadParameters RetrieveUploadParameters();
}
