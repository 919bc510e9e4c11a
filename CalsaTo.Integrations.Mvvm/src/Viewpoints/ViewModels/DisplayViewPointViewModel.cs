using System.Windows.Media.Imaging;
using CalsaTo.Integrations.Dialogs.ViewModels;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Mvvm.Viewpoints.ViewModels;

/// <summary>
/// The "DisplayViewPointView" window: the snapshot of one viewpoint under the title the preview
/// service passes ("Title" and "ViewPoint" parameters).
/// </summary>
public class DisplayViewPointViewModel : DialogViewModel
{
    private BitmapImage _viewPoint;

    public DisplayViewPointViewModel() : base(string.Empty)
    {
    }

    public BitmapImage ViewPoint
    {
        get => _viewPoint;
        private set => SetProperty(ref _viewPoint, value);
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        Title = parameters.GetValue<string>("Title");
        ViewPoint = parameters.GetValue<BitmapImage>("ViewPoint");
    }
}
