using System;
using System.Threading.Tasks;
using CalsaTo.Integrations.Mvvm.Dialogs.ProgressDialog.ProgressDataReporters;
using CalsaTo.Integrations.Mvvm.Dialogs.ViewModels;
using Prism.Services.Dialogs;
using Xunit;

namespace CalsaTo.Integrations.Mvvm.Tests
{
    /// <summary>
    /// The progress dialog closes when its work ends, even when the work ends at once: the dialog
    /// service listens for close requests only after opening it, once its window has loaded.
    /// </summary>
    public class ProgressDialogTests
    {
        [Fact]
        public async Task WorkThatEndsAtOnceStillClosesTheDialog()
        {
            var progress = new UiProgressDataReporter();
            IDialogAware dialog = new ProgressDialogViewModel();
            var closed = new TaskCompletionSource<IDialogResult>();

            dialog.OnDialogOpened(new DialogParameters
            {
                { "ProgressDataProviderParameterKey", progress },
                { "DialogOpenedActionParameterKey", new Func<Task>(() => { progress.Abort(); return Task.CompletedTask; }) }
            });
            dialog.RequestClose += closed.SetResult;

            Assert.Same(closed.Task, await Task.WhenAny(closed.Task, Task.Delay(5000)));
            Assert.Equal(ButtonResult.Ignore, closed.Task.Result.Result);
            Assert.True(dialog.CanCloseDialog());
        }
    }
}
