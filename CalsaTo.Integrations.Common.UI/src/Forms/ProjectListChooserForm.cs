/*
 * Lets the user pick one project from the connection controller's AllProjects in a modal dialog,
 * with the project whose id matches the app settings' SelectedProjectId preselected. Load fills
 * the list box, and the OK handler fills SelectedProjectName and SelectedProjectId only when it
 * also sets the dialog result to OK.
 */
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ListItem = CalsaTo.Integrations.Common.UI.Forms.ListItem;

namespace CalsaTo.Integrations.Common.UI.Forms
{
    public partial class ProjectListChooserForm : Form
    {
        private readonly UIConnectionStateController _uIConnectionStateController;
        private readonly IAppSettings _appSettings;

        public string SelectedProjectName { get; set; }
        public long SelectedProjectId { get; set; }

        public ProjectListChooserForm(IContainerProvider serviceProvider) 
        {
            InitializeComponent();
            _uIConnectionStateController = serviceProvider.Resolve<UIConnectionStateController>();
            _appSettings = serviceProvider.Resolve<IAppSettings>();
            // Localize the text
            Text = Properties.Resources.PROJECT_CHOOSER_TITLE;
            butCancel.Text = Properties.Resources.PROJECT_CHOOSER_CANCEL;
            butOk.Text = Properties.Resources.PROJECT_CHOOSER_OK;
        }
        private void ProjectListChooserForm_Load(object sender, EventArgs e)
        {
            LoadProjectList(_uIConnectionStateController.AllProjects.Select(ProjectListItem.FromProject));
        }

        private void LoadProjectList(IEnumerable<ProjectListItem> items)
        {
            lbProjects.Items.Clear();
            foreach (var p in items)
            {

                var selectedStageRev = _appSettings.SelectedProjectId == p.Id;
                // The id is kept as a string in each ListItem and is turned back into a number
                // with long.Parse when OK is clicked.
                var item = new ListItem(p.Text, p.Id.ToString()) { Selected = selectedStageRev };
                lbProjects.Items.Add(item);
                if (selectedStageRev)
                {
                    // If no id matches, nothing is selected.
                    lbProjects.SelectedItem = item; 
                }
            }
        }

        private void butOk_Click(object sender, EventArgs e)
        {
            var selectedItem = (ListItem)lbProjects.SelectedItem;
            if (selectedItem == null)
            {
                return;
            }

            // The designer gives the OK button DialogResult.Cancel, so the dialog closes as
            // cancelled unless a project other than the current one is chosen.
            if (_appSettings.SelectedProjectId != long.Parse(selectedItem.Value))
            {
                DialogResult = DialogResult.OK;
                SelectedProjectName = selectedItem.Text;
                SelectedProjectId = long.Parse(selectedItem.Value);
            }
        }
    }
}
