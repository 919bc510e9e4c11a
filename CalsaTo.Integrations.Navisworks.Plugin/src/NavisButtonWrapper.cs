/*
 * Adapts a Navisworks ribbon button to the common button wrapper interface by forwarding images,
 * text and tooltips to the button.
 */
using Autodesk.Windows;
using CalsaTo.Integrations.Common.UI.Interfaces;
using System.Windows.Media.Imaging;

namespace CalsaTo.Integrations.Navisworks.Plugin
{
	class NavisButtonWrapper : IButtonWrapper
	{
		protected readonly RibbonButton button;

		public NavisButtonWrapper(RibbonButton button)
		{
			this.button = button;
		}

		/// <summary>
		/// Enabled and Visible only store their values; nothing here passes them to the button.
		/// </summary>
		public bool Enabled { get ; set; }
		public bool Visible { get; set; }

		public BitmapSource LargeImage
		{
			set => button.LargeImage = value;
		}

		public BitmapSource Image
		{
			set => button.Image = value;
		}

		public string ItemText
		{
			set => button.Text = value;
		}

		/// <summary>
		/// Creates and attaches a tooltip on first use, so the tooltip getters and setters always
		/// have one to work on; the cast assumes that any existing tooltip is a RibbonToolTip.
		/// </summary>
		private RibbonToolTip GetButtonRibbonToolTip()
		{
			var toolTip = (RibbonToolTip)button.ToolTip;
			if (toolTip == null)
			{
				button.ToolTip = toolTip = new RibbonToolTip();
			}

			return toolTip;
		}

		public string ToolTip
		{
			get => (string)GetButtonRibbonToolTip().Content;
			set => GetButtonRibbonToolTip().Content = value;
		}

		public string ToolTipExtended
		{
			get => (string)GetButtonRibbonToolTip().ExpandedContent;
			set => GetButtonRibbonToolTip().ExpandedContent = value;
		}

		public RibbonButton GetButton()
		{
			return button;
		}

		/// <summary>
		/// Does nothing for a single button.
		/// </summary>
		public void UpdateChildControlText(string id, string value)
		{
		}
	}
}
