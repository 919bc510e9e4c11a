/*
 * Adapts a ribbon flow panel to the button wrapper interface by applying the enabled and visible
 * state to every item in the panel; setting images throws NotSupportedException.
 */
using Autodesk.Navisworks.Gui.Roamer;
using Autodesk.Windows;
using CalsaTo.Integrations.Common.UI.Interfaces;
using System;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CalsaTo.Integrations.Navisworks.Plugin
{
	public class RibbonFlowPanelWrapper : IButtonWrapper
	{
		private readonly RibbonFlowPanel panel;

		public RibbonFlowPanelWrapper(RibbonFlowPanel panel)
		{
			this.panel = panel;
		}

		/// <summary>
		/// The getter reads the panel's own flag, while the setter writes the flag of each item
		/// rather than the panel's.
		/// </summary>
		public bool Enabled
		{
			get => panel.IsEnabled;
			set => SetEnabled(value);
		}

		public bool Visible
		{
			get => panel.IsVisible;
			set => SetVisible(value);
		}

		public BitmapSource LargeImage
		{
			set => throw new NotSupportedException("Can't setup image");
		}

		public BitmapSource Image
		{
			set => throw new NotSupportedException("Can't setup image");
		}

		/// <summary>
		/// Text and tooltips are only stored; nothing here passes them to the panel.
		/// </summary>
		public string ItemText { private get; set; }
		public string ToolTip { get; set; }
		public string ToolTipExtended { get; set; }

		private void SetVisible(bool isVisible)
		{
			panel.Items.Enumerate((item, i) => item.IsVisible = isVisible);
		}
		private void SetEnabled(bool isEnabled)
		{
			panel.Items.Enumerate((item, i) => item.IsEnabled = isEnabled);
		}

		public void UpdateChildControlText(string id, string value)
		{

			// First throws when no item has the id; the text is written only when the matched item
			// is a RibbonTextBox, and other item types are left unchanged.
			var control = panel.Items.Where(x => x.Id == id).First();

			if (control is RibbonTextBox textBox)
			{
				textBox.TextValue = value;
			}
		}
	}
}
