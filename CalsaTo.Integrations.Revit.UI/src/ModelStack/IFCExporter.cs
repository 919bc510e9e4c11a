using CalsaTo.Integrations.Revit.UI.RevitWrappers;

namespace CalsaTo.Integrations.Revit.UI.ModelStack;

/// <summary>
/// Export contract that writes the model as an IFC file into a caller-chosen folder.
/// </summary>
public interface IFCExporter
{
    /// <summary>
    /// Exports the given model to an IFC model file and returns the file path of the created IFC model file.
    /// </summary>
    /// <param name="doc">The RevitWrappers document.</param>
    /// <param name="folder">Directory of the model file.</param>
    /// <param name="name">Name for the model file.</param>
    /// <param name="includeSiteElevation">Indicates if the site elevation should be included during export.</param>
    ///<exception cref="System.ArgumentNullException">Thrown when the parameters are null</exception>
    /// <returns>Returns the file path of the created IFC model file if it is successful, and null otherwise.</returns>
    string ExportIFC(DocumentWrapper doc, string folder, string name, bool includeSiteElevation);
}
