/*
 * Hosts a test-selection grid as a wizard step, with a title strip above and a Next/Cancel strip
 * below. The constructor swaps designer placeholder text for resource strings and stretches the
 * grid panel over the control. Callers must call InitialiseGridView to give the grid its data and
 * services, and subscribe to NextButtonClick to move on.
 */
using Autodesk.Navisworks.Api.DocumentParts;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Constants;
using CalsaTo.Integrations.Navisworks.UI.ClashReporter;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Navisworks.UI.Controls.PublishClashes
{
    public partial class TestsControl : UserControl
    {
        public TestsControl()
        {
            InitializeComponent();
            this.selectTestsPanel.Dock = DockStyle.Fill;
            this.selectTestsPanel.Visible = true;
            this.bottomNavigationPanel.Visible = true;
            this.selectTestsHeaderLabel.Text = Common.UI.Properties.Resources.PC_TESTS_TITLE_1;
            this.pnlHeadingTitle.Visible = true;
            this.lblTitle.Text = Common.UI.Properties.Resources.PC_BREADCRUMB_STEP1;
            this.selectTestsPanel.Location = new Point(0, 0);

            // Top was just set to 0, so this branch runs; 25 pixels matches the heading panel's
            // height.
            if (this.selectTestsPanel.Top == 0)
            {
                this.selectTestsPanel.Padding = new Padding(0, 25, 0, 0);
            }
        }

        private void bottomNavigationPanel_Paint(object sender, PaintEventArgs e)
        {
            // Draws a separator along the panel's top edge, spanning its current width.
            e.Graphics.DrawLine(DrawingPens.BorderColorPen, new Point(0, 0), new Point(this.bottomNavigationPanel.Width, 0));
        }

        private void nextButton_Click(object sender, EventArgs e)
        {
            // Passes on the button as sender, not this control; does nothing without subscribers.
            this.NextButtonClick?.Invoke(sender, e);
        }

        public void InitialiseGridView(IApplicationLoggingService applicationLoggingService, TestsAndClashesDataSet testsAndClashesDataSet, IClashReporter clashReporter, ICommonProjectDataService commonProjectDataService, IPermissionService permissionService, Analytics analytics)
        {
            this.testDataGridViewControl1.Initialise(applicationLoggingService, testsAndClashesDataSet, clashReporter, commonProjectDataService, permissionService, analytics);
        }
    }
}
