/*
 * Backs the model-mapping confirmation dialog. Its header, description and both button labels come
 * from localized resources, and its discard command closes the dialog. The cancel label has no
 * command here, so cancelling relies on the base dialog view model.
 */
using Prism.Commands;
using Prism.Services.Dialogs;
using CalsaTo.Integrations.Dialogs.ViewModels;

namespace CalsaTo.Integrations.Mvvm.Navisworks.ModelsAssociation.Dialogs.ViewModels
{
    public class MappingsConfirmationViewModel : DialogViewModel
    {
        public MappingsConfirmationViewModel()
            : base(string.Empty)
        { }

        public string Header => Properties.Resources.ModelsMappingConfirmationHeader;

        public string Description => Properties.Resources.ModelsMappingConfirmationDescription;

        public string DiscardButtonText => Properties.Resources.ModelsMappingConfirmationDiscardText;

        public string CancelButtonText => Properties.Resources.ModelsMappingConfirmationCancelText;

        public DelegateCommand DiscardCommand =>
            new DelegateCommand(() =>
            {
                // Discarding closes the dialog with ButtonResult.Ignore, so the caller can tell a
                // discard apart from OK or Cancel.
                Close(new DialogResult(ButtonResult.Ignore));
            });
    }
}
