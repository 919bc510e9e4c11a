using System.Windows.Media.Imaging;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

/// <summary>
/// What the models association button shows for a synchronization state.
/// </summary>
public class ModelsAssociationStateValues
{
    public string TooltipText { get; set; }

    public BitmapImage ButtonIcon24x24 { get; set; }

    public BitmapImage ButtonIcon16x16 { get; set; }
}
