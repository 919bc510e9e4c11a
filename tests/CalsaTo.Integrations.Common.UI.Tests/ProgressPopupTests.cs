/*
 * Opens a ProgressPopup over a shown parent form and reports progress through the cancellable
 * progress object the popup creates, then reads the popup form's texts. The first test checks that
 * Cancel marks the progress cancelled, sets TaskIsCancelled and raises UserCancelled once. The
 * second checks that closing after finished work does none of these.
 */
using System;
using System.Windows.Forms;
using CalsaTo.Integrations.Common.Models;
using CalsaTo.Integrations.Common.Tests;
using CalsaTo.Integrations.Common.UI.Constants;
using CalsaTo.Integrations.Common.UI.Services;
using Xunit;

namespace CalsaTo.Integrations.Common.UI.Tests
{
    public class ProgressPopupTests
    {
        [Fact]
        public void ProgressIsShownAndUserCancelCancelsTheWork()
        {
            using (var session = new CalvarixTestSession())
            {
                Ui.Run(() =>
                {
                    using (var parent = new Form())
                    using (var popup = new ProgressPopup(parent, session.Logger, session.Host, 10, ImportExportType.Issues))
                    {
                        // The parent is shown first, since the popup is created for it.
                        parent.Show();
                        var cancels = 0;
                        popup.UserCancelled += (sender, e) => cancels++;
                        var progress = popup.CreateCancellableProgress();
                        popup.BeginProgressPopup();

                        // 3 of 10 items gives 30%, and the remaining time is shown as "about 20 s
                        // left".
                        progress.Report(new ProgressMessage(3) { RemainingTime = TimeSpan.FromSeconds(20) });
                        var form = popup.GetProgressFormControl();
                        // The title is built from the item count and the import/export type.
                        Assert.Equal("Publishing 10 issues", form.Text);
                        Assert.Equal("30% complete, about 20 s left", Ui.Find<Label>(form, "percentCompleteLabel").Text);
                        Assert.Equal("Publishing issues: 3 of 10", Ui.Find<Label>(form, "progressStatusLabel").Text);
                        Assert.False(progress.IsCancelled);

                        Ui.Find<Button>(form, "cancelButton").PerformClick();
                        // Cancellation may be applied through the message loop, so the test pumps
                        // until the progress object reports it.
                        Ui.Pump(() => progress.IsCancelled);
                        Assert.True(popup.TaskIsCancelled);
                        // One click raised the event exactly once.
                        Assert.Equal(1, cancels);
                        popup.CloseProgressPopup();
                    }
                });
            }
        }

        [Fact]
        public void ClosingAfterTheWorkIsDoneIsNoCancel()
        {
            using (var session = new CalvarixTestSession())
            {
                Ui.Run(() =>
                {
                    using (var parent = new Form())
                    using (var popup = new ProgressPopup(parent, session.Logger, session.Host, 2, ImportExportType.Viewpoints))
                    {
                        parent.Show();
                        var cancels = 0;
                        popup.UserCancelled += (sender, e) => cancels++;
                        var progress = popup.CreateCancellableProgress();
                        popup.BeginProgressPopup();
                        var form = popup.GetProgressFormControl();
                        // Reports 2 of 2, so the work is complete before the popup closes.
                        progress.Report(new ProgressMessage(2));

                        popup.CloseProgressPopup();
                        // Lets the close be processed before the form's visibility is checked.
                        Application.DoEvents();
                        Assert.False(form.Visible);
                        Assert.False(progress.IsCancelled);
                        Assert.False(popup.TaskIsCancelled);
                        Assert.Equal(0, cancels);
                    }
                });
            }
        }
    }
}
