/*
 * Opens the project chooser dialog from a ribbon button and, if the user confirms with OK, passes
 * the chosen project id and name to the connection state controller.
 */
using Autodesk.Navisworks.Api.Plugins;
using CalsaTo.Integrations.Common.UI.Forms;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Navisworks.Plugin.Commands
{
    /// <summary>
    /// Command to open project list modal
    /// </summary>
	public class ExternalCommandLaunchProjectList : BaseCommand
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }
    
		public override void Execute(object parameter)
		{
            // Any parameter other than a ribbon button makes the command return without doing
            // anything.
            if (!(parameter is Autodesk.Windows.RibbonButton))
            {
                return;
			}

			// Exceptions thrown while showing the dialog or updating the project go to HandleError
			// instead of escaping Execute.
			ExceptionService.Execute<System.Exception>(() =>
			{
				var form = new ProjectListChooserForm(ContainerProvider);
				var dialogResult = form.ShowDialog();

				if (dialogResult == DialogResult.OK)
				{
					UiConnectionStateController.UpdateProjectChanged(form.SelectedProjectId, form.SelectedProjectName);
				}
			}, HandleError);
		}
	}
}
