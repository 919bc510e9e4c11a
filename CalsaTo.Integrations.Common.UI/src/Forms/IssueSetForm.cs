/*
 * Collects an issue set's name, optional start and end dates, and a member list, then sends them
 * to the API as one AddIssueSetDto. The members list is the single source of member data: the user
 * selector's add event appends to it, the grid's delete button and Enter key remove from it, and
 * the save handler reads it. The grid's columns are built in the Load handler, which then binds
 * the list and adds the owner row. That order matters because the owner-row locking works on grid
 * row 0. Saving validates the name and date order, records an analytics event, calls the API
 * through the exception service, and closes the form only on success.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Controls;
using CalsaTo.Integrations.Common.UI.DataGridViewControls;
using CalsaTo.Integrations.Common.UI.Models;
using CalsaTo.Integrations.Common.UI.Models.CustomEventArgs;
using CalsaTo.Integrations.Common.UI.Services;
using Resources = CalsaTo.Integrations.Common.UI.Properties.Resources;

namespace CalsaTo.Integrations.Common.UI.Forms
{
    /// <summary>
    /// Dialog for creating an issue set: a name, optional start and end dates, and members with
    /// roles, where the authenticated user is always the first, locked owner row.
    /// </summary>
    public class IssueSetForm : Form
    {
        /// <summary>
        /// Bound to the grid as its data source, so adding or removing an item here adds or removes
        /// the grid row; row index and list index stay the same.
        /// </summary>
        private BindingList<IssueSetMember> members = new BindingList<IssueSetMember>();
        /// <summary>
        /// These are assigned at the end of the constructor. Later code calls them directly, except
        /// the analytics call and the Dispose log line, which use null-conditional access.
        /// </summary>
        private readonly IBimApiService? bimApiService;
        private readonly IApplicationLoggingService? applicationLoggingService;
        private readonly IAppSettings? appSettings;
        private readonly Analytics? analytics;
        /// <summary>
        /// Pairs the create and dispose debug log lines of one form instance.
        /// </summary>
        private readonly Guid correlationId = Guid.NewGuid();

        /// <summary>
        /// The first log call uses the parameter rather than the field because the fields are not
        /// yet assigned at that point. The user selector gets the same services so it can look up
        /// users itself; this form only hears about a choice through AddClicked.
        /// </summary>
        public IssueSetForm(IBimApiService bimApiService, IApplicationLoggingService applicationLoggingService, IAppSettings appSettings, Analytics analytics, ICommonProjectDataService commonProjectDataService)
        {
            applicationLoggingService.LogDebug($"Created IssueSetForm {correlationId}");
            InitializeComponent();
            this.userSelectorControl.Initialize(bimApiService, applicationLoggingService, appSettings, commonProjectDataService);
            this.userSelectorControl.AddClicked += UserSelectorControl_AddClicked;
            this.bimApiService = bimApiService;
            this.applicationLoggingService = applicationLoggingService;
            this.appSettings = appSettings;
            this.analytics = analytics;
        }

        /// <summary>
        /// New members always start with the Member role and can change it in the role column
        /// afterwards. The display name is first and last name joined by one space, so "Ana" and
        /// "Lee" give "Ana Lee".
        /// </summary>
        private void UserSelectorControl_AddClicked(object sender, AddUserEventArgs e)
        {
            // A user already in the list, the owner included, is ignored, so each user id appears
            // at most once.
            if (UserNotAlreadySelected(e.Value))
            {
                members.Add(new IssueSetMember { DisplayName = e.Value.userFirstName + " " + e.Value.userLastName, OrganizationName = e.Value.organizationName, Id = e.Value.userId, Role = IssueSetMemberRole.Member });
            }
        }

        /// <summary>
        /// Users are matched on userId alone, so the same person with a different display name is
        /// still treated as a duplicate.
        /// </summary>
        private bool UserNotAlreadySelected(UserInfo user)
        {
            return !members.Any(x => x.Id == user.userId);
        }

        private void IssueSet_Load(object sender, EventArgs e)
        {
            // Columns must exist before the data source is set, because automatic column
            // generation is turned off.
            ConfigureIssueSetMemeberDataGridView();
            AddColumnsIssueSetMemeberDataGridView();
            IssueSetMembersDataGridView.DataSource = members;
            IssueSetMembersDataGridView.ClearSelection();
            // The owner is added after binding, so it is the first item and the first grid row;
            // the row 0 locking below depends on that order.
            AddOwnerIssueSetmemebersDataGridView();
        }

        /// <summary>
        /// Making row 0 read-only locks all of its cells, the role combo box included, so the
        /// owner's role stays Owner. A null organization name is replaced with an empty string for
        /// the owner only; members added through the selector keep whatever value the selector
        /// supplies.
        /// </summary>
        private void AddOwnerIssueSetmemebersDataGridView()
        {
            // Add current user. Cannot change this one.
            members.Add(new IssueSetMember
            {
                DisplayName = bimApiService.AuthenticatedUser.userFirstName + " " + bimApiService.AuthenticatedUser.userLastName,
                OrganizationName = bimApiService.AuthenticatedUser.organizationName ?? "",
                Id = bimApiService.AuthenticatedUser.userId,
                Role = IssueSetMemberRole.Owner
            });

            // Disable functionality to change or delete owner
            IssueSetMembersDataGridView.Rows[0].ReadOnly = true;
            // Only the owner row's delete button is disabled; the delete handlers check this flag
            // before removing a row.
            DataGridViewDisableButtonCell deleteCell = (DataGridViewDisableButtonCell)IssueSetMembersDataGridView.Rows[0].Cells["Delete"];
            deleteCell.Enabled = false;
        }

        /// <summary>
        /// This runs before the columns are added. It only changes grid-wide settings, so it does
        /// not depend on any column existing.
        /// </summary>
        private void ConfigureIssueSetMemeberDataGridView()
        {
            // Overrides the designer's full-row selection so the role combo box and delete button
            // can each take focus on their own.
            this.IssueSetMembersDataGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.IssueSetMembersDataGridView.MultiSelect = false;
            // Selection colours match the normal colours, so a selected cell looks unselected.
            this.IssueSetMembersDataGridView.DefaultCellStyle.SelectionBackColor = this.IssueSetMembersDataGridView.DefaultCellStyle.BackColor;
            this.IssueSetMembersDataGridView.DefaultCellStyle.SelectionForeColor = this.IssueSetMembersDataGridView.DefaultCellStyle.ForeColor;
            this.IssueSetMembersDataGridView.AllowUserToAddRows = false;
            // With user deletion off, the Delete key cannot remove rows. The only ways to remove
            // one are the button-column handlers, and those respect the owner's disabled button.
            this.IssueSetMembersDataGridView.AllowUserToDeleteRows = false;
            this.IssueSetMembersDataGridView.RowHeadersVisible = false;
        }

        /// <summary>
        /// Each DataPropertyName must match an IssueSetMember property for binding to fill the
        /// cell. The Name values are the keys the handlers use to find columns, so "Delete" must
        /// stay in step with the strings in the click and key handlers.
        /// </summary>
        private void AddColumnsIssueSetMemeberDataGridView()
        {
            // Without this the grid would also make columns from every public property of the
            // member model.
            IssueSetMembersDataGridView.AutoGenerateColumns = false;
            // Opening the editor as soon as a cell is entered lets the role drop-down open in one
            // click.
            IssueSetMembersDataGridView.EditMode = DataGridViewEditMode.EditOnEnter;
            // Name and organization are read-only, so the role combo box is the only editable cell
            // in a member row.
            IssueSetMembersDataGridView.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "DisplayName", Name = "DisplayName", HeaderText = Resources.NAME, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill, ReadOnly = true });
            IssueSetMembersDataGridView.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "OrganizationName", Name = "OrganizationName", HeaderText = Resources.ORGANIZATION, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill, ReadOnly = true });
            IssueSetMembersDataGridView.Columns.Add(CreateComboBoxColumn());
            IssueSetMembersDataGridView.Columns.Add(CreateButtonColumn());
        }

        /// <summary>
        /// The drop-down items are the enum values themselves, so a chosen item can be written
        /// straight into the Role property with no conversion. With N roles defined, the list opens
        /// N items tall.
        /// </summary>
        private DataGridViewComboBoxColumn CreateComboBoxColumn()
        {
            DataGridViewComboBoxColumn comboBoxColumn = new DataGridViewComboBoxColumn();
            var values = Enum.GetValues(typeof(IssueSetMemberRole));
            comboBoxColumn.DataPropertyName = "Role";
            comboBoxColumn.Name = "Role";
            comboBoxColumn.HeaderText = Resources.ROLE;
            // Shows every role without a scroll bar.
            comboBoxColumn.MaxDropDownItems = values.Length;
            comboBoxColumn.FlatStyle = FlatStyle.Flat;
            comboBoxColumn.DataSource = values;
            comboBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            return comboBoxColumn;
        }

        /// <summary>
        /// The column must be the disable-button type, because both delete handlers cast its cells
        /// to DataGridViewDisableButtonCell. UseColumnTextForButtonValue makes every row show "X"
        /// with no bound value.
        /// </summary>
        private DataGridViewButtonColumn CreateButtonColumn()
        {
            return new DataGridViewDisableButtonColumn()
            {
                Name = "Delete",
                HeaderText = string.Empty,
                Text = "X",
                UseColumnTextForButtonValue = true,
                FlatStyle = FlatStyle.Standard,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader
            };
        }

        /// <summary>
        /// The form stays disabled while saving so the request cannot be sent twice; every path
        /// that keeps the form open turns it back on.
        /// </summary>
        private async void SaveButton_Click(object sender, EventArgs e)
        {
            this.Enabled = false;
            try
            {
                if (!string.IsNullOrWhiteSpace(IssueSetNameTextBox.Text))
                {
                    // The owner appears in Members with the Owner role alongside everyone added
                    // through the selector. ToArray takes a snapshot at this point, and the set is
                    // created with no issues.
                    var issueSet = new AddIssueSetDto
                    {
                        Name = IssueSetNameTextBox.Text,
                        IssueIds = Array.Empty<AddIssueSetIssueDto>(),
                        Members = members.Select(member => new AddIssueSetMemberDto
                        {
                            UserId = member.Id,
                            Role = member.Role
                        }).ToArray(),
                    };

                    // The order is only checked when both dates are set; either one may be left
                    // empty.
                    if (dateSelectionControlStart.SelectedDateTimeUtc != null
                        && dateSelectionControlEnd.SelectedDateTimeUtc != null
                        && dateSelectionControlStart.SelectedDateTimeUtc > dateSelectionControlEnd.SelectedDateTimeUtc)
                    {
                        // The form was disabled at the start of the handler. This early return
                        // must re-enable it itself, because the exception service's final callback
                        // is not reached on this path.
                        MessageBoxDialog.ShowWarning(this, Resources.ISSUE_SET_DATES_VALIDATION_MESSAGE);
                        this.Enabled = true;
                        dateSelectionControlStart.Focus();
                        return;
                    }

                    // The dates are read only after the order check passes. How an unset date is
                    // turned into a string is left to the date control.
                    issueSet.startDate = dateSelectionControlStart.GetDateString();
                    issueSet.endDate = dateSelectionControlEnd.GetDateString();

                    // Usage is recorded before the request, so it is counted even if the request
                    // fails.
                    analytics?.CreateNewIssueSetCreateMessage(Areas.CreateIssueSetForm);

                    // The form closes only after the request has succeeded; on failure the error
                    // handler runs and the form stays open. The third callback runs either way.
                    await bimApiService.ExceptionService.ExecuteAsyncVoid(async () =>
                    {
                        // The project id is read from settings when the request is sent, not when
                        // the form was created.
                        await bimApiService.AddIssueSet(appSettings.SelectedProjectId, issueSet);
                        Close();
                    },
                    ex => ExceptionHelper.HandleAccessTokenFormError(ex, applicationLoggingService, Resources.CannotCreateIssueSet, this),
                    () => Enabled = true);
                }
                else
                {
                    // This path, like the date warning, returns without reaching the exception
                    // service, so it re-enables the form itself.
                    MessageBoxDialog.Show(Resources.ADD_ISSUESET_NAME_REQUIRED, Resources.ADD_ISSUESET_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.Enabled = true;
                    this.IssueSetNameTextBox.Focus();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the async handler are caught here, since an async void method
                // would otherwise pass them straight to the message loop.
                applicationLoggingService.LogError(ex, $"Failed to add new issue set (ProjectId: {appSettings.SelectedProjectId}).");
                this.Enabled = true;
            }
        }

        /// <summary>
        /// Clicking the owner's disabled X does nothing. For any other row, removing list item
        /// e.RowIndex works because list and row indexes match. For example, deleting row 2 of 4
        /// shifts the former row 3 up to index 2.
        /// </summary>
        private void IssueSetMembersDataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A row index of -1 means the column header was clicked, which has no button cell.
            if (IssueSetMembersDataGridView.Columns[e.ColumnIndex].Name == "Delete" && e.RowIndex > -1)
            {
                DataGridViewDisableButtonCell deleteCell = (DataGridViewDisableButtonCell)IssueSetMembersDataGridView.Rows[e.RowIndex].Cells["Delete"];
                if (deleteCell.Enabled)
                {
                    // Removing from the bound list also removes the grid row.
                    members.RemoveAt(e.RowIndex);
                }
            }
        }

        /// <summary>
        /// components is disposed only when disposing is true, that is, on an explicit Dispose
        /// rather than from a finalizer, following the usual designer pattern.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            applicationLoggingService?.LogDebug($"Disposing of IssueSetForm {correlationId}");
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The target row comes from the grid's current cell, not from event arguments, since key
        /// events carry no row index. The same enabled check as in the click handler protects the
        /// owner row.
        /// </summary>
        private void IssueSetMembersDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Lets Enter on a focused delete button remove that row in the same way as a click.
            if (IssueSetMembersDataGridView.Columns[IssueSetMembersDataGridView.CurrentCell.ColumnIndex].Name == "Delete" && e.KeyCode == Keys.Enter)
            {
                DataGridViewDisableButtonCell deleteCell = (DataGridViewDisableButtonCell)IssueSetMembersDataGridView.Rows[IssueSetMembersDataGridView.CurrentCell.RowIndex].Cells["Delete"];
                if (deleteCell.Enabled)
                {
                    members.RemoveAt(IssueSetMembersDataGridView.CurrentCell.RowIndex);
                }
            }
        }

        #region SetName Validation

        private bool SetNameIsValid
        {
            // Whitespace-only names count as empty, the same rule as the save check.
            get { return !String.IsNullOrWhiteSpace(IssueSetNameTextBox.Text); }
        }

        /// <summary>
        /// Clearing the error with an empty string removes the icon once the name is valid again.
        /// If the name is still invalid, the Validating handler has already set the error text.
        /// </summary>
        private void SetNameTextBox_Validated(object sender, EventArgs e)
        {
            if (SetNameIsValid)
                setNameErrorProvider.SetError(IssueSetNameTextBox, String.Empty);
        }

        /// <summary>
        /// Only an empty or whitespace-only name fails here. The save handler repeats the check
        /// because Save itself causes validation only when focus leaves the text box.
        /// </summary>
        private void SetNameTextBox_Validating(object sender, CancelEventArgs e)
        {
            if (!SetNameIsValid)
            {
                setNameErrorProvider.SetError(IssueSetNameTextBox, "Required");
                // Cancelling keeps focus in the name box until a name is given; the cancel button
                // and user selector have CausesValidation off so they can still be used.
                e.Cancel = true;
            }
        }

        #endregion

        #region Exception Handling

        private void HandleCreateIssueSetError(Exception ex)
        {
            ExceptionHelper.HandleAccessTokenFormError(ex, this.applicationLoggingService, Resources.CannotCreateIssueSet, this);
        }

        #endregion

        #region Windows Form

        /// <summary>
        /// This container owns the error provider created in InitializeComponent, so disposing it
        /// in Dispose also releases the provider.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button SaveButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TextBox IssueSetNameTextBox;
        private System.Windows.Forms.Label IssueSetNameLabel;
        private System.Windows.Forms.Label IssueSetMembersLabel;
        private System.Windows.Forms.DataGridView IssueSetMembersDataGridView;
        private System.Windows.Forms.ErrorProvider setNameErrorProvider;
        private UserSelectorControl userSelectorControl;
        private DateSelectionControl dateSelectionControlEnd;
        private DateSelectionControl dateSelectionControlStart;
        private System.Windows.Forms.Label IssueSetEndDateLabel;
        private System.Windows.Forms.Label IssueSetStartDateLabel;

        /// <summary>
        /// The tab order runs from name (0) to user selector (1), grid (2), Save (3) and Cancel
        /// (4), with the date controls after them. Cancel's DialogResult closes a modally shown
        /// form without going through the save handler, and CausesValidation being off on Cancel
        /// and the selector lets both work while the name is empty. The grid's FullRowSelect and
        /// selection colours set here are replaced at Load by ConfigureIssueSetMemeberDataGridView.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IssueSetForm));
            this.SaveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.IssueSetNameTextBox = new System.Windows.Forms.TextBox();
            this.IssueSetNameLabel = new System.Windows.Forms.Label();
            this.IssueSetMembersLabel = new System.Windows.Forms.Label();
            this.IssueSetMembersDataGridView = new System.Windows.Forms.DataGridView();
            this.userSelectorControl = new CalsaTo.Integrations.Common.UI.Controls.UserSelectorControl();
            this.setNameErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.IssueSetStartDateLabel = new System.Windows.Forms.Label();
            this.IssueSetEndDateLabel = new System.Windows.Forms.Label();
            this.dateSelectionControlStart = new DateSelectionControl();
            this.dateSelectionControlEnd = new DateSelectionControl();
            ((System.ComponentModel.ISupportInitialize)(this.IssueSetMembersDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.setNameErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // SaveButton
            // 
            this.SaveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.SaveButton.Location = new System.Drawing.Point(306, 396);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(75, 23);
            this.SaveButton.TabIndex = 3;
            this.SaveButton.Text = "Save";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.CausesValidation = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(387, 396);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // IssueSetNameTextBox
            // 
            this.IssueSetNameTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.IssueSetNameTextBox.Location = new System.Drawing.Point(12, 42);
            this.IssueSetNameTextBox.Name = "IssueSetNameTextBox";
            this.IssueSetNameTextBox.Size = new System.Drawing.Size(440, 20);
            this.IssueSetNameTextBox.TabIndex = 0;
            this.IssueSetNameTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.SetNameTextBox_Validating);
            this.IssueSetNameTextBox.Validated += new System.EventHandler(this.SetNameTextBox_Validated);
            // 
            // IssueSetNameLabel
            // 
            this.IssueSetNameLabel.AutoSize = true;
            this.IssueSetNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.IssueSetNameLabel.Location = new System.Drawing.Point(9, 21);
            this.IssueSetNameLabel.Name = "IssueSetNameLabel";
            this.IssueSetNameLabel.Size = new System.Drawing.Size(134, 13);
            this.IssueSetNameLabel.TabIndex = 3;
            this.IssueSetNameLabel.Text = "Design issue set name";
            // 
            // IssueSetMembersLabel
            // 
            this.IssueSetMembersLabel.AutoSize = true;
            this.IssueSetMembersLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.IssueSetMembersLabel.Location = new System.Drawing.Point(9, 143);
            this.IssueSetMembersLabel.Name = "IssueSetMembersLabel";
            this.IssueSetMembersLabel.Size = new System.Drawing.Size(140, 13);
            this.IssueSetMembersLabel.TabIndex = 8;
            this.IssueSetMembersLabel.Text = "Add members to the set";
            // 
            // IssueSetMembersDataGridView
            // 
            this.IssueSetMembersDataGridView.AllowUserToAddRows = false;
            this.IssueSetMembersDataGridView.AllowUserToResizeRows = false;
            this.IssueSetMembersDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.IssueSetMembersDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.SingleHorizontal;
            this.IssueSetMembersDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.IssueSetMembersDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.IssueSetMembersDataGridView.GridColor = System.Drawing.SystemColors.ControlLightLight;
            this.IssueSetMembersDataGridView.Location = new System.Drawing.Point(12, 199);
            this.IssueSetMembersDataGridView.Name = "IssueSetMembersDataGridView";
            this.IssueSetMembersDataGridView.RowHeadersVisible = false;
            this.IssueSetMembersDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.IssueSetMembersDataGridView.Size = new System.Drawing.Size(450, 191);
            this.IssueSetMembersDataGridView.TabIndex = 2;
            this.IssueSetMembersDataGridView.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.IssueSetMembersDataGridView_CellClick);
            this.IssueSetMembersDataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.IssueSetMembersDataGridView_KeyDown);
            // 
            // userSelectorControl
            // 
            this.userSelectorControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.userSelectorControl.CausesValidation = false;
            this.userSelectorControl.Location = new System.Drawing.Point(12, 159);
            this.userSelectorControl.Name = "userSelectorControl";
            this.userSelectorControl.Size = new System.Drawing.Size(450, 29);
            this.userSelectorControl.TabIndex = 1;
            // 
            // setNameErrorProvider
            // 
            this.setNameErrorProvider.BlinkRate = 0;
            this.setNameErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.setNameErrorProvider.ContainerControl = this;
            // 
            // IssueSetStartDateLabel
            // 
            this.IssueSetStartDateLabel.AutoSize = true;
            this.IssueSetStartDateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.IssueSetStartDateLabel.Location = new System.Drawing.Point(9, 81);
            this.IssueSetStartDateLabel.Name = "IssueSetStartDateLabel";
            this.IssueSetStartDateLabel.Size = new System.Drawing.Size(63, 13);
            this.IssueSetStartDateLabel.TabIndex = 9;
            this.IssueSetStartDateLabel.Text = "Start date";
            // 
            // IssueSetEndDateLabel
            // 
            this.IssueSetEndDateLabel.AutoSize = true;
            this.IssueSetEndDateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.IssueSetEndDateLabel.Location = new System.Drawing.Point(9, 112);
            this.IssueSetEndDateLabel.Name = "IssueSetEndDateLabel";
            this.IssueSetEndDateLabel.Size = new System.Drawing.Size(58, 13);
            this.IssueSetEndDateLabel.TabIndex = 10;
            this.IssueSetEndDateLabel.Text = "End date";
            // 
            // dateSelectionControlStart
            // 
            this.dateSelectionControlStart.Location = new System.Drawing.Point(95, 78);
            this.dateSelectionControlStart.Name = "dateSelectionControlStart";
            this.dateSelectionControlStart.SelectedDateTimeUtc = null;
            this.dateSelectionControlStart.Size = new System.Drawing.Size(250, 20);
            this.dateSelectionControlStart.TabIndex = 11;
            // 
            // dateSelectionControlEnd
            // 
            this.dateSelectionControlEnd.Location = new System.Drawing.Point(95, 109);
            this.dateSelectionControlEnd.Name = "dateSelectionControlEnd";
            this.dateSelectionControlEnd.SelectedDateTimeUtc = null;
            this.dateSelectionControlEnd.Size = new System.Drawing.Size(250, 20);
            this.dateSelectionControlEnd.TabIndex = 12;
            // 
            // IssueSetForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(474, 431);
            this.Controls.Add(this.dateSelectionControlEnd);
            this.Controls.Add(this.dateSelectionControlStart);
            this.Controls.Add(this.IssueSetEndDateLabel);
            this.Controls.Add(this.IssueSetStartDateLabel);
            this.Controls.Add(this.userSelectorControl);
            this.Controls.Add(this.IssueSetMembersDataGridView);
            this.Controls.Add(this.IssueSetMembersLabel);
            this.Controls.Add(this.IssueSetNameLabel);
            this.Controls.Add(this.IssueSetNameTextBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.SaveButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(490, 470);
            this.Name = "IssueSetForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Create Issue Set";
            this.Load += new System.EventHandler(this.IssueSet_Load);
            ((System.ComponentModel.ISupportInitialize)(this.IssueSetMembersDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.setNameErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
