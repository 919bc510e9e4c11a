/*
 * Holds selected sheets plus one string per model format; the dictionary key allows each format at
 * most once.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CalsaTo.Integrations.Mvvm.Revit.PublishToCalvarix.Enums;

namespace CalsaTo.Integrations.Mvvm.Revit.PublishToCalvarix;

public class PublishToCalvarixDialogResultParameters
{
    public List<ViewSheet> Sheets { get; set; }
    public Dictionary<ModelFormat, string> ModelFormats { get; set; }
}
