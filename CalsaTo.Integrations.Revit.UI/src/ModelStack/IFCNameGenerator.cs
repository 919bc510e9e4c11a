/*
 * Derives the IFC file name from the document title minus its extension; for example, Tower.rvt
 * gives Tower.
 */
using System.IO;
using CalsaTo.Integrations.Revit.UI.RevitWrappers;

namespace CalsaTo.Integrations.Revit.UI.ModelStack
{
    public class IFCNameGenerator
    {
        public virtual string GenerateName(DocumentWrapper doc)
        {
            return Path.GetFileNameWithoutExtension(doc.GetTitle()) ;
        }
    }
}
