/*
 * Shows the real message box dialog with a link. A WinForms timer plays the user: it reads the
 * box's texts, follows the link and presses the button. The link address goes to the
 * IProcessService passed in, which here only records it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Forms;
using Xunit;
using CustomMessageBox = CalsaTo.Integrations.Common.UI.Forms.MessageBox;

namespace CalsaTo.Integrations.Common.UI.Tests
{
    public class MessageBoxDialogTests
    {
        /// <summary>
        /// Records every address it is asked to launch.
        /// </summary>
        private sealed class OpenedLinks : List<string>, IProcessService
        {
            public void LaunchUrl(string url) => Add(url);
        }

        /// <summary>
        /// Yields every descendant control depth-first, each parent before its children.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        [Fact]
        public void MessageWithALinkOpensItThroughTheProcessService()
        {
            var links = new OpenedLinks();
            // Other tests install ShownMessages in the same static proxy, so the real
            // implementation is set back here.
            MessageBoxDialog.SetProxyForTesting(new MessageBoxDialogImpl());
            var shown = new List<string>();
            var result = DialogResult.None;

            Ui.Run(() =>
            {
                // The user reads the box, follows its link, then presses its button.
                using (var user = new Timer { Interval = 50 })
                {
                    // The timer ticks on the UI thread while ShowMessageBoxDialog waits for the
                    // box to close.
                    user.Tick += (sender, e) =>
                    {
                        var box = Application.OpenForms.OfType<CustomMessageBox>().SingleOrDefault();
                        // Ticks that come before the box opens do nothing.
                        if (box == null)
                        {
                            return;
                        }

                        // Stops first, so later ticks cannot act on the box a second time.
                        user.Stop();
                        shown.Add(box.Text);
                        shown.AddRange(All(box).OfType<Label>().Select(l => l.Text));
                        var link = All(box).OfType<LinkLabel>().Single();
                        // Calls the protected OnLinkClicked, as a click on the link would.
                        Ui.Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                        All(box).OfType<Button>().Single().PerformClick();
                    };
                    user.Start();
                    result = MessageBoxDialog.ShowMessageBoxDialog(null, links, "Install the new version.", "Update required",
                        "Plug-in", "Close", DialogResult.Yes, true, "Download", "https://calvarix.example/download");
                }
            });

            Assert.Equal(DialogResult.Yes, result);
            // The order is the window title, the labels (title, then message), and last the link
            // text.
            Assert.Equal(new[] { "Plug-in", "Update required", "Install the new version.", "Download" }, shown);
            // The address was sent to the process service exactly once.
            Assert.Equal(new[] { "https://calvarix.example/download" }, links);
        }
    }
}
