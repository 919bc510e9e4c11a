/*
 * Adapts a Revit ribbon PushButton to IButtonWrapper by passing enabled state, visibility, images,
 * label and tooltips straight through to the button, with the extended tooltip mapped to its
 * LongDescription. LargeImage, Image and ItemText are write-only. Callers can also trigger the
 * button's command through TryInvoke, which posts it to the running Revit application.
 */
using System.Windows.Media.Imaging;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common.UI.Interfaces;

namespace CalsaTo.Integrations.Revit.Plugin
{
    public class RevitButtonWrapper : IButtonWrapper
    {
        private readonly PushButton _button;
        private const string PLUGIN_COMMAND_UNIQUE_NAME = "CustomCtrl_%CustomCtrl_%Calvarix CalsaTo%CalsaTo%";

        public RevitButtonWrapper(PushButton button)
        {
            _button = button;
        }

        public bool Enabled
        {
            get => _button.Enabled;
            set => _button.Enabled = value;
        }

        public bool Visible
        {
            get => _button.Visible;
            set => _button.Visible = value;
        }
        
        public BitmapSource LargeImage
        {
            set => _button.LargeImage = value;
        }

        public BitmapSource Image
        {
            set => _button.Image = value;
        }

        public string ItemText
        {
            set => _button.ItemText = value;
        }

        public string ToolTip
        {
            get => _button.ToolTip;
            set => _button.ToolTip = value;
        }

        public string ToolTipExtended
        {
            get => _button.LongDescription;
            set => _button.LongDescription = value;
        }

        public object Tag { get; set; }

        public void TryInvoke()
        {
            // The command id is built by appending the button's Name to the fixed prefix. The
            // command is only posted when Tag holds ExternalCommandData; otherwise the lookup runs
            // and nothing else happens.
            var revitCommandId = RevitCommandId.LookupCommandId(PLUGIN_COMMAND_UNIQUE_NAME + _button.Name);
            if (Tag is ExternalCommandData commandData)
            {
                commandData.Application.PostCommand(revitCommandId);
            }
        }

        /// <summary>
        /// Left empty, so calls are ignored for a single push button.
        /// </summary>
        public void UpdateChildControlText(string id, string value)
        {
            
        }
    }
}
