using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;
using CalsaTo.Integrations.Revit.UI.Services;
using Model = CalsaTo.Integrations.Mvvm.ModelsAssociation.Models.Model;

namespace CalsaTo.Integrations.Mvvm.Revit.ModelsAssociation.Services;

/// <summary>
/// Lists host models for mapping: the documents open in Revit, each under its title and the GUID it was created
/// with. Revit hides no document, so hidden ones are never left out.
/// </summary>
public class RevitModelsProvider : ModelsProvider
{
    private readonly RevitApplicationUiService _applicationUiService;

    public RevitModelsProvider(IBimApiService bimApiService, RevitApplicationUiService applicationUiService)
        : base(bimApiService)
    {
        _applicationUiService = applicationUiService;
    }

    /// <summary>
    /// Until Revit has initialised there is no application, and so no open document.
    /// </summary>
    public override IList<Model> GetModels(bool includeHidden)
    {
        var documents = _applicationUiService.UiApplication?.Application.Documents.Cast<Document>() ?? Enumerable.Empty<Document>();
        return documents.Select(document => new Model { FileName = document.Title, Guid = document.CreationGUID }).ToList();
    }
}
