/*
 * Exception raised when exporting the model to an IFC file fails.
 */
using System;

namespace CalsaTo.Integrations.Revit.UI.ModelStack
{
    public class ExportFailedException : Exception
    {
        public ExportFailedException(string message) : base(message)
        {
        }
    }
}
