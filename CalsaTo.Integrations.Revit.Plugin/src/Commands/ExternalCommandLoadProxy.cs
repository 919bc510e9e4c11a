using System;
using System.Threading.Tasks;
using Autodesk.Revit.UI;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// Base of the ribbon commands Revit creates by class name: the command runs on the CalsaTo instance of the
    /// plug-in's load context. Revit gets Succeeded at once; the work runs on, and its errors go to HandleError.
    /// The same class tells Revit whether its button is available; Revit asks that whenever it refreshes its ribbon,
    /// which is when a session the server no longer accepts is acted on, as Navisworks does at its state poll.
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
            var calsaTo = CalsaTo.Instance;
            if (calsaTo?.BimApiService.RequireDisconnect == true)
            {
                // Read before the logout, which resets it.
                var showReconnectWarning = calsaTo.BimApiService.ShowReconnectWarning;
                calsaTo.Logout();
                calsaTo.MessageBoxService.DisplayWarning(showReconnectWarning);
            }

            return calsaTo != null;
        }

        protected abstract Task ExecuteAsync(CalsaTo calsaTo, ExternalCommandData commandData);
    }
}
