/*
 * A ribbon command bound as an ICommand: it opens the project chooser form and passes the chosen
 * project to the connection state controller.
 */
using System;
using System.Windows.Forms;
using System.Windows.Input;
using CalsaTo.Integrations.Common.UI.Forms;

namespace CalsaTo.Integrations.Revit.Plugin.Commands
{
    /// <summary>
    /// The "…" ribbon button: opens the project list and switches to the chosen project.
    /// </summary>
    public class ExternalCommandLaunchProjectList : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // Executable only once the plug-in instance exists.
            return CalsaTo.Instance != null;
        }

        public void Execute(object parameter)
        {
            var calsaTo = CalsaTo.Instance;
            // Ignored unless it is invoked from a ribbon button while the plug-in is running.
            if (!(parameter is Autodesk.Windows.RibbonButton) || calsaTo == null)
            {
                return;
            }

            // Exceptions from the form go to HandleError instead of reaching the ribbon.
            calsaTo.ExceptionService.Execute<Exception>(() =>
            {
                using var form = new ProjectListChooserForm(calsaTo.ContainerProvider);
                // Only OK changes the project; cancelling keeps the current one.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    calsaTo.UiConnectionStateController.UpdateProjectChanged(form.SelectedProjectId, form.SelectedProjectName);
                }
            }, calsaTo.HandleError);
        }
    }
}
