/*
 * Combo box and Add button for picking a project user and raising AddClicked with the chosen
 * UserInfo. Initialize must supply the services before the Load event, which fetches users, fills
 * the combo and enables it only when at least one user comes back. Combo items are built from
 * usersOnProject in the same order, so the Add handler maps the selected index straight back to a
 * UserInfo. A grey placeholder hint fills the empty combo, is cleared on focus or drop-down, and
 * blocks Add while shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Models.CustomEventArgs;
using CalsaTo.Integrations.Common.UI.Services;
using CalsaTo.Integrations.Common.UI.Properties;

namespace CalsaTo.Integrations.Common.UI.Controls
{
    /// <summary>
    ///     A combo box and button for selecting and adding users to a copy selection list
    /// </summary>
    public class UserSelectorControl : UserControl
    {
        /// <summary>
        /// Guards Initialize so the first set of services passed in is the one kept.
        /// </summary>
        private bool Initialized = false;
        /// <summary>
        /// Null until Load runs; its order must match the combo's data source, because Add looks
        /// users up by index.
        /// </summary>
        private IEnumerable<UserInfo> usersOnProject;

        private AutoCompleteStringCollection autoCompleteStringCollection = new AutoCompleteStringCollection();
        /// <summary>
        /// True while the combo text is the placeholder rather than a real entry.
        /// </summary>
        private bool hintActive;

        // Services
        private IBimApiService bimApiService;
        private IApplicationLoggingService applicationLoggingService;
        private IAppSettings appSettings;
        private ICommonProjectDataService commonProjectDataService;
        /// <summary>
        /// Tags debug log lines so entries from different instances of the control can be told
        /// apart.
        /// </summary>
        private readonly Guid correlationId = Guid.NewGuid();

        private IContainer components;
        private ComboBox UsersComboBox;
        private Button AddButton;

        public UserSelectorControl()
        {
            InitializeComponent();
            // Stays disabled until Load finds at least one user.
            UsersComboBox.Enabled = false;
            UsersComboBox.GotFocus += (o, args) => HideHint();
            UsersComboBox.LostFocus += (o, args) => ShowHint();
        }

        public bool DropDownIsActive()
        {
            return this.ActiveControl == UsersComboBox;
        }

        private void UsersComboBox_DropDown(object sender, EventArgs e)
        {
            HideHint();
        }

        /// <summary>
        /// Returning true marks Enter as handled while the combo is active, so base key processing
        /// and the containing form never see it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (DropDownIsActive() && keyData == Keys.Return)
            {
                UsersComboBox.Focus();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        public event AddClickedEventHandler AddClicked;

        protected virtual void OnAddButtonClicked(object sender, EventArgs e)
        {
            // SelectedIndex is tested before usersOnProject, so a click before Load never touches
            // the null list; an index above -1 only exists once the data source is set.
            if (!hintActive && UsersComboBox.SelectedIndex > -1 && usersOnProject.Any())
            {
                // Selecting the third item (index 2) yields the third user, because the combo
                // items were projected from this same sequence in the same order.
                var user = usersOnProject.ToList()[UsersComboBox.SelectedIndex];
                AddClicked?.Invoke(this, new AddUserEventArgs(user));
                // Forced, because the combo still shows the added user's name; this resets it to
                // the placeholder after every add.
                ShowHint(true);
            }
        }

        public delegate void AddClickedEventHandler(object sender, AddUserEventArgs e);

        public void Initialize(IBimApiService bimApiService, 
            IApplicationLoggingService applicationLoggingService,
            IAppSettings appSettings, 
            ICommonProjectDataService commonProjectDataService)
        {
            // Repeated calls are logged and ignored, so services cannot be swapped later.
            if (Initialized)
            {
                applicationLoggingService.LogDebug($"UserSelectorControl Initialize called more than once {correlationId}");
                return;
            }
            applicationLoggingService.LogDebug($"Initialized UserSelectorControl {correlationId}");
            Initialized = true;

            this.bimApiService = bimApiService;
            this.applicationLoggingService = applicationLoggingService;
            this.appSettings = appSettings;
            this.commonProjectDataService = commonProjectDataService;
        }

        private void ShowHint(bool force = false)
        {
            // Without force, the placeholder only fills an empty combo, so typed or selected text
            // survives losing focus.
            if (force || string.IsNullOrEmpty(UsersComboBox.Text))
            {
                hintActive = true;
                UsersComboBox.ForeColor = SystemColors.GrayText;
                UsersComboBox.Text = Resources.SELECT_USER;
            }
        }

        private void HideHint()
        {
            // Returns early so that focusing a combo that shows a real choice does not wipe it.
            if (!hintActive)
            {
                return;
            }

            hintActive = false;
            UsersComboBox.Text = string.Empty;
            UsersComboBox.ForeColor = SystemColors.WindowText;
        }

        private string GetSelectionText(UserInfo user)
        {
            return $"{user.userFirstName} {user.userLastName} - {user.organizationName}";
        }

        private List<UserInfo> OrderUsers(IList<UserInfo> users)
        {
            // Case-insensitive order by first name, then last name, then organisation; "anna B"
            // sorts before "Anna C".
            return users.OrderBy(x => x.userFirstName, StringComparer.InvariantCultureIgnoreCase)
                .ThenBy(x => x.userLastName, StringComparer.InvariantCultureIgnoreCase)
                .ThenBy(x => x.organizationName, StringComparer.InvariantCultureIgnoreCase)
                .ToList();
        }

        protected override void Dispose(bool disposing)
        {
            applicationLoggingService?.LogDebug($"Disposing of UserSelectorControl {correlationId}");

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void UsersComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Closes the drop-down while no item matches the current text.
            if (UsersComboBox.SelectedIndex == -1)
            {
                UsersComboBox.DroppedDown = false;
            }
        }

        private void UserSelectorControl_Load(object sender, EventArgs e)
        {
            try
            {
                // The spinner is disposed when the block ends, even if fetching users throws.
                using (new LoadingSpinner(UsersComboBox, SpinnerLocation.Centre, SpinnerSize.Small))
                {
                    this.usersOnProject = commonProjectDataService.GetAssignableUsersOrdered();

                    // With no users the combo stays disabled, but the placeholder is still shown
                    // below.
                    if (this.usersOnProject.Any())
                    {
                        UsersComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                        UsersComboBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
                        // Suggestions use the same "First Last - Organisation" text as the
                        // displayed items, so an accepted suggestion matches a list entry.
                        autoCompleteStringCollection.AddRange(this.usersOnProject.Select(GetSelectionText).ToArray());
                        UsersComboBox.AutoCompleteCustomSource = autoCompleteStringCollection;

                        UsersComboBox.DataSource = this.usersOnProject.Select(
                            user =>
                                new
                                {
                                    UserId = user.userId,
                                    DisplayName = GetSelectionText(user)
                                })
                            .ToList();
                        UsersComboBox.DisplayMember = "DisplayName";
                        UsersComboBox.ValueMember = "UserId";
                        UsersComboBox.Enabled = true;

                    }

                }

                this.ShowHint(true);
            }
            catch (Exception error)
            {
                // The message includes the selected project id; after a failure the combo stays
                // disabled and the placeholder is not shown.
                applicationLoggingService?.LogError(error, $"Failed to retrieve users on project (ProjectId: {appSettings.SelectedProjectId}).");
            }
        }

        private void InitializeComponent()
        {
            this.UsersComboBox = new ComboBox();
            this.AddButton = new Button();
            this.SuspendLayout();
            // 
            // UsersComboBox
            // 
            this.UsersComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.UsersComboBox.FormattingEnabled = true;
            this.UsersComboBox.Location = new Point(0, 3);
            this.UsersComboBox.Name = "UsersComboBox";
            this.UsersComboBox.Size = new Size(168, 21);
            this.UsersComboBox.TabIndex = 0;
            this.UsersComboBox.DropDown += new EventHandler(this.UsersComboBox_DropDown);
            this.UsersComboBox.KeyDown += new KeyEventHandler(this.UsersComboBox_KeyDown);
            // 
            // AddButton
            // 
            this.AddButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.AddButton.Location = new Point(174, 3);
            this.AddButton.Name = "AddButton";
            this.AddButton.Size = new Size(57, 23);
            this.AddButton.TabIndex = 1;
            this.AddButton.Text = "Add";
            this.AddButton.UseVisualStyleBackColor = true;
            this.AddButton.Click += new EventHandler(this.OnAddButtonClicked);
            // 
            // UserSelectorControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.AddButton);
            this.Controls.Add(this.UsersComboBox);
            this.Name = "UserSelectorControl";
            this.Size = new Size(231, 29);
            this.Load += new EventHandler(this.UserSelectorControl_Load);
            this.ResumeLayout(false);
        }
    }
}
