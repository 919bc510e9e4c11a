/*
 * Adapts an Autodesk.Windows RibbonButton to the IButtonWrapper interface by forwarding enabled
 * state, visibility, images and text to the wrapped button. The image and text setters also set
 * the button's ShowImage or ShowText flag, so the ribbon shows only what has been assigned.
 * Tooltips and TryInvoke throw NotSupportedException. Tag is stored on the wrapper itself.
 */
#region Using Directives

using System;
using System.Windows.Media.Imaging;

using Autodesk.Windows;

using CalsaTo.Integrations.Common.UI.Interfaces;

#endregion

namespace CalsaTo.Integrations.Revit.Plugin
{
    public class AutodeskRibbonButtonWrapper : IButtonWrapper
    {
        #region Fields

        private readonly RibbonButton _button;

        #endregion

        #region Constructors

        public AutodeskRibbonButtonWrapper(RibbonButton button)
        {
            _button = button;
        }

        #endregion
        #region Properties
        public bool Enabled
        {
            get => _button.IsEnabled;
            set => _button.IsEnabled = value;
        }

        public bool Visible
        {
            get => _button.IsVisible;
            set => _button.IsVisible = value;
        }

        public BitmapSource LargeImage
        {
            set
            {
                _button.LargeImage = value;
                // ShowImage stays true while either image is non-null, so setting LargeImage to
                // null while Image is still set keeps the image shown.
                _button.ShowImage = _button.Image != null || _button.LargeImage != null;
            }
        }

        public BitmapSource Image
        {
            set
            {
                _button.Image = value;
                _button.ShowImage = _button.Image != null || _button.LargeImage != null;
            }
        }

        public string ItemText
        {
            set
            {
                _button.Text = value;
                // Only null hides the text; an empty string still leaves ShowText true.
                _button.ShowText = _button.Text != null;
            }
        }

        public string ToolTip
        {
            get => throw NotSupportedException();
            set => throw NotSupportedException();
        }

        public string ToolTipExtended
        {
            get => throw NotSupportedException();
            set => throw NotSupportedException();
        }

        /// <summary>
        /// Auto-property on the wrapper, not forwarded to the RibbonButton.
        /// </summary>
        public object Tag { get; set; }

        #endregion
        #region Methods

        public void TryInvoke()
        {
            throw NotSupportedException();
        }

        /// <summary>
        /// Ignores both arguments and does nothing.
        /// </summary>
        public void UpdateChildControlText(string id, string value)
        {
        }

        /// <summary>
        /// Every unsupported member throws an exception built here, so they all carry the same
        /// message.
        /// </summary>
        private NotSupportedException NotSupportedException()
            => new NotSupportedException("Method/property should be implemented if support is needed");

        #endregion
    }
}
