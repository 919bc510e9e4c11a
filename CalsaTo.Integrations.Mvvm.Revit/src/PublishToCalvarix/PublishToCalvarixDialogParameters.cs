/*
 * Bundles a dialog's inputs: document title, sheets, model formats with availability flags, a host
 * version string and a sheet-title handler.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CalsaTo.Integrations.Mvvm.Revit.PublishToCalvarix;

public class PublishToCalvarixDialogParameters
{
    public string DocumentTitle { get; set; }
    public List<ViewSheet> Sheets { get; set; }
    public List<AvailableModelFormat> AvailableModelFormats { get; set; }
    public string RevitVersion { get; set; }
    public ISheetTitleHandler SheetTitleHandler { get; set; }
}
