/*
 * Lets a ribbon flow panel be handled as an IButtonWrapper. Only Enabled and Visible reach the
 * panel itself. Images, item text and tooltips are kept in the wrapper and are not applied to the
 * panel. UpdateChildControlText writes a value into a child text box found by its id.
 */
using System.Linq;
using CalsaTo.Integrations.Common.UI.Interfaces;
using Autodesk.Windows;
using System.Windows.Media.Imaging;

namespace CalsaTo.Integrations.Revit.Plugin
{
    public class RibbonFlowPanelWrapper : IButtonWrapper
    {
        private readonly RibbonFlowPanel panel;

        public RibbonFlowPanelWrapper(RibbonFlowPanel panel)
        {
            this.panel = panel;
        }

        public bool Enabled
        {
            get => panel.IsEnabled;
            set => panel.IsEnabled = value;
        }

        public bool Visible
        {
            get => panel.IsVisible;
            set => panel.IsVisible = value;
        }

        /// <summary>
        /// Only stored; nothing in this class reads these image fields back.
        /// </summary>
        public BitmapSource LargeImage { set => _largeImage = value; }
        public BitmapSource Image { set => _image = value; }

        public string ItemText { private get; set; }
        public string ToolTip { get; set; }
        public string ToolTipExtended { get; set; }

        public void UpdateChildControlText(string id, string value)
        {
            // First throws if no item has the given id. A matching item that is not a
            // RibbonTextBox is left unchanged.
            var control = panel.Items.Where(x => x.Id == id).First();
            if(control is RibbonTextBox box)
            {
                box.TextValue = value;
            }
        }

        #pragma warning disable CS0169
        private BitmapSource _largeImage;
        private BitmapSource _image;
        #pragma warning restore CS0169
    }
}
