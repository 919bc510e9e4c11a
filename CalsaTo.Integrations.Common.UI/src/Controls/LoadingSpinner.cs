/*
 * Adds a picture box with an animated loading image to the host control and removes and disposes
 * it on Dispose. The picture box is placed in the centre or flush with the top-right corner, and
 * its anchor keeps it there while the host resizes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.UI.Properties;

namespace CalsaTo.Integrations.Common.UI.Controls
{
    /// <summary>
    /// Shows the loading animation over a control until disposed, so it can wrap a load in a using
    /// block.
    /// </summary>
    public class LoadingSpinner : IDisposable
    {
        private readonly Control _host;
        private readonly PictureBox _pictureBox;

        public LoadingSpinner(Control host, SpinnerLocation location, SpinnerSize size = SpinnerSize.Medium)
        {
            _host = host;
            _pictureBox = new PictureBox
            {
                Image = size == SpinnerSize.Small ? Resources.loadingSmall : Resources.loadingLarge,
                SizeMode = PictureBoxSizeMode.AutoSize,
                BackColor = Color.Transparent
            };
            // AutoSize has already sized the box to its image. For example, a host with a 400x300
            // client area and a 32x32 image centres it at (184, 134). Top-right places it at x
            // 368, y 0.
            _pictureBox.Location = location == SpinnerLocation.Centre
                ? new Point((host.ClientSize.Width - _pictureBox.Width) / 2, (host.ClientSize.Height - _pictureBox.Height) / 2)
                : new Point(host.ClientSize.Width - _pictureBox.Width, 0);
            // None keeps a centred box centred as the host resizes; Top|Right keeps the corner
            // placement.
            _pictureBox.Anchor = location == SpinnerLocation.Centre ? AnchorStyles.None : AnchorStyles.Top | AnchorStyles.Right;
            host.Controls.Add(_pictureBox);
            _pictureBox.BringToFront();
            // BringToFront lifts it above the host's other controls. Refresh paints it at once, so
            // it shows even if the UI thread then stays busy with the load.
            _pictureBox.Refresh();
        }

        public void Dispose()
        {
            _host.Controls.Remove(_pictureBox);
            _pictureBox.Dispose();
        }
    }
}
