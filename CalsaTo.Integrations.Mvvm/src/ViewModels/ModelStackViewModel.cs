/*
 * Bindable row for one model stack in the create-issue model list. CreateIssueBaseDialogViewModel
 * fills it from a ModelStack, filters on DocumentNumberOrName, Revision, Title and Discipline,
 * sorts by DisplayName, and listens to IsSelected to keep its select-all checkbox in step.
 */
using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm.ViewModels;

public class ModelStackViewModel : BindableBase
{
  private string _id;
  private bool _isSelected;
  private bool _canBeSelected;
  private string _documentNumberOrName;
  private string _revision;
  private string _title;
  private string _discipline;
  private string _displayName;

  public string Id
  {
    get => _id;
    set => SetProperty(ref _id, value);
  }

  public bool IsSelected
  {
    get => _isSelected;
    set => SetProperty(ref _isSelected, value);
  }

  /// <summary>
  /// False when the model has no current revision; select-all then skips the row.
  /// </summary>
  public bool CanBeSelected
  {
    get => _canBeSelected;
    set => SetProperty(ref _canBeSelected, value);
  }

  public string DocumentNumberOrName
  {
    get => _documentNumberOrName;
    set => SetProperty(ref _documentNumberOrName, value);
  }

  public string Revision
  {
    get => _revision;
    set => SetProperty(ref _revision, value);
  }

  public string Title
  {
    get => _title;
    set => SetProperty(ref _title, value);
  }

  public string Discipline
  {
    get => _discipline;
    set => SetProperty(ref _discipline, value);
  }

  public string DisplayName
  {
    get => _displayName;
    set => SetProperty(ref _displayName, value);
  }
}
