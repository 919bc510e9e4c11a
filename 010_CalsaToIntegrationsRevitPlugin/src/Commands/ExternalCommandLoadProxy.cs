using System;
using System.Threading.Tasks;
using Autodesk.Revit.UI;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Base of the ribbon commands Revit creates by class name: the command runs on the CalsaTo instance of the
    /// plug-in's load context. Revit gets Succeeded at once; the work runs on, and its errors go to HandleError.
    /// The same class tells Revit whether its button is available.
    /// </summary>
    public abstract class ExternalCommandLoadProxy : IExternalCommand, IExternalCommandAvailability
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var calsaTo = CalsaTo.Instance;
            if (calsaTo == null)
            {
                message = "The CalsaTo plug-in is not started.";
                return Result.Failed;
            }

            _ = calsaTo.ExceptionService.ExecuteAsyncVoid<Exception>(() => ExecuteAsync(calsaTo, commandData), calsaTo.HandleError);
            return Result.Succeeded;
        }

        public virtual bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return CalsaTo.Instance != null;
        }

        protected abstract Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData);
    }
}
