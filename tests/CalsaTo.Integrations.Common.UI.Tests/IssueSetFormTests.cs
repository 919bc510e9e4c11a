/*
 * Signs a test user in against the session's server, opens the issue set form from the factory and
 * drives its controls on the UI thread. It then checks what the server stored and which messages
 * were shown. ShownMessages replaces the message boxes, so errors are recorded rather than
 * displayed. The cases are a valid save with a member and dates, refusals by the form's own
 * checks, and a refusal by the server.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.Tests;
using CalsaTo.Integrations.Common.UI.Controls;
using CalsaTo.Integrations.Common.UI.DataGridViewControls;
using CalsaTo.Integrations.Common.UI.Factories;
using CalsaTo.Integrations.Common.UI.Forms;
using CalsaTo.Integrations.Common.UI.Properties;
using RestSharp;
using Xunit;

namespace CalsaTo.Integrations.Common.UI.Tests
{
    public class IssueSetFormTests
    {
        /// <summary>
        /// Signs in, loads the project's data as a project change does, and builds the factory the
        /// host registers.
        /// </summary>
        private static async Task<IssueSetFormFactory> SignInAndOpenProject(CalvarixTestSession session, string email)
        {
            await session.SignIn(email);
            session.AppSettings.SelectedProjectId = CalvarixTestSession.Riverside;
            var projectData = new CommonProjectDataService(session.Api, session.Logger);
            await projectData.LoadCommonProjectData(CalvarixTestSession.Riverside);
            var analytics = new Analytics(session.AppSettings, session.Host, session.Api, session.Logger);
            // The factory gets the same project data instance that was just loaded.
            return new IssueSetFormFactory(session.Api, session.Logger, session.AppSettings, analytics, projectData);
        }

        /// <summary>
        /// Clicks Save and waits until the request has been answered: the form is disabled while
        /// it saves. Mono ignores Close() on a disabled form, so a successful save leaves the form
        /// open there, where .NET Framework closes it.
        /// </summary>
        private static void Save(Form form)
        {
            Ui.Find<Button>(form, "SaveButton").PerformClick();
            // Pump checks the condition first, so if the form is already enabled after the click
            // it returns at once.
            Ui.Pump(() => form.Enabled);
        }

        private static async Task<string> IssueSetsJson(CalvarixTestSession session)
        {
            // The raw JSON is read so the tests can see exactly how dates were serialized.
            var response = await session.Api.RestClient.ExecuteGetAsync(new RestRequest($"api/v1/projects/{CalvarixTestSession.Riverside}/issue-sets"));
            return response.Content;
        }

        [Fact]
        public async Task SignedInUserCreatesAnIssueSetWithAMember()
        {
            using (var session = new CalvarixTestSession())
            {
                var factory = await SignInAndOpenProject(session, CalvarixTestSession.Anna);
                // Installed before the form opens, so every message the form shows is recorded.
                var messages = ShownMessages.Install();

                Ui.Run(() =>
                {
                    using (var form = factory.CreateIssueSetForm())
                    {
                        form.Show();
                        var grid = Ui.Find<DataGridView>(form, "IssueSetMembersDataGridView");
                        // The members grid fills after the form is shown, starting with the
                        // signed-in user as the only row.
                        Ui.Pump(() => grid.Rows.Count == 1);
                        var owner = grid.Rows[0];
                        Assert.Equal("Anna Berger", owner.Cells["DisplayName"].Value);
                        Assert.Equal(IssueSetMemberRole.Owner, owner.Cells["Role"].Value);
                        Assert.True(owner.ReadOnly);
                        // The owner's row is read-only, and its delete cell is disabled.
                        Assert.False(((DataGridViewDisableButtonCell)owner.Cells["Delete"]).Enabled);
                        // The owner's delete button does nothing.
                        Ui.Raise(grid, "OnCellClick", new DataGridViewCellEventArgs(grid.Columns["Delete"].Index, 0));
                        Assert.Equal(1, grid.Rows.Count);

                        // The name comes first: leaving the name box empty shows its "Required" error,
                        // which Mono cannot show with the form's blink rate of 0.
                        Ui.Find<TextBox>(form, "IssueSetNameTextBox").Text = "Level 2 coordination";
                        var users = Ui.Find<ComboBox>(form, "UsersComboBox");
                        users.Focus();
                        // After focus the combo's text is empty, which the test waits for before
                        // picking a user.
                        Ui.Pump(() => users.Text == "");
                        // Users are listed by name and company, so the exact full string is
                        // needed.
                        users.SelectedIndex = users.FindStringExact("Marco Rossi - Rossi Ingegneria");
                        Ui.Find<Button>(form, "AddButton").PerformClick();
                        // After Add the combo shows the SELECT_USER prompt again, and the new
                        // member is appended with the Member role.
                        Assert.Equal(Resources.SELECT_USER, users.Text);
                        Assert.Equal(2, grid.Rows.Count);
                        Assert.Equal("Marco Rossi", grid.Rows[1].Cells["DisplayName"].Value);
                        Assert.Equal(IssueSetMemberRole.Member, grid.Rows[1].Cells["Role"].Value);

                        // The day picked, whatever the time of day.
                        Ui.PickDate(Ui.Find<DateSelectionControl>(form, "dateSelectionControlStart"), new DateTime(2024, 3, 5, 14, 30, 0));
                        Ui.PickDate(Ui.Find<DateSelectionControl>(form, "dateSelectionControlEnd"), new DateTime(2024, 4, 30));
                        Save(form);
                    }
                });

                Assert.Empty(messages.Messages);
                var created = (await session.Api.GetIssueSets(CalvarixTestSession.Riverside, CancellationToken.None))
                    .Single(s => s.Name == "Level 2 coordination");
                // The signed-in user is stored as owner and the added Member as a contributor.
                Assert.Equal(new long[] { 101 }, created.Owners.Select(u => u.userId));
                Assert.Equal(new long[] { 102 }, created.Contributors.Select(u => u.userId));
                var json = await IssueSetsJson(session);
                // Both dates are stored as midnight UTC, although the start was picked in the
                // afternoon.
                Assert.Contains("2024-03-05T00:00:00.0000000Z", json);
                Assert.Contains("2024-04-30T00:00:00.0000000Z", json);
            }
        }

        [Fact]
        public async Task EmptyNameAndStartAfterEndAreRefusedUntilTheEndIsCleared()
        {
            using (var session = new CalvarixTestSession())
            {
                var factory = await SignInAndOpenProject(session, CalvarixTestSession.Anna);
                var messages = ShownMessages.Install();

                Ui.Run(() =>
                {
                    using (var form = factory.CreateIssueSetForm())
                    {
                        form.Show();
                        Ui.Pump(() => Ui.Find<DataGridView>(form, "IssueSetMembersDataGridView").Rows.Count == 1);
                        // With the name box empty, Save only shows the name-required message.
                        Save(form);
                        Assert.Equal(new[] { Resources.ADD_ISSUESET_NAME_REQUIRED }, messages.Messages);

                        Ui.Find<TextBox>(form, "IssueSetNameTextBox").Text = "Backwards";
                        Ui.PickDate(Ui.Find<DateSelectionControl>(form, "dateSelectionControlStart"), new DateTime(2024, 5, 10));
                        var end = Ui.Find<DateSelectionControl>(form, "dateSelectionControlEnd");
                        Ui.PickDate(end, new DateTime(2024, 5, 1));
                        Save(form);
                        // An end date before the start date is refused and the form stays open.
                        Assert.Equal(Resources.ISSUE_SET_DATES_VALIDATION_MESSAGE, messages.Messages.Last());
                        Assert.True(form.Visible);

                        // Without an end date the start is no longer after it.
                        Ui.Find<Button>(end, "buttonClear").PerformClick();
                        Save(form);
                        // No third message appeared, so this save passed validation; the server
                        // check below confirms it.
                        Assert.Equal(2, messages.Messages.Count);
                    }
                });

                var sets = await session.Api.GetIssueSets(CalvarixTestSession.Riverside, CancellationToken.None);
                // The set saved with no end date is on the server.
                Assert.Contains(sets, s => s.Name == "Backwards");
            }
        }

        [Fact]
        public async Task RefusedSaveIsShownAndTheFormStaysUsable()
        {
            using (var session = new CalvarixTestSession())
            {
                // A viewer of the project may not create issue sets; the server answers 403.
                var factory = await SignInAndOpenProject(session, CalvarixTestSession.Tom);
                var messages = ShownMessages.Install();

                Ui.Run(() =>
                {
                    using (var form = factory.CreateIssueSetForm())
                    {
                        form.Show();
                        Ui.Pump(() => Ui.Find<DataGridView>(form, "IssueSetMembersDataGridView").Rows.Count == 1);
                        Ui.Find<TextBox>(form, "IssueSetNameTextBox").Text = "Not allowed";
                        Save(form);

                        // Only the fixed prefix and line break are checked; what follows the line
                        // break is not asserted.
                        Assert.StartsWith(Resources.CannotCreateIssueSet + Environment.NewLine, Assert.Single(messages.Messages));
                        Assert.True(form.Visible);
                        // The form is visible and enabled again, so the user can change the input
                        // and save once more.
                        Assert.True(form.Enabled);
                    }
                });
            }
        }
    }
}
