/*
 * Tests the clash grid: a new clash is converted to a row, loaded into a TestsAndClashesDataSet,
 * and then read back from its Clashes table. The first test turns that row straight into an
 * issue-sync record. The second shows the grid control in a form and simulates mouse clicks on it.
 * Each test gets a fresh active document with one model from the base class.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Navisworks.Api.Plugins;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Dtos.Clashes;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.UI.Tests;
using CalsaTo.Integrations.Mvvm.Tests;
using CalsaTo.Integrations.Navisworks.UI.Clashes;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using CalsaTo.Integrations.Navisworks.UI.Controls;
using CalsaTo.Integrations.Navisworks.UI.Extensions;
using CalsaTo.Integrations.Navisworks.UI.Services;
using Xunit;
using ClashResultStatus = CalsaTo.Integrations.Common.Dtos.Clashes.Enums.ClashResultStatus;

namespace CalsaTo.Integrations.Navisworks.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the base constructor sets a new active
    /// document before every test.
    /// </summary>
    public class ClashGridTests : NavisworksDocument
    {
        /// <summary>
        /// The host's own Clash Detective pane, which shows the clash picked in the grid.
        /// </summary>
        private sealed class ClashDetectivePane : DockPanePlugin
        {
            /// <summary>
            /// A plain control is enough, since the test checks only whether the loaded pane
            /// becomes visible.
            /// </summary>
            public override Control CreateControlPane() => new Control();
            public override void DestroyControlPane(Control pane) => pane.Dispose();
        }

        [Fact]
        public void ANewClashGoesIntoTheGridAndComesBackAsAnOpenClashIssueToCreate()
        {
            // The metadata holds level "Level 2" and grid lines "A" and "3", which the row should
            // show as Level "Level 2" and GridIntersection "A-3".
            var clash = new ClashTestResultData
            {
                TestId = Guid.NewGuid(),
                Id = Guid.NewGuid(),
                DisplayName = "Clash1",
                Status = ClashResultStatus.New,
                Metadata = new ClashMetadata(new TestResultId(), new DateTime(2026, 3, 1), 0.25, new IfcElement("Level 2"), new Items(),
                    new GridIntersection { Line1 = new IfcElement("A"), Line2 = new IfcElement("3") }, new ClashPoint(1, 2, 3, 1))
            };
            // Assert.Same at the end checks that the sync carries this exact list instance, not a
            // copy.
            var models = new List<ModelStack> { new ModelStack { Id = "stack-1", DisplayName = "Structure" } };
            // No users and no issue sets are given, so the expected row has no linked issue: its
            // due date is DBNull and InCalvarix is false.
            var row = new ClashTestToClashTestRowDataConverter(null)
                .Convert(clash, models, "Walls vs Ducts", null, new Dictionary<long, UserNameDto>(), new List<IssueSetDto>());
            var dataSet = new TestsAndClashesDataSet();

            new TestAndClashDataSetLoaderService().PopulateTestResultsDataSet(dataSet, new List<ClashTestRowData> { row });
            // Index 1 is where the assertions expect the clash row; the click test finds its row
            // by ClashId instead.
            var clashRow = dataSet.Tables["Clashes"].Rows[1];
            var sync = clashRow.ToClashSync(null, clash, null);

            Assert.Equal("Level 2", clashRow["Level"]);
            Assert.Equal("A-3", clashRow["GridIntersection"]);
            Assert.Equal(DBNull.Value, clashRow["CalvarixDueDate"]);
            Assert.False(sync.InCalvarix);
            Assert.Equal(IssueStatus.Open, sync.Status);
            Assert.Equal(IssueType.Clash, sync.Type);
            // Open, Clash and LOW are the values expected for a new clash that has no issue yet.
            Assert.Equal(IssuePriority.LOW, sync.Priority);
            Assert.Null(sync.DueDate);
            Assert.Equal(ClashResultStatus.New, sync.NavisworksStatusNew);
            Assert.Same(models, sync.Models);
            Assert.Equal("Clash1", sync.CalvarixTitle);
        }

        [Fact]
        public void AClickOnAClashsBoxTicksItForCreationAndAClickBelowTheRowsDoesNothing()
        {
            var clash = new ClashTestResultData { TestId = Guid.NewGuid(), Id = Guid.NewGuid(), DisplayName = "Clash1", Status = ClashResultStatus.New };
            var row = new ClashTestToClashTestRowDataConverter(null)
                .Convert(clash, new List<ModelStack>(), "Walls vs Ducts", null, new Dictionary<long, UserNameDto>(), new List<IssueSetDto>());
            var dataSet = new TestsAndClashesDataSet();
            new TestAndClashDataSetLoaderService().PopulateTestResultsDataSet(dataSet, new List<ClashTestRowData> { row });
            var clashDetective = new DockPanePluginRecord(() => new ClashDetectivePane());
            Autodesk.Navisworks.Api.Application.Plugins.Records["ClashDockPane.Navisworks"] = clashDetective;
            using var session = new ServerSession();

            Ui.Run(() =>
            {
                // A 1400×400 form keeps the Selected cell of row 1 and some empty space below the
                // rows on screen. A cell that is not displayed would give an empty rectangle and a
                // click at 0,0.
                using var form = new Form { Size = new Size(1400, 400) };
                var control = new ClashDataGridViewControl { Dock = DockStyle.Fill };
                form.Controls.Add(control);
                form.Show();
                control.Initialise(session.BimApi, session.Logger, dataSet, new ClashReporter(null, session.Logger), session.ProjectData,
                    session.Permissions, session.Analytics, null, form);
                control.SelectedTestChanged(new HashSet<string> { clash.TestId.ToString() });
                var grid = Ui.Find<DataGridView>(control, "clashesView");
                // Pending layout runs first, so the cell display rectangle reflects the real
                // column widths.
                Application.DoEvents();

                // The click sets the current cell first, as the toolkit does, then the grid raises its click.
                grid.CurrentCell = grid["Selected", 1];
                var box = grid.GetCellDisplayRectangle(grid.Columns["Selected"].Index, 1, false);
                // The click lands in the box's centre. For example, a box at X=300, Y=40, 20 wide
                // and 22 high is clicked at (310, 51).
                Ui.Raise(grid, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, box.X + box.Width / 2, box.Y + box.Height / 2, 0));

                var clashRow = dataSet.Tables["Clashes"].Rows.Cast<System.Data.DataRow>().Single(r => r["ClashId"].ToString() == clash.Id.ToString());
                Assert.Equal(true, clashRow["Selected"]);
                Assert.Equal("Create", clashRow["CalvarixAction"]);
                Assert.True(clashDetective.LoadedPlugin.Visible);

                // Ending an edit clears the current cell; a click on the empty area under the rows then has no cell to tick.
                grid.CurrentCell = null;
                // This y value lies inside the grid but below the only row.
                Ui.Raise(grid, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, box.X + box.Width / 2, grid.Height - 5, 0));
                // The tick stays true, so the second click neither cleared it nor failed.
                Assert.Equal(true, clashRow["Selected"]);
            });
        }
    }
}
