using CalsaTo.Integrations.Revit.UI.RevitWrappers;
using System.Threading;

namespace CalsaTo.Integrations.Revit.UI.ModelStack;

/// <summary>
/// Manages the publication of models from the Revit environment to the external service Calvarix.
/// </summary>
public interface ModelPublisherService
{
    /// <summary>
    /// Publishes the current model to Calvarix.
    /// </summary>
    ///<param name="document">The document to publish.</param>
    /// <param name="uploadParameters">The parameters required to upload</param>
    ///<param name="cancellationTokenSource">The CancellationTokenSource of the publication. It's only used to show a progress feedback.</param>
    void Publish(DocumentWrapper document, ModelRevisionUploadParameters uploadParameters, CancellationTokenSource cancellationTokenSource = null);
}
