/*
 * Drives the column chooser over a grid built from column metadata. Cancel must leave the columns
 * unchanged. OK must copy the check states onto the metadata's visibility, except for the
 * mandatory column, store the choice for the hideable columns, and send one analytics event. The
 * settings store is shared: a new SettingsCacheService reads back what the form saved. For that
 * reason the test clears it before and after it runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Tests;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.Forms;
using CalsaTo.Integrations.Common.UI.Extensions;
using CalsaTo.Integrations.Common.UI.Services;
using Xunit;

namespace CalsaTo.Integrations.Common.UI.Tests
{
    public class ChooseColumnsFormTests
    {
        [Fact]
        public void HiddenColumnIsRememberedAndLockedColumnsStay()
        {
            var settings = new SettingsCacheService();
            // Clears choices saved by earlier runs, so the starting check states come only from
            // the metadata.
            settings.ResetPublishClashColums();
            var testName = ColumnMetadata.CreateText("TestName", "Test name*", false, true);
            var level = ColumnMetadata.CreateText("Level", "Level", false, true, canBeHiddenByUser: true);
            var distance = ColumnMetadata.CreateText("Distance", "Distance", false, true, canBeHiddenByUser: true, isVisible: false);
            // The "Selected" checkbox column is forced out of the chooser, so the list shows the
            // three text columns plus the "Clash" subheading.
            var metadata = new[] { ColumnMetadata.CreateCheckbox("Selected", forceHideFromShowHideForm: true), testName, level, distance };
            var headers = new List<SubheadingRow> { new SubheadingRow { DataPropertyNameHeaderAppearsAbove = "Level", HeaderText = "Clash" } };

            using (var session = new CalvarixTestSession())
            {
                var analytics = new Analytics(session.AppSettings, session.Host, session.Api, session.Logger);
                Ui.Run(() =>
                {
                    using (var grid = new DataGridView())
                    {
                        grid.Columns.AddRange(metadata.ToDataGridViewColumns().ToArray());
                        // A choice that is cancelled leaves the columns as they were.
                        using (var form = new ChooseColumnsForm("Columns", grid.Columns, settings, headers, analytics))
                        {
                            form.Show();
                            // Index 2 is the "Level" item, as the list order asserted below shows.
                            Ui.Find<CheckedListBox>(form, "clbColumns").SetItemChecked(2, false);
                            Ui.Find<Button>(form, "butCancel").PerformClick();
                            Assert.True(level.IsVisible);
                        }

                        using (var form = new ChooseColumnsForm("Columns", grid.Columns, settings, headers, analytics))
                        {
                            form.Show();
                            var list = Ui.Find<CheckedListBox>(form, "clbColumns");
                            // The subheading row is placed directly above the column named by
                            // DataPropertyNameHeaderAppearsAbove, here "Level".
                            Assert.Equal(new[] { "Test name*", "Clash", "Level", "Distance" },
                                list.Items.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                            // Only "Level" starts checked: "Distance" was created hidden, and
                            // neither the mandatory column nor the subheading is checked.
                            Assert.Equal(new[] { false, false, true, false }, Enumerable.Range(0, 4).Select(list.GetItemChecked));

                            // The mandatory column cannot be hidden; the others can be switched.
                            list.SetItemChecked(0, false);
                            list.SetItemChecked(2, false);
                            list.SetItemChecked(3, true);
                            Ui.Find<Button>(form, "butOk").PerformClick();
                            // Unchecking the mandatory column had no effect; it stays visible.
                            Assert.True(testName.IsVisible);
                            Assert.False(level.IsVisible);
                            Assert.True(distance.IsVisible);
                        }
                    }
                });

                // A new service instance reads this, so the choice was persisted rather than held
                // by the form. Only the two hideable columns are stored.
                Assert.Equal(new Dictionary<string, bool> { ["Level"] = false, ["Distance"] = true },
                    new SettingsCacheService().RetrieveUserCustomizedPublishClashColumns());
                // Each checked column the user may hide is reported; the analytics are sent in the background.
                var reported = Wait.Until(() => session.Server.AnalyticsEvents
                    .Where(e => (string)e["event"] == "IssuesFromClashesClickedChooseColumnMessage").ToList(), e => e.Count > 0);
                // "Level" was unchecked, so it is not reported; only "Distance" is.
                Assert.Equal("Distance", (string)Assert.Single(reported)["properties"]["columnHeader"]);
            }

            // Leaves the shared store empty for later tests.
            settings.ResetPublishClashColums();
        }
    }
}
