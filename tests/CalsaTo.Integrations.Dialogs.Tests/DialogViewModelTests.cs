using CalsaTo.Integrations.Dialogs.ViewModels;
using Prism.Services.Dialogs;
using Xunit;

namespace CalsaTo.Integrations.Dialogs.Tests
{
    public class DialogViewModelTests
    {
        [Fact]
        public void CloseCommandRaisesRequestCloseWithTheResult()
        {
            var viewModel = new DialogViewModel("Title");
            IDialogResult closedWith = null;
            viewModel.RequestClose += result => closedWith = result;

            viewModel.CloseDialogCommand.Execute(ButtonResult.OK);

            Assert.Equal(ButtonResult.OK, closedWith.Result);
        }

        [Fact]
        public void DialogAllowsClosingAndClosedNoticeRequestsNothing()
        {
            var viewModel = new DialogViewModel("Title");
            var closeRequested = false;
            viewModel.RequestClose += _ => closeRequested = true;

            Assert.True(viewModel.CanCloseDialog());
            viewModel.OnDialogClosed();

            Assert.False(closeRequested);
        }
    }
}
