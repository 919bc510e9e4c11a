/*
 * Exports a document to an IFC file in a given folder using one options object, and turns any
 * export exception or a false result into an ExportFailedException.
 */
using System;
using System.IO;
using CalsaTo.Integrations.Revit.UI.RevitWrappers;

namespace CalsaTo.Integrations.Revit.UI.ModelStack
{
    public class IFCExporterImpl : IFCExporter
    {
        private IFCExportOptionsWrapper ifcExportOptions;

        public IFCExporterImpl(IFCExportOptionsWrapper ifcExportOptions)
        {
            this.ifcExportOptions = ifcExportOptions;
        }

        public string ExportIFC(DocumentWrapper doc, string folder, string name, bool includeSiteElevation)
        {
            bool success;
            try
            {
                // The options object is shared by every call, so the site elevation flag is set
                // again on each export.
                ifcExportOptions.includeSiteElevation(includeSiteElevation);
                success = doc.Export(folder, name, ifcExportOptions);
            }
            catch (Exception ex)
            {
                throw new ExportFailedException(ex.Message);
            }
            if (!success)
            {
                throw new ExportFailedException("Could not export IFC file");
            }

            // The returned path is the folder joined with name plus .ifc; for example, folder C:\t
            // and name Model give C:\t\Model.ifc.
            return Path.Combine(folder, name + ".ifc");
        }
    }
}
