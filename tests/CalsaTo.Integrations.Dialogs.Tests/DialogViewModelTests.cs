/*
 * Executing the close command with a button result raises RequestClose carrying that same result.
 */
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
    }
}
