/*
 * A WinForms control that shows clash tests in a single grid, with a hidden id column, a selection
 * checkbox and a run of text columns under a painted group header band. Column definitions are
 * built once by the static constructor and shared by every instance. After construction, callers
 * must call Initialise. On its first call it creates a ClashesDataGridService around the grid,
 * adds the columns, binds the unfiltered view and hooks the paint, scroll and resize handlers.
 * From then on those handlers redraw the band and adjust frozen columns as the grid moves or
 * changes size.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.Comparers;
using CalsaTo.Integrations.Common.UI.Extensions;
using CalsaTo.Integrations.Common.UI.Properties;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using CalsaTo.Integrations.Navisworks.UI.Services;


namespace CalsaTo.Integrations.Navisworks.UI.Controls
{
    public class TestDataGridViewControl : UserControl
    {
        /// <summary>
        /// Column order is fixed here: TestId comes first and Selected is at index 1, which
        /// DrawColumnHeaderGroup relies on when it measures the band's starting position.
        /// </summary>
        private static readonly IList<ColumnMetadata> ColumnMetadatas;
        private TestsAndClashesDataSet _testsAndClashesDataSet;
        private IApplicationLoggingService _applicationLoggingService;
        private ClashesDataGridService _clashesDataGridService;
        private IContainer components;
        private System.Windows.Forms.DataGridView clashesView;

        static TestDataGridViewControl()
        {
            ColumnMetadatas = BuildColumns();
        }

        /// <summary>
        /// Returns a new list on each call; the checkbox column is 35 wide, the TestName column 400
        /// and each of the other seven text columns 150.
        /// </summary>
        internal static List<ColumnMetadata> BuildColumns()
        {
            return new List<ColumnMetadata>
            {
                ColumnMetadata.CreateHidden(nameof(TestsAndClashesDataSet.TestsAndClashesRow.TestId)),
                ColumnMetadata.CreateCheckbox(nameof(TestsAndClashesDataSet.TestsAndClashesRow.Selected), 35, false, false, false, false),
                ColumnMetadata.CreateText(nameof(TestsAndClashesDataSet.TestsAndClashesRow.TestName), Resources.PC_TESTS_FIELD_NAME, false, true, false, 400, true, false, true, false),
                ColumnMetadata.CreateText(nameof(TestsAndClashesDataSet.TestsAndClashesRow.Status), Resources.PC_TESTS_FIELD_STATUS, false, true, false, 150, true, false, true, false),
                ColumnMetadata.CreateText(nameof(TestsAndClashesDataSet.TestsAndClashesRow.Clashes), Resources.PC_TESTS_FIELD_CLASHES, false, true, false, 150, true, false, true, false),
                ColumnMetadata.CreateText(nameof(TestsAndClashesDataSet.TestsAndClashesRow.New), Resources.PC_TESTS_FIELD_NEW, false, true, false, 150, true, false, true, false),
                ColumnMetadata.CreateText(nameof(TestsAndClashesDataSet.TestsAndClashesRow.Active), Resources.PC_TESTS_FIELD_ACTIVE, false, true, false, 150, true, false, true, false),
                ColumnMetadata.CreateText(nameof(TestsAndClashesDataSet.TestsAndClashesRow.Reviewed), Resources.PC_TESTS_FIELD_REVIEWED, false, true, false, 150, true, false, true, false),
                ColumnMetadata.CreateText(nameof(TestsAndClashesDataSet.TestsAndClashesRow.Approved), Resources.PC_TESTS_FIELD_APPROVED, false, true, false, 150, true, false, true, false),
                ColumnMetadata.CreateText(nameof(TestsAndClashesDataSet.TestsAndClashesRow.Resolved), Resources.PC_TESTS_FIELD_RESOLVED, false, true, false, 150, true, false, true, false),
            };
        }
        public TestDataGridViewControl()
        {
            InitializeComponent();
        }

        public void Initialise(IApplicationLoggingService applicationLoggingService, TestsAndClashesDataSet dataSet,
            IClashReporter clashReporter, ICommonProjectDataService commonProjectDataService, IPermissionService permissionService, Analytics analytics)
        {
            _testsAndClashesDataSet = dataSet;
            _applicationLoggingService = applicationLoggingService;
            // On a second call the data set and logger fields are replaced, but no new service is
            // created and the view is not rebuilt, so the service keeps the data set it was given
            // the first time.
            if (_clashesDataGridService == null)
            {
                _clashesDataGridService = new ClashesDataGridService(clashesView, _testsAndClashesDataSet, null,
                    permissionService, analytics, commonProjectDataService,
                    clashReporter, applicationLoggingService, false, false);
                CreateViewForGrid();                
            }
        }

        private void CreateViewForGrid()
        {
            // Columns are added only while the grid is empty, so a repeated call cannot add a
            // duplicate set.
            if (clashesView.ColumnCount == 0)
            {
                clashesView.ApplyGridFormatting();

                clashesView.Columns.AddRange(ColumnMetadatas.ToDataGridViewColumns().ToArray());

                _applicationLoggingService.LogInformation("Binding list fields");
            }

            _applicationLoggingService.LogInformation("Creating View");

            _clashesDataGridService.DoWork(() =>
            {
                // With auto-generation off, assigning DataSource below binds only the columns
                // added from ColumnMetadatas instead of adding one column for every field in the
                // view.
                clashesView.AutoGenerateColumns = false;

                // Column properties are applied before the DataSource is assigned, so the grid
                // binds into columns that are already configured.
                ConfigureAllColumns(clashesView.Columns);

                _applicationLoggingService.LogInformation("Assigning View to grid");

                clashesView.DataSource = _clashesDataGridService.CreateUnfilteredDataView();
                DataGridViewExtensions.InitializeHeader(clashesView);

                // The handlers are hooked only after binding, because the resize pass they trigger
                // reads the columns' Displayed and Frozen state.
                InitHeaderDrawingEvents();
            });

            _applicationLoggingService.LogInformation("Finished creating view");
        }

        private void ConfigureAllColumns(DataGridViewColumnCollection dataGrid)
        {
            _applicationLoggingService.LogInformation("Configuring all columns");

            foreach (DataGridViewColumn column in dataGrid)
            {
                ColumnSetter.SetColumnProperties(column);
            }
        }

        private void ClashesView_Resize(object sender, System.EventArgs e)
        {
            // Stays true only when no displayed column is unfrozen, i.e. every visible column is
            // frozen; in that case all columns are unfrozen so the grid keeps a part that can
            // scroll.
            bool unfreezeColumns = true;

            // Column properties are reapplied on every resize, before the frozen state is checked.
            ConfigureAllColumns(clashesView.Columns);

            foreach (DataGridViewColumn column in clashesView.Columns)
            {
                if (column.Displayed && !column.Frozen)
                {
                    unfreezeColumns = false;
                    break;
                }
            }

            if (unfreezeColumns)
            {
                foreach (DataGridViewColumn currentColumn in clashesView.Columns)
                {
                    currentColumn.Frozen = false;
                }
            }

            clashesView.RepaintHeader();
        }

        private void InitHeaderDrawingEvents()
        {
            // Removing each handler before adding it keeps exactly one subscription per event,
            // even if the view is created more than once.
            clashesView.Paint -= ClashesView_Paint;
            clashesView.Paint += ClashesView_Paint;
            clashesView.Scroll -= ClashesView_Scroll;
            clashesView.Scroll += ClashesView_Scroll;

            InitGridFrozenCellEvents();
        }

        private void InitGridFrozenCellEvents()
        {
            clashesView.Resize -= ClashesView_Resize;
            clashesView.Resize += ClashesView_Resize;

            // One resize pass runs straight away, so the frozen state matches the current size
            // without waiting for the first real resize.
            ClashesView_Resize(this, System.EventArgs.Empty);
        }

        private void ClashesView_Paint(object sender, PaintEventArgs e)
        {
            DrawColumnHeaderGroup(e);
        }

        private void ClashesView_Scroll(object sender, ScrollEventArgs e)
        {
            // Only horizontal scrolling moves the column headers, so the band over them is redrawn
            // only for that orientation.
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                clashesView.RepaintHeader();
            }
        }

        private void DrawColumnHeaderGroup(PaintEventArgs e)
        {
            // Row -1 is the header row, so this is the visible header rectangle of the Selected
            // column; the band's X and Y are measured from it.
            Rectangle boundRect = clashesView.GetCellDisplayRectangle(1, -1, true);

            int updateWidth = 0;
            int freezeWidth = 0;

            // Display rectangles are clipped to the visible area, so only on-screen widths add up.
            // For example, with all columns fully visible at their set widths, freezeWidth is 35
            // and updateWidth is 400 + 7 × 150 = 1450.
            foreach (DataGridViewColumn col in clashesView.Columns)
            {
                // Every column's Tag must hold a ColumnMetadata, since its ColumnType and
                // DataPropertyName are read without a null check.
                ColumnMetadata metadata = (ColumnMetadata)col.Tag;

                if (metadata.ColumnType == ColumnType.Hidden)
                {
                    continue;
                }

                if (metadata.DataPropertyName == nameof(TestsAndClashesDataSet.TestsAndClashesRow.Selected))
                {
                    freezeWidth += clashesView.GetCellDisplayRectangle(col.Index, -1, true).Width;
                }
                else
                {
                    updateWidth += clashesView.GetCellDisplayRectangle(col.Index, -1, true).Width;
                }
            }

            // fill-in rectangle using the 'control light' colour to match the column headers
            using (SolidBrush headerBrush = new SolidBrush(SystemColors.ControlLightLight))
            using (SolidBrush textBrush = new SolidBrush(clashesView.ColumnHeadersDefaultCellStyle.ForeColor))
            {
                // The band starts 1 pixel past the Selected column and stays 1 pixel inside each
                // edge. It covers the upper half of the header, less 2 pixels. With the widths
                // above, it begins 36 pixels after the checkbox header's X and is 1448 wide.
                boundRect.X += freezeWidth + 1;
                boundRect.Y += 1;
                boundRect.Width = updateWidth - 2;
                boundRect.Height = boundRect.Height / 2 - 2;

                e.Graphics.FillRectangle(headerBrush, boundRect);

                // The caption is inset 7 pixels from the band's left edge and 2 pixels below its
                // top.
                boundRect.X += 7;
                boundRect.Y += 2;
                e.Graphics.DrawString(Resources.PC_TESTS_HEADER_1,
                    DataGridViewExtensions.GroupingHeaderFont, textBrush, boundRect,
                    DataGridViewExtensions.GroupingHeaderFormat);

                // The sort glyph is drawn after the band is filled, so the band does not paint
                // over it.
                clashesView.DrawSortGlyph(e, BaseClashComparer.ColumnToSortBy,
                BaseClashComparer.SortDirection, _applicationLoggingService);
            }
        }

        private void dataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Grid data errors are only logged, with their row and column indexes and the
            // exception message.
            _applicationLoggingService.LogError(e.Exception,
                $"row: {e.RowIndex}, col: {e.ColumnIndex}, msg: {e.Exception.Message}");
        }

        private void clashesView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var tag = (ColumnMetadata)((System.Windows.Forms.DataGridView)sender).Columns[e.ColumnIndex]
                .Tag;

            // Button columns never enter edit mode, whatever their editable flag says.
            if (tag.ColumnType == ColumnType.Button)
            {
                e.Cancel = true;
                return;
            }

            // Other columns become editable only when their metadata sets ClashContentEditable,
            // which limits typing to columns marked for it even though EditMode is EditOnEnter.
            e.Cancel = !tag.ClashContentEditable;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer's components container is disposed here; the grid is released
            // through the base class's Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.clashesView = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.clashesView)).BeginInit();
            this.SuspendLayout();
            // 
            // clashesView
            // 
            this.clashesView.AllowUserToAddRows = false;
            this.clashesView.AllowUserToDeleteRows = false;
            this.clashesView.AllowUserToOrderColumns = true;
            this.clashesView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.clashesView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.clashesView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.clashesView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clashesView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.clashesView.Location = new System.Drawing.Point(0, 0);
            this.clashesView.Name = "clashesView";
            this.clashesView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            this.clashesView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.clashesView.Size = new System.Drawing.Size(206, 177);
            this.clashesView.TabIndex = 11;
            this.clashesView.VirtualMode = true;
            this.clashesView.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.clashesView_CellBeginEdit);
            this.clashesView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGrid_DataError);
            // 
            // ClashDataGridViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.clashesView);
            this.Name = "ClashDataGridViewControl";
            this.Size = new System.Drawing.Size(206, 177);
            ((System.ComponentModel.ISupportInitialize)(this.clashesView)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
