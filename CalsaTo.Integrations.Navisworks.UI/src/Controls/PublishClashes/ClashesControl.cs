/*
 * Shows the clash-selection step, with a grid of clashes, header labels sized to the grid, a
 * snapshot-size drop-down and Publish and Cancel buttons. The host must call InitialiseGridView
 * before anything that touches the clash rows, because the shared TestsAndClashesDataSet is only
 * stored there. When tests are picked, SelectedTestsChanged updates the grid, realigns the header
 * labels and marks new clashes as selected. Cancel clears all selections before raising its event,
 * and Publish and the size choice are passed straight to the host.
 */
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Constants;
using CalsaTo.Integrations.Common.UI.Controls.DataGridView.Comparers;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Navisworks.UI.Controls.PublishClashes
{
	/// <summary>
	/// Clash-selection step of the publish flow. It keeps row selection in the shared data set and
	/// hands cancel, publish and snapshot-size choices to its host through events.
	/// </summary>
	public class ClashesControl : UserControl
	{
		#region Fields

		/// <summary>
		/// Stays null until InitialiseGridView runs. The same instance is handed to the grid, so
		/// row edits made here are seen by the grid.
		/// </summary>
		private TestsAndClashesDataSet _testsAndClashesDataSet;

		#endregion Fields

		#region Constructors

		public ClashesControl()
		{
			InitializeComponent();

			selectClashesPanel.Dock = DockStyle.Fill;
			selectClashesPanel.Visible = true;
			cancelButton.Enabled = true;
			publishButton.Visible = true;
			bottomNavigationPanel.Visible = true;
			selectClashesPanel.Visible = true;

			// Item order matters: index 0 is full size (flag false) and index 1 is reduced size
			// (flag true). The ComboBox shows each item's ToString text.
			viewpointSnapshotImageSize.Items.Add(new ViewpointSnapshotImageSizeItem(false, Common.UI.Properties.Resources.PC_VIEWPOINT_SNAPSHOT_IMAGE_SIZE_FULL));
			viewpointSnapshotImageSize.Items.Add(new ViewpointSnapshotImageSizeItem(true, Common.UI.Properties.Resources.PC_VIEWPOINT_SNAPSHOT_IMAGE_SIZE_REDUCED));
			viewpointSnapshotImageSizeLabel.Visible = true;
			viewpointSnapshotImageSize.Visible = true;
			// Index 1 is the reduced-size item (flag true), so reduced is the default. This fires
			// SelectedValueChanged before anyone can subscribe, so listeners are not told of the
			// default.
			viewpointSnapshotImageSize.SelectedIndex = 1;

			pnlHeadingTitle.Visible = true;
			lblTitle.Text = Common.UI.Properties.Resources.PC_BREADCRUMB_STEP2;
			selectClashesHeaderLabel.Text = Common.UI.Properties.Resources.PC_CLASH_TITLE_1;
			selectClashesHeaderLabel2.Text = Common.UI.Properties.Resources.PC_CLASH_TITLE_2;
			// Runs before the grid has been initialised, so GetGridLeftGrouping is read from a
			// grid that has no data yet.
			SetLabelSizesAndPositions();

			// VisibleChanged fires on both show and hide, so frozen columns are configured again
			// each time the control's visibility flips.
			VisibleChanged += new EventHandler((sender, args) =>
			{
				// Post runs the frozen-column setup as a later message on the UI thread instead of
				// inside the VisibleChanged raise. Current is set only on a Windows Forms UI
				// thread.
				System.Threading.SynchronizationContext.Current.Post(o =>
				{
					clashDataGridViewControl1.ConfigureFrozenColumns();
				}, null);
			});
		}

		#endregion Constructors

		#region Events

		public event EventHandler CancelButtonClick;

		public event EventHandler PublishButtonClick;

		public event EventHandler<bool> ViewpointSnapshotImageSizeChanged;

		#endregion Events

		#region Methods

		/// <summary>
		/// Must run before SelectedTestsChanged, SelectAllNewClashesByDefault or Cancel, which all
		/// read _testsAndClashesDataSet. The grid gets SetLabelSizesAndPositions so it can realign
		/// the header labels itself.
		/// </summary>
		public void InitialiseGridView(IBimApiService bimApiService, IApplicationLoggingService applicationLoggingService,
			TestsAndClashesDataSet testsAndClashesDataSet, IClashReporter clashReporter, ICommonProjectDataService commonProjectDataService,
			IPermissionService permissionService, Analytics analytics, IWin32Window windowOwner)
		{
			// Stored before the grid is initialised, so later selection methods read the same data
			// set the grid binds to.
			_testsAndClashesDataSet = testsAndClashesDataSet;

			clashDataGridViewControl1.Initialise(bimApiService, applicationLoggingService, testsAndClashesDataSet, clashReporter,
				commonProjectDataService, permissionService, analytics, SetLabelSizesAndPositions, windowOwner);
		}

		/// <summary>
		/// Only forwards to the grid and does not touch _testsAndClashesDataSet.
		/// </summary>
		public void PrepareForGridViewInitialise()
		{
			clashDataGridViewControl1.PrepareForNewInitialise();
		}

		/// <summary>
		/// The grid is updated first so the header labels take the new grouping width. Selection
		/// defaults are applied after that.
		/// </summary>
		public void SelectedTestsChanged(ISet<string> selectedIds)
		{
			clashDataGridViewControl1.SelectedTestChanged(selectedIds);
			SetLabelSizesAndPositions();
			SelectAllNewClashesByDefault(selectedIds);
		}

		/// <summary>
		/// Only rows whose Selected is true are changed. For rows with Selected = true, DBNull and
		/// false, only the first is written, and the DBNull row stays DBNull.
		/// </summary>
		private void ClearAllSelectedClashes()
		{
			// Selected may be DBNull, and casting that to bool throws, so the null check must come
			// first.
			var selectedClashes = from r in _testsAndClashesDataSet.ClashesTable.Rows.OfType<DataRow>()
								  where r["Selected"] != DBNull.Value
								  where (bool)r["Selected"]
								  select r;

			// Only field values are written, so the Rows collection that the lazy query walks is
			// not altered during the loop.
			foreach (var selectedClash in selectedClashes)
			{
				selectedClash["Selected"] = false;
			}
		}

		/// <summary>
		/// A clash is new when it has no CalvarixNumber yet. Rows of other tests and earlier
		/// selections are left as they are.
		/// </summary>
		public void SelectAllNewClashesByDefault(ISet<string> selectedTestIds)
		{
			// row["TestId"] is typed object, so this uses LINQ's Contains, which matches by Equals
			// against each id in the set. A DBNull TestId never matches.
			var clashesForSelectedTestIds = from row in _testsAndClashesDataSet.ClashesTable.Rows.OfType<DataRow>()
											where selectedTestIds.Contains(row["TestId"])
											select row;

			// DBNull in CalvarixNumber marks a clash that is not yet linked, which counts as new.
			var newClashesForSelectedTestIds = from row in clashesForSelectedTestIds
											   where row["CalvarixNumber"] == DBNull.Value
											   select row;

			// ToList fixes the rows before they are written. The later Count calls run both lazy
			// queries again, but Selected and CalvarixAction are not in their filters, so the
			// counts do not change. For example, with test A holding 2 new clashes and 1 existing
			// one, two rows become Create, and 2 ≠ 3 skips the first-row step.
			var newClashesToSelect = newClashesForSelectedTestIds.ToList();
			newClashesToSelect.ForEach(row =>
			{
				row["Selected"] = true;
				row["CalvarixAction"] = "Create";
			});

			// When every clash under the selected tests is new (3 of 3, or 0 of 0), the first row
			// of the whole table is also flagged Selected, whatever its test. Its CalvarixAction is
			// not set.
			if (_testsAndClashesDataSet.ClashesTable.Rows.Count > 0 && newClashesForSelectedTestIds.Count() == clashesForSelectedTestIds.Count())
			{
				_testsAndClashesDataSet.ClashesTable.Rows[0]["Selected"] = true;
			}
		}

		/// <summary>
		/// lblPanel1 matches the grid's left grouping plus 2 so the header lines up with the grid.
		/// With a grouping of 300 in a 961-wide control, lblPanel1 is 302 wide and lblPanel2 starts
		/// at 302 and is 659 wide.
		/// </summary>
		private void SetLabelSizesAndPositions()
		{
			lblPanel1.Location = new Point(0, 0);
			lblPanel1.Size = new Size(clashDataGridViewControl1.GetGridLeftGrouping() + 2, 41);
			lblPanel2.Location = new Point(lblPanel1.Size.Width, 0);
			// Width is the whole control's width, not the header panel's, so lblPanel2 runs to the
			// control's right edge.
			lblPanel2.Size = new Size(Width - lblPanel1.Width, lblPanel1.Size.Height);
		}

		#endregion Methods

		#region Eventhandlers

		private void bottomNavigationPanel_Paint(object sender, PaintEventArgs e)
		{
			// Draws a one-pixel border-coloured line across the top of the button strip to
			// separate it from the grid.
			e.Graphics.DrawLine(DrawingPens.BorderColorPen, new Point(0, 0), new Point(bottomNavigationPanel.Width, 0));
		}

		/// <summary>
		/// Sort and selection are reset before the event is raised, so handlers see the cleared
		/// state.
		/// </summary>
		private void cancelButton_Click(object sender, EventArgs e)
		{
			BaseClashComparer.ResetSortBySortDirection();
			// The labels are realigned after the sort reset and before selections are cleared and
			// the host is notified.
			SetLabelSizesAndPositions();
			ClearAllSelectedClashes();
			CancelButtonClick?.Invoke(sender, e);
		}

		private void publishButton_Click(object sender, EventArgs e)
		{
			// Only forwards the click. Nothing here checks that any clash is selected.
			PublishButtonClick?.Invoke(sender, e);
		}

		private void selectClashesPanel_Resize(object sender, EventArgs e)
		{
			// Keeps the header labels matched to the grid grouping and the control width as the
			// panel resizes.
			SetLabelSizesAndPositions();
		}

		private void ViewpointSnapshotImageSize_SelectedValueChanged(object sender, EventArgs e)
		{
			// DropDownList with a preset index keeps SelectedItem non-null here. True means
			// reduced size.
			ViewpointSnapshotImageSizeChanged?.Invoke(sender, ((ViewpointSnapshotImageSizeItem)viewpointSnapshotImageSize.SelectedItem).CanCreateLowerQualitySnapshot);
		}

		#region Designer-managed

		/// <summary>
		/// InitializeComponent never assigns this, so Dispose skips it and only base disposal runs.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private Panel selectClashesPanel;
		private ClashDataGridViewControl clashDataGridViewControl1;
		private TableLayoutPanel bottomNavigationPanel;
		private Button cancelButton;
		private Panel headerSelectClashesPanel;
		private Panel lblPanel1;
		private Panel lblPanel2;
		private Label selectClashesHeaderLabel;
		private Label selectClashesHeaderLabel2;
		private Button publishButton;
		private Panel pnlHeadingTitle;
		private Label lblTitle;
		private Label viewpointSnapshotImageSizeLabel;
		private ComboBox viewpointSnapshotImageSize;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.selectClashesPanel = new System.Windows.Forms.Panel();
			this.headerSelectClashesPanel = new System.Windows.Forms.Panel();
			this.lblPanel2 = new System.Windows.Forms.Panel();
			this.selectClashesHeaderLabel2 = new System.Windows.Forms.Label();
			this.lblPanel1 = new System.Windows.Forms.Panel();
			this.selectClashesHeaderLabel = new System.Windows.Forms.Label();
			this.bottomNavigationPanel = new System.Windows.Forms.TableLayoutPanel();
			this.viewpointSnapshotImageSizeLabel = new System.Windows.Forms.Label();
			this.viewpointSnapshotImageSize = new System.Windows.Forms.ComboBox();
			this.publishButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.pnlHeadingTitle = new System.Windows.Forms.Panel();
			this.clashDataGridViewControl1 = new CalsaTo.Integrations.Navisworks.UI.Controls.ClashDataGridViewControl();
			this.selectClashesPanel.SuspendLayout();
			this.headerSelectClashesPanel.SuspendLayout();
			this.lblPanel2.SuspendLayout();
			this.lblPanel1.SuspendLayout();
			this.bottomNavigationPanel.SuspendLayout();
			this.pnlHeadingTitle.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.AutoSize = true;
			this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblTitle.Location = new System.Drawing.Point(10, 5);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(53, 13);
			this.lblTitle.TabIndex = 0;
			this.lblTitle.Text = "[lblTitle]";
			// 
			// selectClashesPanel
			// 
			this.selectClashesPanel.Controls.Add(this.clashDataGridViewControl1);
			this.selectClashesPanel.Controls.Add(this.headerSelectClashesPanel);
			this.selectClashesPanel.Location = new System.Drawing.Point(0, 0);
			this.selectClashesPanel.Name = "selectClashesPanel";
			this.selectClashesPanel.Padding = new System.Windows.Forms.Padding(0, 25, 0, 0);
			this.selectClashesPanel.Size = new System.Drawing.Size(200, 100);
			this.selectClashesPanel.TabIndex = 1;
			this.selectClashesPanel.Resize += new System.EventHandler(this.selectClashesPanel_Resize);
			// 
			// headerSelectClashesPanel
			// 
			this.headerSelectClashesPanel.Controls.Add(this.lblPanel2);
			this.headerSelectClashesPanel.Controls.Add(this.lblPanel1);
			this.headerSelectClashesPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.headerSelectClashesPanel.Location = new System.Drawing.Point(0, 25);
			this.headerSelectClashesPanel.Margin = new System.Windows.Forms.Padding(0);
			this.headerSelectClashesPanel.Name = "headerSelectClashesPanel";
			this.headerSelectClashesPanel.Size = new System.Drawing.Size(200, 41);
			this.headerSelectClashesPanel.TabIndex = 2;
			// 
			// lblPanel2
			// 
			this.lblPanel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblPanel2.Controls.Add(this.selectClashesHeaderLabel2);
			this.lblPanel2.Location = new System.Drawing.Point(617, 0);
			this.lblPanel2.Margin = new System.Windows.Forms.Padding(150, 0, 0, 0);
			this.lblPanel2.Name = "lblPanel2";
			this.lblPanel2.Size = new System.Drawing.Size(200, 41);
			this.lblPanel2.TabIndex = 2;
			// 
			// selectClashesHeaderLabel2
			// 
			this.selectClashesHeaderLabel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selectClashesHeaderLabel2.Location = new System.Drawing.Point(0, 0);
			this.selectClashesHeaderLabel2.Name = "selectClashesHeaderLabel2";
			this.selectClashesHeaderLabel2.Padding = new System.Windows.Forms.Padding(5);
			this.selectClashesHeaderLabel2.Size = new System.Drawing.Size(198, 39);
			this.selectClashesHeaderLabel2.TabIndex = 0;
			this.selectClashesHeaderLabel2.Text = "Select ﬁelds below to edit content. Columns with * are mandatory ﬁelds.";
			this.selectClashesHeaderLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblPanel1
			// 
			this.lblPanel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblPanel1.Controls.Add(this.selectClashesHeaderLabel);
			this.lblPanel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.lblPanel1.Location = new System.Drawing.Point(0, 0);
			this.lblPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.lblPanel1.Name = "lblPanel1";
			this.lblPanel1.Size = new System.Drawing.Size(617, 41);
			this.lblPanel1.TabIndex = 2;
			// 
			// selectClashesHeaderLabel
			// 
			this.selectClashesHeaderLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.selectClashesHeaderLabel.Location = new System.Drawing.Point(0, 0);
			this.selectClashesHeaderLabel.Name = "selectClashesHeaderLabel";
			this.selectClashesHeaderLabel.Padding = new System.Windows.Forms.Padding(5);
			this.selectClashesHeaderLabel.Size = new System.Drawing.Size(615, 39);
			this.selectClashesHeaderLabel.TabIndex = 0;
			this.selectClashesHeaderLabel.Text = "PC_CLASH_TITLE_2";
			this.selectClashesHeaderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// bottomNavigationPanel
			// 
			this.bottomNavigationPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.bottomNavigationPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
			this.bottomNavigationPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30F));
			this.bottomNavigationPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 101F));
			this.bottomNavigationPanel.Controls.Add(this.viewpointSnapshotImageSizeLabel, 0, 0);
			this.bottomNavigationPanel.Controls.Add(this.viewpointSnapshotImageSize, 1, 0);
			this.bottomNavigationPanel.Controls.Add(this.publishButton, 2, 0);
			this.bottomNavigationPanel.Controls.Add(this.cancelButton, 3, 0);
			this.bottomNavigationPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomNavigationPanel.Location = new System.Drawing.Point(0, 549);
			this.bottomNavigationPanel.Name = "bottomNavigationPanel";
			this.bottomNavigationPanel.RowCount = 2;
			this.bottomNavigationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 53F));
			this.bottomNavigationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.bottomNavigationPanel.Size = new System.Drawing.Size(961, 53);
			this.bottomNavigationPanel.TabIndex = 2;
			this.bottomNavigationPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.bottomNavigationPanel_Paint);
			// 
			// viewpointSnapshotImageSizeLabel
			// 
			this.viewpointSnapshotImageSizeLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.viewpointSnapshotImageSizeLabel.Location = new System.Drawing.Point(3, 20);
			this.viewpointSnapshotImageSizeLabel.Name = "viewpointSnapshotImageSizeLabel";
			this.viewpointSnapshotImageSizeLabel.Size = new System.Drawing.Size(134, 13);
			this.viewpointSnapshotImageSizeLabel.TabIndex = 0;
			this.viewpointSnapshotImageSizeLabel.Text = "Viewpoint snapshot image size:";
			// 
			// viewpointSnapshotImageSize
			// 
			this.viewpointSnapshotImageSize.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.viewpointSnapshotImageSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.viewpointSnapshotImageSize.Location = new System.Drawing.Point(143, 16);
			this.viewpointSnapshotImageSize.Name = "viewpointSnapshotImageSize";
			this.viewpointSnapshotImageSize.Size = new System.Drawing.Size(121, 21);
			this.viewpointSnapshotImageSize.TabIndex = 3;
			this.viewpointSnapshotImageSize.SelectedValueChanged += new System.EventHandler(this.ViewpointSnapshotImageSize_SelectedValueChanged);
			// 
			// publishButton
			// 
			this.publishButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.publishButton.Location = new System.Drawing.Point(782, 15);
			this.publishButton.MinimumSize = new System.Drawing.Size(75, 23);
			this.publishButton.Name = "publishButton";
			this.publishButton.Size = new System.Drawing.Size(75, 23);
			this.publishButton.TabIndex = 2;
			this.publishButton.Text = global::CalsaTo.Integrations.Common.UI.Properties.Resources.PC_BUTTON_PUBLISH;
			this.publishButton.UseVisualStyleBackColor = true;
			this.publishButton.Click += new System.EventHandler(this.publishButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.cancelButton.Location = new System.Drawing.Point(873, 15);
			this.cancelButton.MinimumSize = new System.Drawing.Size(75, 23);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 0;
			this.cancelButton.Text = global::CalsaTo.Integrations.Common.UI.Properties.Resources.PC_BUTTON_CANCEL;
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// pnlHeadingTitle
			// 
			this.pnlHeadingTitle.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pnlHeadingTitle.Controls.Add(this.lblTitle);
			this.pnlHeadingTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlHeadingTitle.Location = new System.Drawing.Point(0, 0);
			this.pnlHeadingTitle.Name = "pnlHeadingTitle";
			this.pnlHeadingTitle.Size = new System.Drawing.Size(961, 25);
			this.pnlHeadingTitle.TabIndex = 0;
			// 
			// clashDataGridViewControl1
			// 
			this.clashDataGridViewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.clashDataGridViewControl1.Location = new System.Drawing.Point(0, 66);
			this.clashDataGridViewControl1.Name = "clashDataGridViewControl1";
			this.clashDataGridViewControl1.Size = new System.Drawing.Size(200, 34);
			this.clashDataGridViewControl1.TabIndex = 0;
			// 
			// ClashesControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScroll = true;
			this.Controls.Add(this.pnlHeadingTitle);
			this.Controls.Add(this.selectClashesPanel);
			this.Controls.Add(this.bottomNavigationPanel);
			this.Name = "ClashesControl";
			this.Size = new System.Drawing.Size(961, 602);
			this.selectClashesPanel.ResumeLayout(false);
			this.headerSelectClashesPanel.ResumeLayout(false);
			this.lblPanel2.ResumeLayout(false);
			this.lblPanel1.ResumeLayout(false);
			this.bottomNavigationPanel.ResumeLayout(false);
			this.pnlHeadingTitle.ResumeLayout(false);
			this.pnlHeadingTitle.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion Designer-managed

		#endregion Eventhandlers

		#region Classes

		/// <summary>
		/// ComboBox item whose display text comes from ToString.
		/// </summary>
		private class ViewpointSnapshotImageSizeItem
		{
			#region Fields

			/// <summary>
			/// Read by the SelectedValueChanged handler and passed unchanged as the bool argument
			/// of ViewpointSnapshotImageSizeChanged.
			/// </summary>
			public readonly bool CanCreateLowerQualitySnapshot;

			private readonly string _name;

			#endregion Fields

			#region Constructors

			public ViewpointSnapshotImageSizeItem(bool canCreateLowerQualitySnapshot, string name)
			{
				CanCreateLowerQualitySnapshot = canCreateLowerQualitySnapshot;
				_name = name;
			}

			#endregion Constructors

			#region Methods

			/// <summary>
			/// Returns the resource text given at construction. The drop-down shows this text
			/// because the items are added as objects without a DisplayMember.
			/// </summary>
			public override string ToString()
			{
				return _name;
			}

			#endregion Methods
		}

		#endregion Classes
	}
}
