/*
 * Runs a modal dialog that collects where a model revision is published (project and model stack),
 * who may access it, and one IFC export option, then returns them as upload parameters.
 * GetUploadParameters shows the dialog and reads the controls only after Publish closes it with
 * OK. On load, the access group is collapsed and the combos are filled from the form state
 * service. Picking a model stack loads that stack's sharing state into _sharedUsers. The
 * project-wide checkbox switches between the collapsed group and the user list, and Add/Remove
 * edit _sharedUsers before the list view is refreshed from it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Revit.UI.DTOs;

namespace CalsaTo.Integrations.Revit.UI.Forms
{
    using ModelStack = CalsaTo.Integrations.Common.Models.ModelStack;

    public partial class ModelStackForm : Form
    {
        private readonly IBimApiService _client;
        private readonly IApplicationLoggingService _applicationLoggingService;
        private readonly ModelStackFormStateService _formStateService;
        private readonly IAppSettings _appSettings;
        /// <summary>
        /// Height saved by CollapseForm and restored by ExpandForm. Load collapses before any
        /// expand can happen, so a real height is stored first.
        /// </summary>
        private int _whoCanAccessGroupBoxHeight;

        /// <summary>
        /// Working set of share targets: replaced on model stack change, grown by Add, shrunk by
        /// Remove, and read by GetUploadParameters for user ids.
        /// </summary>
        private ISet<SharedUser> _sharedUsers =
            new HashSet<SharedUser>(); // Not marked readonly so we can reassign it when form state changes

        public ModelStackForm(
            IBimApiService bimApiService,
            ModelStackFormStateService formStateService,
            IApplicationLoggingService applicationLoggingService,
            IAppSettings appSettings)
        {
            _formStateService = formStateService;
            _client = bimApiService;
            _applicationLoggingService = applicationLoggingService;
            _appSettings = appSettings;
            InitializeComponent();
        }

        /// <summary>
        /// The combo is left disabled, so the project always comes from the id passed in. The entry
        /// is found by comparing against a Project that has only its Id set.
        /// </summary>
        private async Task PopulateProjectComboBox(long selectedProjectId)
        {
            ComboState<Project> comboState = await _formStateService.GetProjectComboState();
            projectComboBox.DataSource = comboState.Entries;
            projectComboBox.Enabled = false;

            SelectComboEntry(projectComboBox, new Project { Id = selectedProjectId });
        }

        /// <summary>
        /// Enablement comes from the combo state rather than from whether entries exist. With an
        /// empty id no entry is chosen explicitly, so any selection is the one the binding makes
        /// itself.
        /// </summary>
        private async void PopulateModelStackComboBox(long projectId, string selectedModelStackId)
        {
            ComboState<ModelStack> comboState =
                await _formStateService.GetModelStackComboState(projectId);
            modelStackComboBox.Enabled = comboState.Enabled;

            modelStackComboBox.DataSource = comboState.Entries;

            if (!string.IsNullOrEmpty(selectedModelStackId)) {
                SelectComboEntry(modelStackComboBox, new ModelStack { Id = selectedModelStackId });
            }
        }

        /// <summary>
        /// Call after every change to _sharedUsers. Clearing the selection keeps Remove from acting
        /// on items that no longer exist.
        /// </summary>
        public void PopulateSharedUsers()
        {
            sharedUsersListView.SharedUsers = _sharedUsers;
            sharedUsersListView.SelectedItems.Clear();
            sharedUsersListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Selects the first bound entry whose non-null Item equals the probe under T's equality.
        /// Nothing changes when there is no data source or no match. The cast requires DataSource
        /// to be a List&lt;ComboEntry&lt;T&gt;&gt;.
        /// </summary>
        private void SelectComboEntry<T>(ComboBox comboBox, T item) where T : IEquatable<T>
        {
            if (comboBox.DataSource == null) { return; }
            foreach (ComboEntry<T> entry in (List<ComboEntry<T>>)comboBox.DataSource) {
                if (entry.Item != null && EqualityComparer<T>.Default.Equals(entry.Item, item)) {
                    comboBox.SelectedItem = entry;
                    return;
                }
            }
        }

        private void Publish_Click(object sender, EventArgs e)
        {
            // Set before Close so GetUploadParameters can tell Publish apart from Cancel once
            // ShowDialog returns.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Awaiting the project combo first fills the model stack combo after it. Both use the
        /// project id from app settings, not the combo's selection.
        /// </summary>
        private async void PopulateFormControls()
        {
            await PopulateProjectComboBox(_appSettings.SelectedProjectId);
            PopulateModelStackComboBox(_appSettings.SelectedProjectId, String.Empty);
        }

        /// <summary>
        /// Blocks in ShowDialog. Returns null on Cancel, on closing the window, or when either
        /// selected entry has a null Item. For example, publishing to project P and stack S yields
        /// P's id and short name, S's id and display name, both checkbox states, every id in
        /// _sharedUsers and the current user.
        /// </summary>
        public ModelRevisionUploadParameters GetUploadParameters(IWin32Window windowHandle)
        {
            ShowDialog(windowHandle);
            if (DialogResult == DialogResult.OK ) {
                ComboEntry<Project> projectEntry = (ComboEntry<Project>)projectComboBox.SelectedItem;
                ComboEntry<ModelStack> modelStackEntry = (ComboEntry<ModelStack>)modelStackComboBox.SelectedItem;
                Project project = projectEntry.Item;
                ModelStack modelStack = modelStackEntry.Item;
                if (project != null && modelStack != null) {
                    ModelStackIdentifier destinationStack =
                        new (project.Id, modelStack.Id, project.ShortName, modelStack.DisplayName);
                    bool projectWideFlag = projectWideCheckBox.Checked;
                    // Ids are sent even when project-wide sharing is checked; the flag is passed
                    // alongside them.
                    List<long> sharedUsers = _sharedUsers.ToList().ConvertAll(user => user.userInfo.userId);
                    UserInfo userInfo = _client.GetCurrentUser();

                    ModelRevisionUploadParameters uploadParameters = new() {
                        DestinationStack = destinationStack,
                        ProjectWideFlag = projectWideFlag,
                        SharedUsers = sharedUsers,
                        UserInfo = userInfo,
                        ProjectName = project.ShortName,
                        IncludeSiteElevation = includeSiteElevationCheckBox.Checked
                    };

                    return uploadParameters;
                }
            }

            return null;
        }

        private void modelStackComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ModelStack selectedModelStack = modelStackComboBox.SelectedItem != null
                ? ((ComboEntry<ModelStack>)modelStackComboBox.SelectedItem).Item
                : null;

            // Changing projectWideCheckBox.Checked raises CheckedChanged, which resizes the access
            // group. Assigning the same value raises nothing.
            if (selectedModelStack != null) {
                ModelRevisionUploadFormInitialState initialState =
                    _formStateService.GetInitialFormStateForModelStack(selectedModelStack);
                _sharedUsers = initialState.SharedUsers;
                projectWideCheckBox.Checked = initialState.ProjectWideFlag;
                PopulateSharedUsers();
                publishButton.Enabled = true;
            } else {
                sharedUsersListView.SharedUsers = new HashSet<SharedUser>();
                publishButton.Enabled = false;
                projectWideCheckBox.Checked = true;
            }

            // Runs last because both updates read the selection and the checkbox just set above.
            UpdateSharedUsersListViewEnablement();
            UpdateProjectWideEnablement();
        }

        private void projectWideCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateSharedUsersListViewEnablement();
            ResizeForm();
        }

        /// <summary>
        /// The list and the Add button are usable only when sharing is per-user and a model stack
        /// is selected.
        /// </summary>
        private void UpdateSharedUsersListViewEnablement()
        {
            sharedUsersListView.Enabled = !ProjectWideSharingIsSelected && SelectedModelStack != null;
            addMoreUsersButton.Enabled = !ProjectWideSharingIsSelected && SelectedModelStack != null;
        }

        private void UpdateProjectWideEnablement()
        {
            projectWideCheckBox.Enabled = SelectedModelStack != null;
        }

        private void ResizeForm()
        {
            _applicationLoggingService.LogInformation("ModelStackForm ResizeForm");
            if (projectWideCheckBox.Checked) {
                CollapseForm();
            } else {
                ExpandForm();
            }
        }

        /// <summary>
        /// The height must be saved before shrinking so ExpandForm can restore it. The group's
        /// client height becomes the list view's top minus one, leaving only the checkbox showing.
        /// Two collapses with no expand between them would store the collapsed height.
        /// </summary>
        private void CollapseForm()
        {
            _applicationLoggingService.LogInformation("ModelStackForm CollapseForm");
            sharedUsersListView.Visible = false;
            addMoreUsersButton.Visible = true;
            _whoCanAccessGroupBoxHeight = whoCanAccessGroupBox.Height;
            whoCanAccessGroupBox.ClientSize = new Size(
                whoCanAccessGroupBox.ClientSize.Width, sharedUsersListView.Top- 1);
        }

        private void ExpandForm()
        {
            sharedUsersListView.Visible = true;
            addMoreUsersButton.Visible = true;
            whoCanAccessGroupBox.Height = _whoCanAccessGroupBoxHeight;
        }

        private bool ProjectWideSharingIsSelected => projectWideCheckBox.Checked;

        /// <summary>
        /// Null when nothing is selected or the selection is not a ComboEntry&lt;ModelStack&gt;;
        /// otherwise the entry's Item, which may itself be null.
        /// </summary>
        private ModelStack SelectedModelStack => 
            modelStackComboBox.SelectedItem is not ComboEntry<ModelStack> modelStackEntry ? null : modelStackEntry.Item;

        private void addMoreUsersButton_Click(object sender, EventArgs e)
        {
            ComboEntry<Project> projectEntry = (ComboEntry<Project>)projectComboBox.SelectedItem;
            // The child dialog lists users for the selected project's id. It is disposed after its
            // SelectedUsers are read.
            AddSharedUsersForm form = new(_client, projectEntry.Item.Id) { StartPosition = FormStartPosition.CenterParent };
            DialogResult result = form.ShowDialog(this);
            
            if (result == DialogResult.OK) {
                // A set union, so an added user the set already holds is dropped under
                // SharedUser's equality.
                _sharedUsers.UnionWith(form.SelectedUsers.ConvertAll(ui => new SharedUser(ui)));
                PopulateSharedUsers();
            }

            form.Dispose();
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in sharedUsersListView.SelectedItems) {
                SharedUser selectedItem = (SharedUser)item.Tag;
                // Only users with no access level are removed; any other selected user stays.
                if (selectedItem.accessLevel == null) {
                    _sharedUsers.Remove((SharedUser)item.Tag);
                }
            }

            PopulateSharedUsers();
            UpdateRemoveButtonEnablement();
        }

        private void sharedUsersListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateRemoveButtonEnablement();
        }

        /// <summary>
        /// Remove is enabled only when at least one item is selected and every selected item has a
        /// null access level. For example, selecting one such user and one with an access level
        /// disables it.
        /// </summary>
        private void UpdateRemoveButtonEnablement()
        {
            bool allUserItemsSelected = true;
            bool atLeastOneSelectedItem = false;
            foreach (ListViewItem item in sharedUsersListView.SelectedItems) {
                atLeastOneSelectedItem = true;
                allUserItemsSelected = allUserItemsSelected && ((SharedUser)item.Tag).accessLevel is null;
            }

            removeButton.Enabled = allUserItemsSelected && atLeastOneSelectedItem;
        }

        private void ModelStackForm_Load(object sender, EventArgs e)
        {
            _applicationLoggingService.LogInformation("ModelStackForm Load");
            // Collapsing first matches the checkbox's initial checked state and records the full
            // group height. PopulateFormControls is not awaited, so Load returns before the combos
            // are filled.
            CollapseForm();
            PopulateFormControls();
        }
    }
}
