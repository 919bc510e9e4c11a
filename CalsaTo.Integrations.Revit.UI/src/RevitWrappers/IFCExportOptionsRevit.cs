/*
 * Holds one set of Revit IFC export options and sets the site elevation option as the text True or
 * False.
 */
using Autodesk.Revit.DB;

namespace CalsaTo.Integrations.Revit.UI.RevitWrappers
{
    public class IFCExportOptionsRevit : IFCExportOptionsWrapper
    {
        private IFCExportOptions ifcExportOptions;
        public IFCExportOptionsRevit()
        {
            ifcExportOptions = new IFCExportOptions();
        }

        internal IFCExportOptions IfcExportOptions => ifcExportOptions;

        public void includeSiteElevation(bool includeSiteElevation)
        {
            ifcExportOptions.AddOption("IncludeSiteElevation", includeSiteElevation.ToString());
        }
    }
}
