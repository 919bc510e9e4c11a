using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.Data;

/// <summary>
/// A model stack of the project as the issue's models tab lists it.
/// </summary>
public class IssueModelViewModel : BindableBase
{
    private bool _isSelected;

    public string ModelId { get; set; }

    /// <summary>
    /// The document number, or the stack's name when it has none.
    /// </summary>
    public string DocumentNumber { get; set; }

    public string CurrentRevision { get; set; }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }
}
