using System;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog.ProgressDataReporters;
using CalsaTo.Integrations.Mvvm.Dialogs.ViewModels;
using Prism.Services.Dialogs;
using Xunit;

namespace CalsaTo.Integrations.Mvvm.Tests
{
    /// <summary>
    /// The progress dialog closes when its work ends, even when the work ends at once: the dialog
    /// service listens for close requests only after opening it, once its window has loaded. Work
    /// that ends on another thread closes the window on the dialog's UI context.
    /// </summary>
    public class ProgressDialogTests
    {
        /// <summary>The dialog's UI context: what is posted to it runs on a thread whose context it is.</summary>
        private sealed class DialogContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) =>
                new Thread(() => { SetSynchronizationContext(this); callback(state); }).Start();
        }

        [Fact]
        public async Task WorkThatEndsAtOnceOnAnotherThreadClosesTheDialogOnItsContext()
        {
            var progress = new UiProgressDataReporter();
            var uiContext = new DialogContext();
            IDialogAware dialog = new ProgressDialogViewModel(uiContext);
            var closed = new TaskCompletionSource<(ButtonResult, SynchronizationContext)>();

            dialog.OnDialogOpened(new DialogParameters
            {
                { "ProgressDataProviderParameterKey", progress },
                { "DialogOpenedActionParameterKey", new Func<Task>(() => Task.Run(progress.Abort)) }
            });
            dialog.RequestClose += result => closed.SetResult((result.Result, SynchronizationContext.Current));

            Assert.Same(closed.Task, await Task.WhenAny(closed.Task, Task.Delay(5000)));
            Assert.Equal((ButtonResult.Ignore, uiContext), closed.Task.Result);
            Assert.True(dialog.CanCloseDialog());
        }
    }
}
