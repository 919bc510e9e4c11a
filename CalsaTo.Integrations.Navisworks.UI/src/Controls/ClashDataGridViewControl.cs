/*
 * Shows the clashes of the selected tests in a virtual-mode DataGridView whose columns come from
 * ColumnMetadata, with list columns bound to project data and two group headings painted above the
 * column headers. Initialise stores the services and, when no grid service exists, creates the
 * HeaderMenuService and ClashesDataGridService. SelectedTestChanged then builds the columns on
 * first use and asks the grid service to create the data view, after which Paint, Scroll and
 * Resize handlers are attached once to redraw the headings and adjust frozen columns.
 * PrepareForNewInitialise disposes the grid service and clears the grid so that the next
 * Initialise and SelectedTestChanged rebuild everything. Initialise must run before
 * SelectedTestChanged, because view creation uses the stored logging and grid services.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.CalvarixControls;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.Comparers;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.Forms;
using CalsaTo.Integrations.Common.UI.Extensions;
using CalsaTo.Integrations.Common.UI.Services;
using CalsaTo.Integrations.Common.UI.Properties;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using CalsaTo.Integrations.Navisworks.UI.Services;

namespace CalsaTo.Integrations.Navisworks.UI.Controls
{
    public partial class ClashDataGridViewControl : UserControl
    {
        /// <summary>
        /// Cached column definitions used to create the grid's columns; filled by the
        /// ColumnMetadatas property.
        /// </summary>
        private System.Collections.Generic.IList<ColumnMetadata> _columnMetadatas;

        private IBimApiService _bimApiService;
        private IApplicationLoggingService _applicationLoggingService;
        private ICommonProjectDataService _commonProjectDataService;
        private ClashesDataGridService _clashesDataGridService;
        private HeaderMenuService _headerMenuService;
        /// <summary>
        /// Set once the Paint, Scroll and Resize handlers are attached; PrepareForNewInitialise
        /// does not reset it, so the handlers stay attached across re-initialisations of the same
        /// control.
        /// </summary>
        private bool hasInitializedDrawingEvents;

        /// <summary>
        /// Callback passed to Initialise; it runs after the header menu has changed column
        /// visibility.
        /// </summary>
        private Action _refreshDataGrid;

        /// <summary>
        /// Raised for every scroll of the grid, with the grid as sender, before any header repaint.
        /// </summary>
        public event EventHandler ScrollChanged;

        /// <summary>
        /// Each call returns a new list of 28 entries; hidden entries carry ids and permission
        /// flags alongside the visible columns. Initialise calls it again for HeaderMenuService, so
        /// that list is separate from the one cached by ColumnMetadatas.
        /// </summary>
        internal static List<ColumnMetadata> BuildColumns()
        {
            var columns = new List<ColumnMetadata>
            {
                ColumnMetadata.CreateHidden("ClashId"),
                ColumnMetadata.CreateHidden("TestId"),
                ColumnMetadata.CreateCheckbox("Selected", 35, false, false, true, true),
                ColumnMetadata.CreateText("TestName", Resources.PC_CLASH_FIELD_TESTNAME, false, true, false, 170, true, true, true, false),
                ColumnMetadata.CreateText("ClashName", Resources.PC_CLASH_FIELD_CLASHNAME, false, true, false, 100, true, true, true, true),
                ColumnMetadata.CreateSingleList("Status", Resources.PC_CLASH_FIELD_STATUS, true, true, typeof(string), false, 120, true, true),
                ColumnMetadata.CreateText("AssignedTo", Resources.PC_CLASH_FIELD_ASSIGNEDTO, false, true, false, 130, true, true, true, true),
                ColumnMetadata.CreateText("Level", Resources.PC_CLASH_FIELD_LEVEL, false, true, false, 120, true, true, false, true),
                ColumnMetadata.CreateText("GridIntersection", Resources.PC_CLASH_FIELD_GRID_INTERSECTION, false, true, false, 120, true, true, false, true),
                ColumnMetadata.CreateDate("Found", Resources.PC_CLASH_FIELD_FOUND, false, true, false, 200, true, false, true),
                ColumnMetadata.CreateText("Distance", Resources.PC_CLASH_FIELD_DISTANCE, false, true, false, 80, true, true, false, true),
                ColumnMetadata.CreateText("ClashPoint", Resources.PC_CLASH_FIELD_CLASH_POINT, false, true, false, 130, true, true, false, true),
                ColumnMetadata.CreateText("CalvarixAction", Resources.PC_CLASH_FIELD_ACONEXACTION, false, true, false, 100, false, false, true, false),
                ColumnMetadata.CreateText("CalvarixNumber", Resources.PC_CLASH_FIELD_ACONEXNUMBER, false, true, false, 120, true, false, true, false),

                ColumnMetadata.CreateHidden("AllowedCalvarixIssueStatuses"),
                ColumnMetadata.CreateHidden("OpenedIssueSets"),
                ColumnMetadata.CreateHidden("CanEditCalvarixIssueAssignee"),
                ColumnMetadata.CreateHidden("CanEditCalvarixIssueCommonData"),
                ColumnMetadata.CreateHidden("CanEditCalvarixIssueStatus"),
                ColumnMetadata.CreateHidden("CanEditCalvarixIssueSubjectModels"),

                ColumnMetadata.CreateSingleList("CalvarixStatus", Resources.PC_CLASH_FIELD_ACONEXSTATUS, true, true, typeof(string), true, 120, true, false),
                ColumnMetadata.CreateSingleList("CalvarixType", Resources.PC_CLASH_FIELD_ACONEXTYPE, true, true, typeof(string), true, 120, true, false),
                ColumnMetadata.CreateSingleList("CalvarixAssignedTo", Resources.PC_CLASH_FIELD_ACCONEXASSIGNEDTO, true, true, typeof(UserNameDto), true, 200, true, false),
                ColumnMetadata.CreateText("CalvarixTitle", Resources.PC_CLASH_FIELD_ACONEXTITLE, false, true, false, 200, true, true, true, false),
                ColumnMetadata.CreateDate("CalvarixDueDate", Resources.PC_CLASH_FIELD_ACONEXDUEDATE, true, true, true, 200, true, true, false),
                ColumnMetadata.CreateSingleList("CalvarixPriority", Resources.PC_CLASH_FIELD_ACONEXPRIORITY, true, true, typeof(string), true, 120, true, false),
                ColumnMetadata.CreateIssueSetsMultiList("CalvarixIssueSet", Resources.PC_CLASH_FIELD_ACCONEXISSUESET, true, true, typeof(List<IssueSetDto>), true, 300, true),
                ColumnMetadata.CreateMultiList("CalvarixModels", Resources.PC_CLASH_FIELD_ACCONEXMODELS, true, true, typeof(List<ModelStack>), true, 300, true)
            };

            return columns;
        }

        /// <summary>
        /// Only the designer layout is built here; the grid has no columns and the control has no
        /// services until Initialise and SelectedTestChanged run.
        /// </summary>
        public ClashDataGridViewControl()
        {
            InitializeComponent();
        }

        private System.Collections.Generic.IList<ColumnMetadata> ColumnMetadatas
        {
            get
            {
                // An empty cached list is rebuilt just like a null one, so the property never
                // returns an empty list.
                if (_columnMetadatas == null ||
                    _columnMetadatas.Count == 0)
                {
                    _columnMetadatas = BuildColumns();
                }

                return _columnMetadatas;
            }
        }

        /// <summary>
        /// Returns the summed Width of the visible columns in the left block, which is the checkbox
        /// column plus the nine clash fields, and 0 when there are no columns. Width is the full
        /// column width, so columns scrolled out of view still count. Example: with only Selected
        /// at 35 and TestName at 170 visible, it returns 205.
        /// </summary>
        public int GetGridLeftGrouping()
        {
            var offset = 0;
            // Set offset to the width of the columns we wish to count on the left of the grid
            if (clashesView != null)
            {
                foreach (DataGridViewColumn viewColumn in clashesView.Columns)
                {
                    // Every grid column must carry its ColumnMetadata in Tag; the cast and the
                    // IsVisible read depend on it.
                    var columnData = (ColumnMetadata)viewColumn.Tag;
                    if (columnData.IsVisible)
                    {
                        // This name list should stay in step with the first group in
                        // DrawColumnHeaderGroup, plus Selected.
                        if (columnData.DataPropertyName == "Selected"
                            || columnData.DataPropertyName == "TestName"
                            || columnData.DataPropertyName == "ClashName"
                            || columnData.DataPropertyName == "Status"
                            || columnData.DataPropertyName == "Level"
                            || columnData.DataPropertyName == "GridIntersection"
                            || columnData.DataPropertyName == "Found"
                            || columnData.DataPropertyName == "Distance"
                            || columnData.DataPropertyName == "ClashPoint"
                            || columnData.DataPropertyName == "AssignedTo")
                        {
                            offset += viewColumn.Width;
                        }
                    }
                }
            }
            return offset;
        }

        /// <summary>
        /// Resets the control so that the next Initialise builds fresh services: Initialise only
        /// creates them while _clashesDataGridService is null. Clearing the columns makes
        /// ColumnCount 0, so the next CreateViewForGrid adds the columns again and rebinds the list
        /// fields. The cached ColumnMetadatas list is kept and reused.
        /// </summary>
        public void PrepareForNewInitialise()
        {
            // The null-conditional covers a call made before any Initialise.
            _clashesDataGridService?.Dispose();

            _clashesDataGridService = null;
            _commonProjectDataService = null;

            // Clear the clash, so the next actions don't call into missing projects
            clashesView.DataSource = null;

            // Clear the existing rows
            clashesView.Rows.Clear();

            // Clear the existing columns
            clashesView.Columns.Clear();
        }

        /// <summary>
        /// Stores the services on every call, but builds the header menu and grid services only
        /// when none exist. A repeated call without PrepareForNewInitialise therefore keeps the
        /// earlier grid service, along with the data set, reporter and permissions it was built
        /// with.
        /// </summary>
        public void Initialise(IBimApiService bimApiService, IApplicationLoggingService applicationLoggingService,
                              TestsAndClashesDataSet dataSet, IClashReporter clashReporter,
                              ICommonProjectDataService commonProjectDataService,
                              IPermissionService permissionService, Analytics analytics, Action refreshDataGrid,
                              IWin32Window windowOwner)
        {
            _bimApiService = bimApiService;
            _applicationLoggingService = applicationLoggingService;
            _commonProjectDataService = commonProjectDataService;
            _refreshDataGrid = refreshDataGrid;

            // Binding here only reaches columns that already exist; on a fresh grid no column
            // matches and nothing is bound until CreateViewForGrid adds the columns.
            if (_bimApiService.UserHasAuthenticated)
            {
                BindListFields();
            }

            if (_clashesDataGridService == null)
            {
                // The header menu callback copies each column's IsVisible metadata to the grid,
                // then asks the owner to refresh.
                _headerMenuService = new HeaderMenuService(
                    BuildColumns(), clashesView, () =>
                    {
                        ConfigurColumnVisibilities(clashesView.Columns);
                        _refreshDataGrid?.Invoke();
                    }, new SettingsCacheService(), BuildGroupingsForColumns(), analytics, windowOwner);

                // isVirtualMode: true matches VirtualMode set on the grid in the designer.
                _clashesDataGridService = new ClashesDataGridService(clashesView, dataSet, _headerMenuService,
                                                                     permissionService, analytics,
                                                                     commonProjectDataService, clashReporter,
                                                                     _applicationLoggingService, hasFilterRow: true, isVirtualMode: true);
            }
        }

        /// <summary>
        /// Each SubheadingRow names the column where a heading begins: the first at TestName and
        /// the second at CalvarixAction. DrawColumnHeaderGroup paints the same two resource texts
        /// from its own width sums.
        /// </summary>
        private System.Collections.Generic.List<SubheadingRow> BuildGroupingsForColumns()
        {
            var groupings = new System.Collections.Generic.List<SubheadingRow>
            {
                new SubheadingRow
                {
                    DataPropertyNameHeaderAppearsAbove = "TestName",
                    HeaderText = Resources.PC_CLASH_HEADER_1
                },
                new SubheadingRow
                {
                    DataPropertyNameHeaderAppearsAbove = "CalvarixAction",
                    HeaderText = Resources.PC_CLASH_HEADER_2
                }
            };

            return groupings;
        }

        /// <summary>
        /// A null or empty set only clears DataSource and keeps the columns, so a later non-empty
        /// selection skips column creation and goes straight to building the view.
        /// </summary>
        public void SelectedTestChanged(ISet<string> selectedTestIds)
        {
            if (selectedTestIds != null
                && selectedTestIds.Any())
            {
                CreateViewForGrid(selectedTestIds);
            }
            else
            {
                clashesView.DataSource = null;
            }
        }

        /// <summary>
        /// Columns are created and list fields bound only when the grid has none, either on first
        /// use or after PrepareForNewInitialise. This bind does not check authentication, unlike
        /// the one in Initialise. The remaining steps run through the grid service's DoWork. Column
        /// properties and cached header settings are applied before CreateInitialDataView, and
        /// header formatting and drawing events come after it.
        /// </summary>
        private void CreateViewForGrid(ISet<string> selectedTestIds)
        {
            if (clashesView.ColumnCount == 0)
            {
                clashesView.ApplyGridFormatting();

                clashesView.Columns.AddRange(ColumnMetadatas.ToDataGridViewColumns().ToArray());

                _applicationLoggingService.LogInformation("Binding list fields");
                BindListFields();
            }

            _applicationLoggingService.LogInformation("Creating View");
            _clashesDataGridService.DoWork(() =>
            {
                // Stops DataGridView from generating extra columns from the data source; only the
                // metadata-built columns appear.
                clashesView.AutoGenerateColumns = false;

                clashesView.ApplyFrozenFormat();
                ConfigureAllColumns(clashesView.Columns);
                _headerMenuService.UpdateColumnMetaDataFromCache(clashesView.Columns);

                _applicationLoggingService.LogInformation("Assigning View to grid");
                _clashesDataGridService.CreateInitialDataView(selectedTestIds);

                _applicationLoggingService.LogInformation("Freezing first row");
                clashesView.ApplyFilterableGridFormatting();
                clashesView.InitializeHeader();
                // Attaches handlers only on the first view; it also runs the frozen-column check
                // once straight away.
                InitHeaderDrawingEvents();
            });

            _applicationLoggingService.LogInformation("Finished creating view");
        }

        /// <summary>
        /// Reapplies ColumnSetter to every column; it runs both at view creation and on every
        /// resize through ConfigureFrozenColumns.
        /// </summary>
        private void ConfigureAllColumns(DataGridViewColumnCollection dataGrid)
        {
            _applicationLoggingService.LogDebug("Configuring all columns");
            foreach (var viewColumn in dataGrid)
            {
                ColumnSetter.SetColumnProperties((DataGridViewColumn)viewColumn);
            }
        }

        /// <summary>
        /// Requires each column's Tag to be a ColumnMetadata; the column's Visible property simply
        /// mirrors IsVisible.
        /// </summary>
        private void ConfigurColumnVisibilities(DataGridViewColumnCollection dataGrid)
        {
            // Sets whether the columns are visible or not on the grid.
            foreach (DataGridViewColumn viewColumn in dataGrid)
            {
                var columnData = (ColumnMetadata)viewColumn.Tag;
                viewColumn.Visible = columnData.IsVisible;
            }
        }

        private void ClashesView_Resize(object sender, EventArgs e)
        {
            ConfigureFrozenColumns();
        }

        /// <summary>
        ///     Configures the frozen columns.
        /// </summary>
        public void ConfigureFrozenColumns()
        {
            // A hidden control skips the work, including the header repaint.
            if (!Visible)
            {
                return;
            }

            // Stays true only if no column is both displayed and unfrozen, so every on-screen
            // column is frozen, or none is shown. Example: when the grid is narrowed until frozen
            // columns fill the whole visible width, all columns are unfrozen, because frozen
            // columns never scroll and the rest could not be reached.
            var isInitialDisplay = true;
            // Column properties are reapplied first, so the check below sees their resulting
            // Frozen and Displayed states.
            ConfigureAllColumns(clashesView.Columns);

            foreach (DataGridViewColumn viewColumn in clashesView.Columns)
            {
                if (viewColumn.Displayed && !viewColumn.Frozen)
                {
                    isInitialDisplay = false;
                }
            }

            if (isInitialDisplay)
            {
                // unfreeze all the columns
                foreach (var viewColumn in clashesView.Columns)
                {
                    ((DataGridViewColumn)viewColumn).Frozen = false;
                }
            }

            // ReDraw the formatting for the group title as it moves when scrolling.
            clashesView.RepaintHeader();
        }

        /// <summary>
        /// Only horizontal scrolling repaints the header, because the heading widths come from
        /// column display rectangles, which change when columns scroll sideways.
        /// </summary>
        private void ClashesView_Scroll(object sender, ScrollEventArgs e)
        {
            ScrollChanged?.Invoke(sender, e);

            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                clashesView.RepaintHeader();
            }
        }

        private void InitHeaderDrawingEvents()
        {
            if (hasInitializedDrawingEvents)
            {
                return;
            }

            clashesView.Paint += ClashesView_Paint;
            clashesView.Scroll += ClashesView_Scroll;

            // InitGridFrozenCellEvents should always be run after the Scroll event as it triggers a forced re-draw on change of width
            InitGridFrozenCellEvents();
            // The flag is set only after all handlers are attached, so a later call does nothing.
            hasInitializedDrawingEvents = true;
        }

        /// <summary>
        /// The handler is also called directly so the frozen-column check runs now rather than
        /// waiting for the first resize.
        /// </summary>
        private void InitGridFrozenCellEvents()
        {
            clashesView.Resize += ClashesView_Resize;
            ClashesView_Resize(this, System.EventArgs.Empty);
        }

        private void ClashesView_Paint(object sender, PaintEventArgs e)
        {
            DrawColumnHeaderGroup(e);
        }

        /// <summary>
        /// Sums the on-screen header width of each group from GetCellDisplayRectangle with
        /// cutOverflow true, which clips partly visible columns and gives empty rectangles for
        /// columns out of view. Group 1 is the nine clash fields, group 2 is CalvarixAction and
        /// group 3 is the other Calvarix fields. Hidden or invisible columns add nothing, so the
        /// hidden names in the group 3 list never count. Example: with Selected 35 wide, group 1 at
        /// 500 and CalvarixAction at 100, heading 1 spans X 37, width 498, and heading 2 starts at
        /// X 637 with width grp3Width minus 2.
        /// </summary>
        private void DrawColumnHeaderGroup(PaintEventArgs e)
        {
            // The Paint handler stays attached after PrepareForNewInitialise clears the columns;
            // this guard skips drawing then.
            if (clashesView.Columns.Count == 0)
            {
                return;
            }

            // Looks the checkbox column up by the name "Selected"; heading 1 uses this rectangle's
            // width whether or not the column is visible.
            var checkBoxIndex = clashesView.Columns["Selected"].Index;
            var checkboxRect = clashesView.GetCellDisplayRectangle(checkBoxIndex, -1, true);
            var drawBounds = new Rectangle();

            // Stays 0 when Selected is hidden or invisible; only heading 2's position uses it.
            var checkBoxWidth = 0;

            var grp1Width = 0;
            var grp2Width = 0;
            var grp3Width = 0;
            foreach (DataGridViewColumn viewColumn in clashesView.Columns)
            {
                var columnData = (ColumnMetadata)viewColumn.Tag;

                if (columnData.ColumnType == ColumnType.Hidden || !columnData.IsVisible)
                {
                    continue;
                }

                if (columnData.DataPropertyName == "Selected")
                {
                    checkBoxWidth = clashesView.GetCellDisplayRectangle(viewColumn.Index, -1, true).Width;
                }
                else if (columnData.DataPropertyName == "TestName"
                         || columnData.DataPropertyName == "ClashName"
                         || columnData.DataPropertyName == "Status"
                         || columnData.DataPropertyName == "Level"
                         || columnData.DataPropertyName == "GridIntersection"
                         || columnData.DataPropertyName == "Found"
                         || columnData.DataPropertyName == "Distance"
                         || columnData.DataPropertyName == "ClashPoint"
                         || columnData.DataPropertyName == "AssignedTo")
                {
                    grp1Width += clashesView.GetCellDisplayRectangle(viewColumn.Index, -1, true).Width;
                }
                else if(columnData.DataPropertyName == "CalvarixAction")
                {
                    grp2Width += clashesView.GetCellDisplayRectangle(viewColumn.Index, -1, true).Width;
                }
                else if(columnData.DataPropertyName == "CalvarixNumber"
                        || columnData.DataPropertyName == "CalvarixStatus"
                        || columnData.DataPropertyName == "AllowedCalvarixIssueStatuses"
                        || columnData.DataPropertyName == "CanEditCalvarixIssueAssignee"
                        || columnData.DataPropertyName == "CanEditCalvarixIssueCommonData"
                        || columnData.DataPropertyName == "CanEditCalvarixIssueStatus"
                        || columnData.DataPropertyName == "CanEditCalvarixIssueSubjectModels"
                        || columnData.DataPropertyName == "OpenedIssueSets"
                        || columnData.DataPropertyName == "CalvarixType"
                        || columnData.DataPropertyName == "CalvarixAssignedTo"
                        || columnData.DataPropertyName == "CalvarixTitle"
                        || columnData.DataPropertyName == "CalvarixDueDate"
                        || columnData.DataPropertyName == "CalvarixPriority"
                        || columnData.DataPropertyName == "CalvarixIssueSet"
                        || columnData.DataPropertyName == "CalvarixModels")
                {
                    grp3Width += clashesView.GetCellDisplayRectangle(viewColumn.Index, -1, true).Width;
                }
            }

            // Heading text uses the header foreground colour on a ControlLightLight fill; both
            // brushes are disposed when drawing ends.
            using (var drawingBrush = new SolidBrush(this.clashesView.ColumnHeadersDefaultCellStyle.ForeColor))
            using (var clashHeaderBrush = new SolidBrush(System.Drawing.SystemColors.ControlLightLight))
            {

                // TestColumnHeader
                drawBounds.X = checkboxRect.Width + 2;
                // Y starts at 0, so the fill sits at Y 2 and, after the offsets below, the text
                // sits at Y 4.
                drawBounds.Y += 2;
                drawBounds.Width = grp1Width - 2;
                drawBounds.Height = 23;

                e.Graphics.FillRectangle(clashHeaderBrush, drawBounds);
                drawBounds.X += 7;
                drawBounds.Y += 2;
                e.Graphics.DrawString(Resources.PC_CLASH_HEADER_1, DataGridViewExtensions.GroupingHeaderFont, drawingBrush, drawBounds,
                                      DataGridViewExtensions.GroupingHeaderFormat);

                // CalvarixMetadataColumnHeader

                drawBounds.X = grp1Width + checkBoxWidth + grp2Width + 2;
                // Moves Y back from 4 to 2, so heading 2's fill lines up with heading 1 and keeps
                // the same height of 23.
                drawBounds.Y += -2;
                drawBounds.Width = grp3Width - 2;

                e.Graphics.FillRectangle(clashHeaderBrush, drawBounds);
                drawBounds.X += 7;
                drawBounds.Y += 2;
                e.Graphics.DrawString(Resources.PC_CLASH_HEADER_2, DataGridViewExtensions.GroupingHeaderFont, drawingBrush, drawBounds, DataGridViewExtensions.GroupingHeaderFormat);
                
                // The sort glyph is drawn after the headings, using the sort column and direction
                // held statically on BaseClashComparer.
                clashesView.DrawSortGlyph(e, BaseClashComparer.ColumnToSortBy, BaseClashComparer.SortDirection, _applicationLoggingService);
            }
        }

        /// <summary>
        /// Binds the data sources of the combo box and checked-list columns from
        /// _commonProjectDataService, which must be set; after PrepareForNewInitialise it is null
        /// until Initialise runs again.
        /// </summary>
        private void BindListFields()
        {
            // Bind User Fields
            BindUserFields();

            // Bind IssueSetFields
            BindIssueSetFields();

            // BindModelFields

            BindModelFields();

            BindNavisworksStatusFields();

            BindCalvarixStatusFields();

            BindCalvarixPriorityFields();

            BindCalvarixTypeFields();
        }

        /// <summary>
        /// Each of the four status, priority and type binders maps one column to a project
        /// collection, showing DisplayName and storing Code as the cell value.
        /// </summary>
        private void BindNavisworksStatusFields()
        {
            var bindingFields = new[] { "Status" };

            BindDataBoundColumns(this.clashesView, bindingFields, _commonProjectDataService.NavisworksStatus,
                                 "DisplayName", "Code");
        }

        private void BindCalvarixStatusFields()
        {
            var bindingFields = new[] { "CalvarixStatus" };

            BindDataBoundColumns(this.clashesView, bindingFields, _commonProjectDataService.CalvarixStatus,
                                 "DisplayName", "Code");
        }

        private void BindCalvarixPriorityFields()
        {
            var bindingFields = new[] { "CalvarixPriority" };

            BindDataBoundColumns(this.clashesView, bindingFields, _commonProjectDataService.CalvarixPriority,
                                 "DisplayName", "Code");
        }

        private void BindCalvarixTypeFields()
        {
            var bindingFields = new[] { "CalvarixType" };

            BindDataBoundColumns(this.clashesView, bindingFields, _commonProjectDataService.CalvarixType, "DisplayName",
                                 "Code");
        }

        /// <summary>
        /// Model choices show DisplayName and store Id.
        /// </summary>
        private void BindModelFields()
        {
            var bindingFields = new[] { "CalvarixModels" };

            BindDataBoundColumns(this.clashesView, bindingFields, _commonProjectDataService.Models, "DisplayName", "Id");
        }

        private void BindIssueSetFields()
        {
            var bindingFields = new[] { "CalvarixIssueSet" };

            // Only issue sets whose permission allows adding issues are offered. ToList takes a
            // snapshot, so later changes to IssueSetList are not seen until the fields are bound
            // again.
            var dataSource = _commonProjectDataService.IssueSetList.Where(i => i.Permission.canAddIssues).ToList();

            BindDataBoundColumns(this.clashesView, bindingFields, dataSource, "Name", "Id");
        }

        private void BindUserFields()
        {
            var bindingFields = new[] { "CalvarixAssignedTo" };

            // Users show DisplayName and store the value read through the member name "userId".
            BindDataBoundColumns(this.clashesView, bindingFields, _commonProjectDataService.AssignableUserNamesOnProject,
                                 "DisplayName", "userId");
        }

        /// <summary>
        /// Finds the columns whose DataPropertyName appears in dataProperties and binds only those
        /// that are combo box, model-stack or issue-set checked-list columns; matching columns of
        /// other kinds are left alone. An empty collection still gets bound, so those lists offer
        /// no items.
        /// </summary>
        private static void BindDataBoundColumns<T>(System.Windows.Forms.DataGridView clashesView,
                                                    string[] dataProperties, System.Collections.Generic.ICollection<T> dataSource,
                                                    string displayMember, string valueMember)
        {
            var columns = clashesView.Columns.OfType<DataGridViewColumn>().Where(p => dataProperties.Contains(p.DataPropertyName)).ToList();

            // Binds the combo columns
            foreach (var dgvCol in columns.OfType<DataGridViewComboBoxColumn>())
            {
                dgvCol.DisplayMember = displayMember;
                dgvCol.ValueMember = valueMember;
                dgvCol.DataSource = dataSource;
            }

            foreach (var dgvCol in columns.OfType<ModelStackCheckedListBoxColumn>())
            {
                dgvCol.DisplayMember = displayMember;
                dgvCol.ValueMember = valueMember;
                dgvCol.DataSource = dataSource;
            }

            foreach (var dgvCol in columns.OfType<IssueSetsCheckedListBoxColumn>())
            {
                dgvCol.DisplayMember = displayMember;
                dgvCol.ValueMember = valueMember;
                dgvCol.DataSource = dataSource;
            }
        }

        /// <summary>
        /// Attaching any handler stops DataGridView from showing its default error dialog; the
        /// empty body leaves cell data errors unreported and lets the grid carry on.
        /// </summary>
        private void dataGrid_DataError(object sender, System.Windows.Forms.DataGridViewDataErrorEventArgs e)
        {
        }
    }
}
