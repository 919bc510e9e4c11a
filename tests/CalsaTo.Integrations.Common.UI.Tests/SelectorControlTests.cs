using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.Tests;
using CalsaTo.Integrations.Common.UI.Controls;
using CalsaTo.Integrations.Common.UI.Properties;
using Xunit;

namespace CalsaTo.Integrations.Common.UI.Tests
{
    public class SelectorControlTests
    {
        [Fact]
        public async Task UserSelectorListsTheProjectsUsersAndAddsThePickedOne()
        {
            using (var session = new CalvarixTestSession())
            {
                await session.SignIn(CalvarixTestSession.Anna);
                var projectData = new CommonProjectDataService(session.Api, session.Logger);
                await projectData.LoadCommonProjectData(CalvarixTestSession.Riverside);

                Ui.Run(() =>
                {
                    using (var form = new Form())
                    {
                        var selector = new UserSelectorControl();
                        selector.Initialize(session.Api, session.Logger, session.AppSettings, projectData);
                        UserInfo added = null;
                        selector.AddClicked += (sender, e) => added = e.Value;
                        form.Controls.Add(selector);
                        form.Show();

                        var users = Ui.Find<ComboBox>(form, "UsersComboBox");
                        Ui.Pump(() => users.Enabled);
                        // Project members who may be assigned, by name; the viewer is left out.
                        Assert.Equal(new[] { "Anna Berger - Berger Architekten", "Lena Vogt - Vogt Haustechnik", "Marco Rossi - Rossi Ingegneria" },
                            users.Items.Cast<object>().Select(users.GetItemText));

                        // The grey hint gives way when the box takes the focus.
                        users.Focus();
                        Ui.Pump(() => users.Text == "");
                        users.SelectedIndex = 1;
                        Ui.Find<Button>(form, "AddButton").PerformClick();
                        Assert.Equal(103, added.userId);
                        Assert.Equal(Resources.SELECT_USER, users.Text);
                    }
                });
            }
        }

        [Fact]
        public void DatePickedIsTheDayInUtcAndClearedToNone()
        {
            Ui.Run(() =>
            {
                using (var form = new Form())
                {
                    var dates = new DateSelectionControl();
                    var changes = 0;
                    dates.PropertyChanged += (sender, e) => changes++;
                    form.Controls.Add(dates);
                    form.Show();
                    Assert.Null(dates.GetDateString());

                    Ui.PickDate(dates, new DateTime(2024, 3, 5, 14, 30, 0));
                    Assert.Equal(new DateTime(2024, 3, 5), dates.SelectedDateTimeUtc);
                    Assert.Equal(DateTimeKind.Utc, dates.SelectedDateTimeUtc.Value.Kind);
                    Assert.Equal("2024-03-05T00:00:00.0000000Z", dates.GetDateString());
                    Assert.True(changes > 0);

                    Ui.Find<Button>(dates, "buttonClear").PerformClick();
                    Assert.Null(dates.SelectedDateTimeUtc);
                    Assert.Null(dates.GetDateString());
                }
            });
        }
    }
}
