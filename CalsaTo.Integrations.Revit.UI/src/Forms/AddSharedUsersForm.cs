using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;

namespace CalsaTo.Integrations.Revit.UI.Forms
{
    /// <summary>
    /// Lets the user tick members of the project to share a model revision with. The members are read from the
    /// server when the form is shown.
    /// </summary>
    public class AddSharedUsersForm : Form
    {
        private readonly IBimApiService _client;
        private readonly long _projectId;
        private readonly CheckedListBox usersListBox;
        private readonly Button addButton;

        public AddSharedUsersForm(IBimApiService bimApiService, long projectId)
        {
            _client = bimApiService;
            _projectId = projectId;

            usersListBox = new CheckedListBox { CheckOnClick = true, Location = new Point(12, 12), Size = new Size(360, 250) };
            usersListBox.ItemCheck += (sender, e) => addButton.Enabled = usersListBox.CheckedItems.Count + (e.NewValue == CheckState.Checked ? 1 : -1) > 0;
            addButton = new Button { Text = "Add", DialogResult = DialogResult.OK, Enabled = false, Location = new Point(216, 272), Size = new Size(75, 25) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(297, 272), Size = new Size(75, 25) };

            Text = "Add users";
            ClientSize = new Size(384, 308);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            AcceptButton = addButton;
            CancelButton = cancelButton;
            Controls.AddRange(new Control[] { usersListBox, addButton, cancelButton });
            Load += AddSharedUsersForm_Load;
        }

        /// <summary>
        /// The ticked users, in list order.
        /// </summary>
        public List<UserInfo> SelectedUsers => usersListBox.CheckedItems.Cast<UserEntry>().Select(entry => entry.User).ToList();

        private async void AddSharedUsersForm_Load(object sender, EventArgs e)
        {
            IEnumerable<UserInfo> users = await _client.GetUsersOnProject(_projectId, CancellationToken.None);
            usersListBox.Items.AddRange(users.OrderBy(u => u.organizationName).ThenBy(u => u.userLastName)
                                             .Select(u => (object)new UserEntry(u)).ToArray());
        }

        private sealed class UserEntry
        {
            public UserEntry(UserInfo user)
            {
                User = user;
            }

            public UserInfo User { get; }

            public override string ToString() => $"{User.userFirstName} {User.userLastName} ({User.organizationName})";
        }
    }
}
