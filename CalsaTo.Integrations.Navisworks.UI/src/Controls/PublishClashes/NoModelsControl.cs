/*
 * Shows a full-size placeholder message whose trailing link text opens a help page. The
 * constructor joins two resource strings into the label text and marks the appended part as a link
 * that carries the URL. Clicking the link passes that URL to the process service.
 * SetProcessService must therefore be called before the user can click the link.
 */
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Properties;
using System.ComponentModel;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Navisworks.UI.Controls.PublishClashes
{
	public class NoModelsControl : UserControl
	{
		#region Fields

		private IProcessService _processService;

		#endregion Fields

		#region Constructors

		public NoModelsControl()
		{
			InitializeComponent();

			noModelsLoadedPanel.Dock = DockStyle.Fill;
			noModelsLoadedPanel.Visible = true;

			var noModelsLoadedLink = Resources.PC_NO_MODELS_LOADED_LINK;

			noModelsLoadedLabel.Text = Resources.PC_NO_MODELS_LOADED + noModelsLoadedLink;
			// The link starts at the first occurrence of the link text in the combined string and
			// spans its length. For example, a 30-character message followed by the link text
			// gives a start index of 30.
			noModelsLoadedLabel.Links.Add(new LinkLabel.Link(noModelsLoadedLabel.Text.IndexOf(noModelsLoadedLink), noModelsLoadedLink.Length,
				@"https://help.example/using-models/models-coordination/using-navisworks"));

			noModelsLoadedLabel.LinkClicked += NoModelsLoadedLabel_LinkClicked;
		}

		#endregion Constructors

		#region Methods

		public void SetProcessService(IProcessService processService)
		{
			_processService = processService;
		}

		private void NoModelsLoadedLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// LinkData holds the URL string attached in the constructor, so the cast back to
			// string recovers it.
			_processService.LaunchUrl((string)e.Link.LinkData);
		}

		#endregion Methods

		#region Designer-managed

		private System.ComponentModel.IContainer components;

		private Panel noModelsLoadedPanel;
		private LinkLabel noModelsLoadedLabel;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// The component container is released only on explicit disposal, not during
			// finalization.
			if (disposing && (components != null))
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(NoModelsControl));
			noModelsLoadedPanel = new System.Windows.Forms.Panel();
			noModelsLoadedLabel = new System.Windows.Forms.LinkLabel();
			noModelsLoadedPanel.SuspendLayout();
			SuspendLayout();
			// 
			// noModelsLoadedPanel
			// 
			noModelsLoadedPanel.Controls.Add(noModelsLoadedLabel);
			noModelsLoadedPanel.Location = new System.Drawing.Point(445, 97);
			noModelsLoadedPanel.Name = "noModelsLoadedPanel";
			noModelsLoadedPanel.Size = new System.Drawing.Size(200, 100);
			noModelsLoadedPanel.TabIndex = 3;
			// 
			// noModelsLoadedLabel
			// 
			noModelsLoadedLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			noModelsLoadedLabel.Location = new System.Drawing.Point(0, 0);
			noModelsLoadedLabel.Name = "noModelsLoadedLabel";
			noModelsLoadedLabel.Size = new System.Drawing.Size(200, 100);
			noModelsLoadedLabel.TabIndex = 0;
			noModelsLoadedLabel.Text = "No models loaded or no connection to Calvarix!";
			noModelsLoadedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// PublishClashesControl
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			AutoScroll = true;
			Controls.Add(noModelsLoadedPanel);
			Name = "PublishClashesControl";
			Size = new System.Drawing.Size(961, 602);
			noModelsLoadedPanel.ResumeLayout(false);
			ResumeLayout(false);

		}

		#endregion Designer-managed
	}
}
